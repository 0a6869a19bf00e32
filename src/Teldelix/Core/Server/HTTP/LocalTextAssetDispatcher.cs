/*
 * Answers a request from a TextAsset in Resources at the request's route instead of the network,
 * ignores baseUri and returns the asset's text. Completed fires before SendRequest returns, so
 * handlers must be attached first.
 */
using System.Collections.Generic;

using UnityEngine;


namespace Teldelix.Core.Server.HTTP
{
	public sealed class LocalTextAssetDispatcher : RESTDispatcher
	{
		public override void SendRequest(System.Uri baseUri)
		{
			TextAsset textAsset = Resources.Load(base.Request.Route, typeof(TextAsset)) as TextAsset;

			if (textAsset != null)
			{
				Response = new RESTResponse(textAsset.text, new Dictionary<string, string>());
				Resources.UnloadAsset(textAsset);
			}
			else
			{
				Response = new RESTResponse() { ErrorMessage = "Could not load TextAsset from Resources path: " + base.Request.Route };
			}

			TriggerCompleted();
		}
	}
}
