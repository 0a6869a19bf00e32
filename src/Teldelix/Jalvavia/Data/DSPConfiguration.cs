/*
 * Holds connection settings read from JSON: a base URL, an API route, an application ID and client
 * credentials. Every field is Required.Always, so Newtonsoft rejects a configuration that lacks
 * any of them, and the values are exposed read-only.
 */
using Newtonsoft.Json;

namespace Teldelix.Jalvavia.Data
{
	public class DSPConfiguration
	{
		[JsonProperty(PropertyName = "url", Required = Required.Always)]
		private string _url;
		[JsonProperty(PropertyName = "apiRoute", Required = Required.Always)]
		private string _apiRoute;
		[JsonProperty(PropertyName = "applicationId", Required = Required.Always)]
		private string _applicationId;
		[JsonProperty(PropertyName = "clientId", Required = Required.Always)]
		private string _clientId;
		[JsonProperty(PropertyName = "clientSecret", Required = Required.Always)]
		private string _clientSecret;

		#region Properties

		[JsonIgnore()]
		public string URL
		{
			get { return this._url; }
		}

		[JsonIgnore()]
		public string ApiRoute
		{
			get { return this._apiRoute; }
		}

		[JsonIgnore()]
		public string ApplicationId
		{
			get { return this._applicationId; }
		}

		[JsonIgnore()]
		public string ClientId
		{
			get { return this._clientId; }
		}

		[JsonIgnore()]
		public string ClientSecret
		{
			get { return this._clientSecret; }
		}

		#endregion
	}
}
