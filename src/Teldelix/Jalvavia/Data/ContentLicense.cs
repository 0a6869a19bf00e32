/*
 * Extends CommonContent with a license's required ID and name and an optional color, so each
 * license carries its own content lists and ID lookup.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace Teldelix.Jalvavia.Data
{
	public sealed class ContentLicense : CommonContent
	{
		[JsonProperty(PropertyName = "id", Required = Required.Always)]
		private Guid _id;
		[JsonProperty(PropertyName = "name", Required = Required.Always)]
		private string _name;
		[JsonProperty(PropertyName = "licenseColor", Required = Required.Default)]
		private string _licenseColor;

		#region Properties

		[JsonIgnore()]
		public Guid ID
		{
			get { return this._id; }
		}

		[JsonIgnore()]
		public string Name
		{
			get { return this._name; }
		}

		[JsonIgnore()]
		public Color LicenseColor
		{
			// A missing or empty color string yields Color.white; otherwise the string is
			// converted by ToColorRGB.
			get { return string.IsNullOrEmpty(this._licenseColor) ? Color.white : this._licenseColor.ToColorRGB(); }
		}

		#endregion
	}
}
