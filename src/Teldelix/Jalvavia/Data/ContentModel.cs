/*
 * Root of the content JSON: a common section plus a list of licenses. Process builds every ID
 * lookup and must run after loading. It uses the common section without a null check, but a
 * missing license list is allowed.
 */
using Teldelix.Core.Utilities;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Teldelix.Jalvavia.Data
{
	public struct ContentModel
	{
		[JsonProperty(PropertyName = "common")]
		private CommonContent _common;
		[JsonProperty(PropertyName = "licenses")]
		private List<ContentLicense> _licenses;

		#region Properties

		[JsonIgnore()]
		public CommonContent Common
		{
			get { return this._common; }
		}

		[JsonIgnore()]
		public List<ContentLicense> Licenses
		{
			get { return this._licenses; }
		}

		#endregion

		#region Methods

		public void Process()
		{
			this._common.ProcessContent();
			if (null != this._licenses)
			{
				for (int iLoop = 0; iLoop < this._licenses.Count; ++iLoop)
				{
					this._licenses[iLoop].ProcessContent();
				}
			}
		}

		#endregion
	}
}
