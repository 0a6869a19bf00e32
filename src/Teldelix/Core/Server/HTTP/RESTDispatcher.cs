/*
 * Turns a RESTRequest into a Unity WWW download and turns its result into a RESTResponse.
 * SendRequest copies the request headers, resolves the route against the base URI and appends
 * escaped query parameters. It then encodes the body for the chosen ContentType and adds content,
 * accept, method-override and optional OAuth 1.0 or MAC headers. The WWW is wrapped in a
 * RESTDispatcherItem and handed to OOPManager for polling, and CallCompleted builds the response
 * according to AcceptType. Validation errors skip the network and fire Completed before
 * SendRequest returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

using Newtonsoft.Json;
using Teldelix.Core.OutOfProcess;
using Teldelix.Core.Server.Security;
using XmlSerializer = Teldelix.Core.Serialization.XmlSerializer;


namespace Teldelix.Core.Server.HTTP
{
	public class RESTDispatcher : IDisposable
	{
		/// <summary>
		/// The header dictionary built in SendRequest uses the default case-sensitive comparer, so
		/// a caller's header blocks these only when spelled exactly the same way.
		/// </summary>
		private static class Headers
		{
			public const string X_HTTP_METHOD_OVERRIDE	= "X-HTTP-Method-Override";
			public const string CONTENT_TYPE = "Content-Type";
			public const string CONTENT_LENGTH = "Content-Length";
			public const string ACCEPT_TYPE = "Accept";
		}

		private static class Methods
		{
			public const string GET		= "GET";
			public const string POST	= "POST";
			public const string PUT		= "PUT";
			public const string DELETE	= "DELETE";
		}

		private static class MimeTypes
		{
			// url-encoded
			public const string X_WWW_FORM_URLENCODED	= "application/x-www-form-urlencoded";
			public const string MULTIPART_FORM_DATA		= "multipart/form-data";
			// data
			public const string APPLICATION_JSON		= "application/json";
			public const string APPLICATION_XML			= "application/xml";
			// images
			public const string IMAGE_JPEG				= "image/jpeg";
			public const string IMAGE_PNG				= "image/png";
		}

		private RESTRequest _request;
		private RESTResponse _response;
		private RESTService.ServiceCallDelegate _callback = null;

		/// <summary>
		/// The event that is fired when the dispatcher completes its REST communication attempt with the remote server.
		/// </summary>
		public event Action<RESTDispatcher> Completed = null;

		/// <summary>
		/// The REST operation request to send.
		/// </summary>
		public RESTRequest Request
		{
			get { return _request; }
			set { _request = value; }
		}

		/// <summary>
		/// The response to the request.
		/// </summary>
		public RESTResponse Response
		{
			get { return _response; }
			protected set { _response = value; }
		}

		/// <summary>
		/// The callback to call when the request has completed.
		/// </summary>
		public RESTService.ServiceCallDelegate Callback
		{
			get { return _callback; }
			set { _callback = value; }
		}
		
		/// <summary>
		/// Disposes and cleans up the <see cref="RESTDispatcher"/> instance.
		/// </summary>
		public void Dispose()
		{
			// Clears both so no earlier subscriber is reached after disposal; subclasses release
			// their own resources in OnDispose.
			_callback = null;
			Completed = null;

			OnDispose();
		}

		/// <summary>
		/// Sends the REST operation request to a URL.
		/// </summary>
		/// <param name="baseUri">The URL to send the request to.</param>
		public virtual void SendRequest(Uri baseUri)
		{
			// A copy, so the headers added below never change the request's own dictionary.
			Dictionary<string, string> headers = new Dictionary<string, string>();
			
			foreach (KeyValuePair<string, string> header in _request.Headers)
			{
				headers.Add(header.Key, header.Value);
			}

			byte[] body = null;
			string contentType = null;
			// System.Uri resolution drops the last segment of a base path that has no trailing
			// slash: a base ending in /api with route users gives /users, while /api/ gives
			// /api/users. An absolute route replaces the base.
			Uri uri = new Uri(baseUri, _request.Route);

			StringBuilder builder = new StringBuilder(uri.AbsoluteUri);

			if (_request.QueryParameters.Count > 0)
			{
				int count = 0;
				int total = _request.QueryParameters.Count;

				builder.Append("?");

				foreach (KeyValuePair<string, string> queryParameter in _request.QueryParameters)
				{
					// Each key and value is escaped on its own, so '&', '=', '#' and '+' in them stay
					// data; the absolute URI before them is already escaped.
					builder.AppendFormat("{0}={1}", Uri.EscapeDataString(queryParameter.Key), Uri.EscapeDataString(queryParameter.Value));
					// count is compared before it is incremented, so with three parameters the
					// separator follows only the first two: a=1&b=2&c=3.
					if (count++ < (total - 1))
					{
						builder.Append("&");
					}
				}
			}

			switch (_request.ContentType)
			{
				case ContentType.ApplicationJson:
				{
					// The whole Fields dictionary becomes one indented JSON object, encoded as
					// UTF-8.
					string json = JsonConvert.SerializeObject(_request.Fields, Formatting.Indented);
					body = Encoding.UTF8.GetBytes(json);
					contentType = MimeTypes.APPLICATION_JSON;
					break;
				}

				case ContentType.ApplicationXml:
				{
					contentType = MimeTypes.APPLICATION_XML;
					
					if (_request.Fields.ContainsKey("xml"))
					{
						RequestFieldValue value = _request.Fields["xml"];
						// IsValidXml only rejects null or empty strings; the text itself is not
						// parsed.
						if (XmlSerializer.IsValidXml(value.StringValue))
						{
							body = Encoding.UTF8.GetBytes(value.StringValue);
						}
						else
						{
							_response = new RESTResponse() { ErrorMessage = "The 'xml' field is not a valid XML string." };
							TriggerCompleted();
							return;
						}
					}
					else
					{
						_response = new RESTResponse() { ErrorMessage = "Could not locate the 'xml' field. Please ensure that one is set with a valid XML string." };
						TriggerCompleted();
						return;
					}
					
					break;
				}

				case ContentType.UrlEncoded:
				{
					// No binary fields are passed, so only Fields are form-encoded. The form's own
					// headers then overwrite any copies with the same key.
					WWWForm form = RequestHelper.CreateForm(_request.Fields, null);
					contentType = MimeTypes.X_WWW_FORM_URLENCODED;
					body = form.data;

					foreach (DictionaryEntry entry in form.headers)
					{
						headers[entry.Key.ToString()] = entry.Value.ToString();
					}
					
					break;
				}

				case ContentType.MultipartFormData:
				{
					WWWForm form = RequestHelper.CreateForm(_request.Fields, _request.BinaryFields);
					contentType = MimeTypes.MULTIPART_FORM_DATA;

					// The form's headers carry a Content-Type with the multipart boundary; since
					// that key is now present, the plain multipart/form-data value is not added
					// over it below.
					foreach (DictionaryEntry entry in form.headers)
					{
						headers[entry.Key.ToString()] = entry.Value.ToString();
					}
					
					body = form.data;
					break;
				}

				case ContentType.ImageJpg:
				{
					// JPEG and PNG bodies need a binary field named image that holds
					// RequestImageData; a missing key and a value of another type give different
					// error messages.
					if (_request.BinaryFields.ContainsKey("image") == false)
					{
						_response = new RESTResponse() { ErrorMessage = "Cannot locate required binary field named 'image' to serve as the body." };
						TriggerCompleted();
						return;
					}

					contentType = MimeTypes.IMAGE_JPEG;
					
					RequestImageData imageData = _request.BinaryFields["image"] as RequestImageData;
					if (imageData == null)
					{
						_response = new RESTResponse() { ErrorMessage = "Binary field 'image' does not contain any image data." };
						TriggerCompleted();
						return;
					}
					else
					{
						body = imageData.ToByteArray();
					}

					break;
				}

				case ContentType.ImagePng:
				{
					if (_request.BinaryFields.ContainsKey("image") == false)
					{
						_response = new RESTResponse() { ErrorMessage = "Cannot locate required binary field named 'image' to serve as the body." };
						TriggerCompleted();
						return;
					}

					contentType = MimeTypes.IMAGE_PNG;

					RequestImageData imageData = _request.BinaryFields["image"] as RequestImageData;
					if (imageData == null)
					{
						_response = new RESTResponse() { ErrorMessage = "Binary field 'image' does not contain any image data." };
						TriggerCompleted();
						return;
					}
					else
					{
						body = imageData.ToByteArray();
					}

					break;
				}

				default:
				{
					_response = new RESTResponse() { ErrorMessage = string.Format("Unsupported ContentType value of '{0}' encountered.", _request.ContentType.ToString()) };
					TriggerCompleted();
					return;
				}
			}

			// Content-Length and Content-Type set by the caller win over the computed values.
			if (!headers.ContainsKey(Headers.CONTENT_LENGTH) && body != null)
			{
				headers.Add(Headers.CONTENT_LENGTH, body.Length.ToString());
			}

			if (!headers.ContainsKey(Headers.CONTENT_TYPE) && !string.IsNullOrEmpty(contentType))
			{
				headers.Add(Headers.CONTENT_TYPE, contentType);
			}

			// set the accept type...
			string acceptType = null;

			// A recognised AcceptType replaces any Accept header from the caller; DontCare and
			// other values leave the caller's header, or none, in place.
			switch (_request.AcceptType)
			{
				case AcceptType.ApplicationJson: { acceptType = MimeTypes.APPLICATION_JSON; break; }
				case AcceptType.ApplicationXml: { acceptType = MimeTypes.APPLICATION_XML; break; }
				case AcceptType.ImageJpg: { acceptType = MimeTypes.IMAGE_JPEG; break; }
				case AcceptType.ImagePng: { acceptType = MimeTypes.IMAGE_PNG; break; }
				default: { break; }
			}

			if (!string.IsNullOrEmpty(acceptType))
			{
				headers.Remove(Headers.ACCEPT_TYPE);
				headers.Add(Headers.ACCEPT_TYPE, acceptType);
			}

			// http verbs
			string method = null;
			switch (_request.Method)
			{
				case HttpMethod.Get:    { method = Methods.GET; break; }
				case HttpMethod.Post:   { method = Methods.POST; break; }
				case HttpMethod.Put:    { method = Methods.PUT; break; }
				case HttpMethod.Delete: { method = Methods.DELETE; break; }
				default: { break; }
			}

			// add and replace our new method into the headers
			headers.Remove(Headers.X_HTTP_METHOD_OVERRIDE);
			// Any override header from the caller was removed just above, so one is present only
			// for the four known verbs. WWW itself sends POST when there is a body and GET
			// otherwise, and this header carries the intended verb.
			if (!string.IsNullOrEmpty(method))
			{
				headers.Add(Headers.X_HTTP_METHOD_OVERRIDE, method);
			}

			// if authentication data exists we need to generate the authenticate headers
			if (_request.AuthenticationData != null)
			{
				IOAuthRequest auth = _request.AuthenticationData as IOAuthRequest;
				// The signature is made for the verb WWW actually sends, which follows the body
				// rather than the override header: a PUT with a body is signed as POST.
				method = (body != null) ? Methods.POST : Methods.GET;

				if (auth != null)
				{
					// OAuth 1.0 gets the URI without its query string plus the query parameters
					// separately, while MAC signing below gets the fully built URL including the
					// query.
					OAuthHeaderData authHeader = OAuthUtilities.AuthenticateForOAuth10(uri.AbsoluteUri,
					                                                                   method,
					                                                                   auth.ConsumerKey,
					                                                                   auth.ConsumerSecret,
					                                                                   auth.TokenKey,
					                                                                   auth.TokenSecret,
					                                                                   _request.QueryParameters);
					headers.Remove(authHeader.Header);
					headers.Add(authHeader.Header, authHeader.Contents);
				}
				else
				{
					// else we should check for MAC authentication
					MacAuthenticationData macAuth = _request.AuthenticationData as MacAuthenticationData;
					if (macAuth != null)
					{
						OAuthHeaderData authHeader = OAuthUtilities.AuthenticateForMACSignature(new Uri(builder.ToString()), method, macAuth);

						headers.Remove(authHeader.Header);
						headers.Add(authHeader.Header, authHeader.Contents);
					}
				}
			}

			// The built URL is already escaped part by part, so it is sent as it is.
			RESTDispatcherItem item = new RESTDispatcherItem(new WWW(builder.ToString(), body, headers));
			// CallCompleted runs when the polled item reports the download finished, so Completed
			// fires then, not during this call.
			item.Completed += CallCompleted;

			OOPManager.Add(item);
		}

		/// <summary>
		/// Triggers the <see cref="Completed"/> event.
		/// </summary>
		protected void TriggerCompleted()
		{
			if (Completed != null)
			{
				Completed(this);
			}
		}

		/// <summary>
		/// Disposes and cleans up the <see cref="RESTDispatcher"/> instance.
		/// </summary>
		protected virtual void OnDispose() { }

		private void CallCompleted(OOPItem item)
		{
			RESTDispatcherItem dispatcherItem = item as RESTDispatcherItem;
			WWW www = dispatcherItem.WWW;

			// A non-empty WWW error takes precedence over any content; the response headers are
			// still kept.
			if (string.IsNullOrEmpty(www.error) == false)
			{
				_response = new RESTResponse(www.responseHeaders) { ErrorMessage = www.error };
			}
			else
			{
				switch (_request.AcceptType)
				{
					case AcceptType.ImagePng:
					case AcceptType.ImageJpg:
					{
						// Prefers the readable texture and falls back to the non-readable one.
						_response = new RESTResponse(www.texture != null ? www.texture : www.textureNonReadable, www.responseHeaders);
						break;
					}

					case AcceptType.ApplicationJson:
					case AcceptType.ApplicationXml:
					{
						_response = new RESTResponse(www.text, www.responseHeaders);
						break;
					}

					// Tries the text first, then the readable texture, the non-readable texture
					// and the raw bytes, and takes the first one present.
					case AcceptType.DontCare:
					{
						// we couldn't detect what data was coming back, so let the client do something with the raw data...
						if (string.IsNullOrEmpty(www.text) == false)
						{
							_response = new RESTResponse(www.text, www.responseHeaders);
						}
						else if (www.texture != null)
						{
							_response = new RESTResponse(www.texture, www.responseHeaders);
						}
						else if (www.textureNonReadable != null)
						{
							_response = new RESTResponse(www.textureNonReadable, www.responseHeaders);
						}
						else if (www.bytes != null)
						{
							_response = new RESTResponse(www.bytes, www.responseHeaders);
						}
						else
						{
							_response = new RESTResponse() { ErrorMessage = "Cannot infer the expected response data. Please make sure you set an AcceptType on your request." };
						}

						break;
					}

					// Any other AcceptType gives an error response even though the download
					// succeeded.
					default:
					{
						_response = new RESTResponse() { ErrorMessage = string.Format("Unsupported AcceptType of '{0}' was given.", _request.AcceptType.ToString()) };
						break;
					}
				}
			}

			TriggerCompleted();
		}
	}
}
