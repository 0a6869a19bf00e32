/*
 * Answers a request from a Texture2D in Resources at the request's route instead of the network,
 * ignores baseUri and returns the texture. Completed fires before SendRequest returns, so handlers
 * must be attached first.
 */
using System.Collections.Generic;

using UnityEngine;


namespace Teldelix.Core.Server.HTTP
{
	public sealed class LocalTexture2DDispatcher : RESTDispatcher
	{
		public override void SendRequest(System.Uri baseUri)
		{
			Texture2D texture2D = Resources.Load(base.Request.Route, typeof(Texture2D)) as Texture2D;

			if (texture2D != null)
			{
				Response = new RESTResponse(texture2D, new Dictionary<string, string>());
				Resources.UnloadAsset(texture2D);
			}
			else
			{
				Response = new RESTResponse() { ErrorMessage = "Could not load Texture2D from Resources path: " + base.Request.Route };
			}

			TriggerCompleted();
		}
	}
}
