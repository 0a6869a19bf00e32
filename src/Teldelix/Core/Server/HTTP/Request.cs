#region

using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

#endregion

namespace Teldelix.Core.Server.HTTP
{
	/// <summary>
	/// Request class containes information for the Unity style WWW call.
	/// </summary>
	public sealed class Request : IDisposable
	{
		/// <summary>
		/// The request callback, receives the finished _WWW _ object.
		/// </summary>
		/// <param name="www">The _WWW _ object.</param>
		public delegate void RequestCallback(WWW www);

		/// <summary>
		/// The _form, contains the _FORM _ information for a POST request, still a valid option for particular endpoints.
		/// </summary>
		private WWWForm _form;

		/// <summary>
		/// The _priority, to defined the priority order on those requests arriving to the _RequestStack _ object.
		/// </summary>
		private readonly RequestPriority _priority;

		/// <summary>
		/// The _url, as a URI class to help construct the WWW object to send the request.
		/// </summary>
		private Uri _url;

		/// <summary>
		/// Disposed
		/// </summary>
		private bool _disposed;

		/// <summary>
		/// The _query parameters dictionary
		/// </summary>
		private readonly IDictionary<string, string> _queryParameters = new Dictionary<string, string>();

		/// <summary>
		/// Initializes a new instance of the <see cref="Request" /> class.
		/// </summary>
		/// <param name="url">The URL.</param>
		public Request(Uri url)
		{
			// Requests created without a priority use RequestPriority.Normal.
			_url = url;
			_priority = RequestPriority.Normal;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Request" /> class.
		/// </summary>
		/// <param name="url">The URL.</param>
		/// <param name="form">The form.</param>
		public Request(Uri url, WWWForm form)
		{
			_url = url;
			_form = form;
			_priority = RequestPriority.Normal;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Request" /> class.
		/// </summary>
		/// <param name="url">The URL.</param>
		/// <param name="priority">The priority.</param>
		public Request(Uri url, RequestPriority priority)
		{
			_url = url;
			_priority = priority;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Request" /> class.
		/// </summary>
		/// <param name="url">The URL.</param>
		/// <param name="form">The form.</param>
		/// <param name="priority">The priority.</param>
		public Request(Uri url, WWWForm form, RequestPriority priority)
		{
			_url = url;
			_form = form;
			_priority = priority;
		}

		/// <summary>
		/// Request complete event, fired when the WWW class finishes its processing
		/// and the information is available for usage
		/// </summary>
		public event RequestCallback Completed;

		/// <summary>
		/// Gets the URL.
		/// </summary>
		/// <value>
		/// The URL.
		/// </value>
		public Uri URL { get { return _url; } }

		/// <summary>
		/// Gets the priority.
		/// </summary>
		/// <value>
		/// The priority.
		/// </value>
		public RequestPriority Priority { get { return _priority; } }

		/// <summary>
		/// Gets the query parameters.
		/// </summary>
		/// <value>
		/// The query parameters.
		/// </value>
		public IDictionary<string, string> QueryParameters
		{
			get
			{
				if (_disposed)
				{
					return null;
				}

				return _queryParameters;
			}
		}

		/// <summary>
		/// Disposes of this resource
		/// </summary>
		public void Dispose()
		{
			if (_disposed)
			{
				return;
			}

			_queryParameters.Clear();
			Completed = null;

			_disposed = true;
		}

		/// <summary>
		/// Raises the request complete event when processing for this request
		/// is done and can be consumed
		/// </summary>
		/// <param name="www">The _WWW _ object with all relevant information.</param>
		public void Complete(WWW www)
		{
			// Once disposed the Completed handlers are already cleared, so no callback is raised.
			if (_disposed)
			{
				return;
			}

			if (Completed != null)
			{
				Completed(www);
			}
		}

		/// <summary>
		/// Sets a specific query parameter with a certain value.
		/// </summary>
		/// <param name="name">The query parameter name</param>
		/// <param name="value">The value of the query parameter</param>
		/// <returns>True if the parameter was assigned, false otherwise (e.g. invalid replacement)</returns>
		public bool SetQueryParameter(string name, string value)
		{
			if (_disposed)
			{
				return false;
			}

			if (string.IsNullOrEmpty(name))
			{
				return false;
			}

			if (string.IsNullOrEmpty(value))
			{
				return false;
			}

			_queryParameters[name] = value;
			return true;
		}

		/// <summary>
		/// Checks the presence of certain Query Parameter (by name)
		/// </summary>
		/// <param name="name">The query parameter name</param>
		/// <returns>True if the parameter is present, false otherwise</returns>
		public bool ContainsQueryParameter(string name)
		{
			if (_disposed)
			{
				return false;
			}

			if (string.IsNullOrEmpty(name))
			{
				return false;
			}

			return _queryParameters.ContainsKey(name);
		}

		/// <summary>
		/// Removes a Query Parameter if contained by name
		/// </summary>
		/// <param name="name">The query parameter name</param>
		public void RemoveQueryParameter(string name)
		{
			if (_disposed)
			{
				return;
			}

			if (!string.IsNullOrEmpty(name))
			{
				_queryParameters.Remove(name);
			}
		}

		/// <summary>
		/// Gets the _WWW _ object to perform the actual request.
		/// </summary>
		/// <returns>A valid _WWW _ object (or _null _ if the URL is not a valid URL)</returns>
		public WWW GetWWW()
		{
			if (_disposed)
			{
				return null;
			}

			// Relative or malformed URLs give a null WWW instead of an exception, so callers must
			// check the result.
			if (!Uri.IsWellFormedUriString(_url.OriginalString, UriKind.Absolute))
			{
				return null;
			}

			string url;
			if (_queryParameters.Count == 0)
			{
				// With no query parameters the full absolute form is used, file:// included; it is
				// already escaped.
				url = _url.AbsoluteUri;
			}
			else
			{
				// The left part is rebuilt from components so the original query and fragment are
				// replaced by the parameters below.
				UriComponents leftComponents =
					UriComponents.Scheme;

				if (_url.IsFile)
				{
					leftComponents |= UriComponents.Host | UriComponents.Path;
				}
				else
				{
					leftComponents |= (_url.IsDefaultPort ? UriComponents.Host : UriComponents.StrongPort)
									  | UriComponents.Host
									  | UriComponents.Path;
				}

				StringBuilder builder = new StringBuilder(_url.GetComponents(leftComponents, UriFormat.UriEscaped));

				// For file URIs the query parameters are dropped; only the scheme, host and path
				// are kept.
				if (!_url.IsFile)
				{
					builder.Append("?");

					int index = 0;
					int count = _queryParameters.Count;
					foreach (KeyValuePair<string, string> pair in _queryParameters)
					{
						// Each key and value is escaped on its own, so '&', '=' and '#' in them stay
						// data. Example: "a b&c" is sent as "a%20b%26c".
						builder.AppendFormat("{0}={1}", Uri.EscapeDataString(pair.Key), Uri.EscapeDataString(pair.Value));

						// An ampersand goes between pairs only, so two parameters give "?a=1&b=2"
						// with no trailing separator.
						if (index < count - 1)
						{
							builder.Append("&");
						}

						index++;
					}
				}

				url = builder.ToString();
			}

            // Having a form makes WWW send a POST; without one it sends a GET.
            return _form != null ? new WWW(url, _form) : new WWW(url);
		}
	}
}
