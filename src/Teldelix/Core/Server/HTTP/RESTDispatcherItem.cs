using Teldelix.Core.OutOfProcess;
using UnityEngine;


namespace Teldelix.Core.Server.HTTP
{
	/// <summary>
	/// Wraps a WWW so OOPManager can poll it each update and dispose it when done.
	/// </summary>
	internal sealed class RESTDispatcherItem : OOPItem
	{
		private WWW _www;

		public RESTDispatcherItem (WWW www)
		{
			_www = www;
		}

		public WWW WWW { get { return _www; } }

		protected override void OnDispose()
		{
			if (_www != null)
			{
				_www.Dispose();
			}
		}
		
		protected override bool OnUpdate ()
		{
			// A null WWW completes at once instead of being polled forever.
			if (_www == null)
			{
				TriggerComplete();
				return true;
			}

			if (_www.isDone)
			{
				TriggerComplete();
				return true;
			}

			// Returning false keeps the item in OOPManager's queue for another update.
			return false;
		}
	}
}
