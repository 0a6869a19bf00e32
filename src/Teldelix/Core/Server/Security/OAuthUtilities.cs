#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

#endregion

namespace Teldelix.Core.Server.Security
{
	/// <summary>
	/// Utilities to create security headers for OAuth 1 and Message signature authentication methods
	/// </summary>
	public static class OAuthUtilities
	{
		/// <summary>
		/// Creates the authorization header for OAuth 1.0.
		/// </summary>
		/// <param name="apiURL">The API URL.</param>
		/// <param name="httpMethod">The HTTP method.</param>
		/// <param name="consumerKey">The consumer key.</param>
		/// <param name="consumerSecret">The consumer secret.</param>
		/// <param name="token">The token.</param>
		/// <param name="tokenSecret">The token secret.</param>
		/// <param name="parameters">The parameters.</param>
		/// <returns></returns>
		public static OAuthHeaderData AuthenticateForOAuth10(string apiURL, string httpMethod, string consumerKey, string consumerSecret, string token, string tokenSecret, IDictionary<string, string> parameters)
		{
			// A missing consumer key gives an empty header result rather than an exception, so
			// callers must check Header for null.
			if (string.IsNullOrEmpty(consumerKey))
			{
				return new OAuthHeaderData();
			}

			// A token without its secret cannot be signed, so it also yields an empty result.
			if (!string.IsNullOrEmpty(token) && string.IsNullOrEmpty(tokenSecret))
			{
				return new OAuthHeaderData();
			}

			// The timestamp is whole seconds since the Unix epoch in UTC; the fraction is cut off
			// by the cast.
			TimeSpan timeSpan = DateTime.UtcNow - new DateTime(1970, 1, 1);
			long epochInSeconds = (long)timeSpan.TotalSeconds;
			string epochInSecondsString = epochInSeconds.ToString();

			Dictionary<string, string> authenticationParameters;
			if (parameters != null)
			{
				authenticationParameters = new Dictionary<string, string>(parameters);
			}
			else
			{
				authenticationParameters = new Dictionary<string, string>();
			}

			// Add throws if the caller's parameters already hold any of these oauth_ names.
			authenticationParameters.Add("oauth_consumer_key", consumerKey);
			authenticationParameters.Add("oauth_signature_method", "HMAC-SHA1");
			authenticationParameters.Add("oauth_version", "1.0");
			authenticationParameters.Add("oauth_timestamp", epochInSecondsString);

			if (!string.IsNullOrEmpty(token))
			{
				authenticationParameters.Add("oauth_token", token);
			}

			Guid uuid = Guid.NewGuid();
			string uuidString = uuid.ToString().Replace("-", string.Empty);
			// The nonce is the first 10 hex characters of a new GUID with the dashes removed.
			string uuidStringTen = uuidString.Substring(0, 10);
			authenticationParameters.Add("oauth_nonce", uuidStringTen);

			// Parameters are sorted by escaped key in byte order, since the signature base string
			// must list them in that order whatever the culture.
			var kvList = authenticationParameters.OrderBy(pair => Uri.EscapeDataString(pair.Key), StringComparer.Ordinal);
			int numberOfParameters = authenticationParameters.Count;
			int index = 0;

			StringBuilder builder = new StringBuilder();
			foreach (KeyValuePair<string, string> pair in kvList)
			{
				// Keys and values are escaped as the request sends them.
				builder.AppendFormat("{0}={1}", Uri.EscapeDataString(pair.Key), Uri.EscapeDataString(pair.Value));

				if (index < numberOfParameters - 1)
				{
					builder.Append('&');
				}

				index++;
			}

			string signatureBase = builder.ToString();
			// The base string is the method, URL and parameter string, each escaped and joined by
			// '&'. Example: "GET&http%3A%2F%2Fh%2Fp&a%3D1".
			string signatureInformation = string.Format("{0}&{1}&{2}",
				Uri.EscapeDataString(httpMethod),
				Uri.EscapeDataString(apiURL),
				Uri.EscapeDataString(signatureBase));

			// The key is always "consumerSecret&", followed by the token secret when there is one,
			// so with no token it ends in "&".
			string signature = consumerSecret + "&";
			if (!string.IsNullOrEmpty(tokenSecret))
			{
				signature += tokenSecret;
			}

			byte[] signatureKey = Encoding.UTF8.GetBytes(signature);
			byte[] signatureBaseKey = Encoding.UTF8.GetBytes(signatureInformation);

			HMACSHA1 algorithm = new HMACSHA1(signatureKey);
			byte[] hash = algorithm.ComputeHash(signatureBaseKey);
			string finalSignature = Convert.ToBase64String(hash);

			builder.Remove(0, builder.Length);
			builder.AppendFormat("OAuth oauth_consumer_key=\"{0}\",", consumerKey);

			if (!string.IsNullOrEmpty(token))
			{
				builder.AppendFormat("oauth_token=\"{0}\",", token);
			}

			builder.AppendFormat("oauth_signature_method=\"{0}\",", "HMAC-SHA1");
			// The Base64 signature is escaped because '+', '/' and '=' may appear in it.
			builder.AppendFormat("oauth_signature=\"{0}\",", Uri.EscapeDataString(finalSignature));
			builder.AppendFormat("oauth_timestamp=\"{0}\",", epochInSecondsString);
			builder.AppendFormat("oauth_nonce=\"{0}\",", uuidStringTen);
			builder.AppendFormat("oauth_version=\"{0}\"", "1.0");

			return new OAuthHeaderData("Authorization", builder.ToString());
		}

		/// <summary>
		/// Authenticates for MAC signature.
		/// </summary>
		/// <param name="uri">The _URI _ to authenticate with.</param>
		/// <param name="httpMethod">The HTTP method in use.</param>
		/// <param name="authenticationData">The authentication data to use, a _MacAuthenticationData _ class.</param>
		/// <returns>
		/// A <see cref="OAuthHeaderData" /> which is the actual signature header with the authorization/signature
		/// requested by the MAC signature method.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// authenticationData
		/// or
		/// authenticationData.ConsumerKey
		/// or
		/// authenticationData.ConsumerSecret
		/// </exception>
		public static OAuthHeaderData AuthenticateForMACSignature(Uri uri, string httpMethod, MacAuthenticationData authenticationData)
		{
			if (authenticationData == null)
			{
				throw new ArgumentNullException("authenticationData");
			}

			if (string.IsNullOrEmpty(authenticationData.ConsumerKey))
			{
				throw new ArgumentNullException("authenticationData.ConsumerKey");
			}

			if (string.IsNullOrEmpty(authenticationData.ConsumerSecret))
			{
				throw new ArgumentNullException("authenticationData.ConsumerSecret");
			}

			TimeSpan timeSpan = DateTime.UtcNow - new DateTime(1970, 1, 1);
			long epochInSeconds = (long)timeSpan.TotalSeconds;
			string epochInSecondsString = epochInSeconds.ToString();

			Guid uuid = Guid.NewGuid();
			string uuidString = uuid.ToString().Replace("-", string.Empty);
			string uuidStringTen = uuidString.Substring(0, 10);

			StringBuilder builder = new StringBuilder();
			// AppendLine uses Environment.NewLine, so the exact line ending depends on the
			// platform and must match what the server rebuilds.
			builder.AppendLine(authenticationData.ConsumerKey);
			builder.AppendLine(epochInSecondsString);
			builder.AppendLine(uuidStringTen);
			// The method is uppercased and the host lowercased, so the signature does not depend
			// on the caller's casing.
			builder.AppendLine(httpMethod.ToUpperInvariant());
			builder.AppendLine(uri.PathAndQuery);
			builder.AppendLine(uri.Host.ToLowerInvariant());
			// Uri.Port gives the scheme default, for example 443 for https, when no port is
			// written in the URI.
			builder.AppendLine(uri.Port.ToString());

			byte[] signatureKey = Encoding.UTF8.GetBytes(authenticationData.ConsumerSecret);
			byte[] signatureBaseKey = Encoding.UTF8.GetBytes(builder.ToString());

			HMACSHA1 algorithm = new HMACSHA1(signatureKey);
			byte[] hash = algorithm.ComputeHash(signatureBaseKey);
			string finalSignature = Convert.ToBase64String(hash);
			builder.Remove(0, builder.Length);
			// Unlike the OAuth header, the MAC value is not URL-escaped.
			builder.AppendFormat("MAC id=\"{0}\",ts=\"{1}\",nonce=\"{2}\",mac=\"{3}\"",
				authenticationData.ConsumerKey,
				epochInSecondsString,
				uuidStringTen,
				finalSignature);

			return new OAuthHeaderData("Authorization", builder.ToString());
		}
	}
}
