#region

using System;
using System.Collections.Generic;
using Teldelix.Core.Server.Security;
using Newtonsoft.Json;

#endregion

namespace Teldelix.Core.Server.HTTP
{
	/// <summary>
	/// REST request class, use to represent POST, PUT and GET information to some API services
	/// </summary>
	public sealed class RESTRequest : IDisposable
	{
		/// <summary>
		/// The _route, base url + route to get the whole URI to send the request to. Be aware that the route
		/// string will be used as is, so your caller responsible to check the route.
		/// </summary>
		private readonly string _route;

		/// <summary>
		/// The type of the content of the request.
		/// </summary>
		private ContentType _contentType;

		/// <summary>
		/// The type of content from the reply expected.
		/// </summary>
		private AcceptType _acceptType;

		/// <summary>
		/// The http method payload the REST call will use.
		/// </summary>
		private HttpMethod _method;

		/// <summary>
		/// The headers dictionary to add into the request.
		/// </summary>
		private readonly IDictionary<string, string> _headers = new Dictionary<string, string>();

		/// <summary>
		/// The fields dictionary with all information to build a JSON object payload with the call information.
		/// </summary>
		private readonly IDictionary<string, RequestFieldValue> _fields = new Dictionary<string, RequestFieldValue>();

		/// <summary>
		/// The binary fields to append to the request (usually a file or image)
		/// </summary>
		private readonly IDictionary<string, IRequestBinaryData> _binaryFields = new Dictionary<string, IRequestBinaryData>();
		
        /// <summary>
		/// The _query parameters dictionary
		/// </summary>
		private readonly IDictionary<string, string> _queryParameters = new Dictionary<string, string>();
		
        /// <summary>
        /// The _authentication data, to be used to sign (or not) the rest call request.
        /// </summary>
        private IAuthenticationData _authenticationData;
		
        /// <summary>
		/// The disposed
		/// </summary>
		private bool _disposed;

		/// <summary>
		/// Prevents a default instance of the <see cref="RESTRequest" /> class from being created.
		/// </summary>
		private RESTRequest()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RESTRequest" /> class.
		/// </summary>
		/// <param name="route">The route.</param>
		/// <param name="contentType">Type of the content.</param>
		/// <param name="acceptType">Type of the accept.</param>
		/// <param name="method">The method.</param>
		/// <param name="headers">The headers.</param>
		/// <param name="fields">The fields JSON object to send together with the call.</param>
		/// <param name="binaryFields">The binary fields, to contain files.</param>
		private RESTRequest(string route, ContentType contentType, AcceptType acceptType, HttpMethod method, 
            IDictionary<string, string> headers,  
            IDictionary<string, RequestFieldValue> fields, IDictionary<string, IRequestBinaryData> binaryFields)
		{
			// The route is stored as given and never validated or normalized here, so whatever the
			// caller passes is what gets combined with the base URI.
			_route = route;
			_contentType = contentType;
			_acceptType = acceptType;
			_method = method;

			// Each non-null dictionary is copied, so later changes to the caller's dictionaries do
			// not reach this request; null keeps the empty dictionary from the field initializer.
			if (headers != null)
			{
				// The copy keeps the caller's key comparer only if the caller's dictionary type is
				// a Dictionary; otherwise the default comparer applies.
				_headers = new Dictionary<string, string>(headers);
			}

			if (fields != null)
			{
				_fields = new Dictionary<string, RequestFieldValue>(fields);
			}

			if (binaryFields != null)
			{
				_binaryFields = new Dictionary<string, IRequestBinaryData>(binaryFields);
			}
		}

		/// <summary>
		/// Gets the route.
		/// </summary>
		/// <value>
		/// The route.
		/// </value>
		public string Route { get { return _route; } }

		/// <summary>
		/// Gets or sets the type of the content.
		/// </summary>
		/// <value>
		/// The type of the content.
		/// </value>
		public ContentType ContentType
		{
			get { return _contentType; }
			set { _contentType = value; }
		}

		/// <summary>
		/// Gets or sets the type of the accept.
		/// </summary>
		/// <value>
		/// The type of the accept.
		/// </value>
		public AcceptType AcceptType { get { return _acceptType; } set { _acceptType = value; } }

		/// <summary>
		/// Gets or sets the method.
		/// </summary>
		/// <value>
		/// The method.
		/// </value>
		public HttpMethod Method { get { return _method; } set { _method = value; } }

        /// <summary>
        /// Gets or sets the authentication data.
        /// </summary>
        /// <value>
        /// The authentication data.
        /// </value>
        public IAuthenticationData AuthenticationData 
        { 
            get {return _authenticationData;}
            set {_authenticationData = value;} 
        }

        /// <summary>
		/// Gets the headers.
		/// </summary>
		/// <value>
		/// The headers.
		/// </value>
        public IDictionary<string, string> Headers
        {
            get
            {
                // After Dispose the collection getters return null rather than throwing, so
                // callers that read them on a disposed request must check for null.
                if (_disposed)
                {
                    return null;
                }

                return _headers;
            }
        }

        /// <summary>
		/// Gets the fields.
		/// </summary>
		/// <value>
		/// The fields.
		/// </value>
        public IDictionary<string, RequestFieldValue> Fields
        {
            get
            {
                if (_disposed)
                {
                    return null;
                }

                return _fields;
            }
        }

        /// <summary>
		/// Gets the binary fields.
		/// </summary>
		/// <value>
		/// The binary fields.
		/// </value>
        public IDictionary<string, IRequestBinaryData> BinaryFields
        {
            get
            {
                if (_disposed)
                {
                    return null;
                }

                return _binaryFields;
            }
        }
        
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
		/// Create a REST request ready to be used in a POST, GET, or PUT method.
		/// </summary>
		/// <param name="route">The route.</param>
		/// <param name="contentType">Type of the content.</param>
		/// <returns></returns>
		public static RESTRequest Create(string route, ContentType contentType)
		{
			// Defaults to AcceptType.DontCare and HttpMethod.Inferred, leaving the actual verb to
			// be chosen by whoever sends the request.
			return new RESTRequest(route, contentType, AcceptType.DontCare, HttpMethod.Inferred, null, null, null);
		}

		/// <summary>
		/// Create a REST request ready to be used in a POST, GET, or PUT method.
		/// </summary>
		/// <param name="route">The route.</param>
		/// <param name="contentType">Type of the content.</param>
		/// <param name="method">The method.</param>
		/// <returns></returns>
		public static RESTRequest Create(string route, ContentType contentType, HttpMethod method)
		{
			return new RESTRequest(route, contentType, AcceptType.DontCare, method, null, null, null);
		}

		/// <summary>
		/// Create a REST request ready to be used in a POST, GET, or PUT method.
		/// </summary>
		/// <param name="route">The route.</param>
		/// <param name="contentType">Type of the content.</param>
		/// <param name="acceptType">Type of the accept.</param>
		/// <param name="method">The method.</param>
		/// <returns></returns>
		public static RESTRequest Create(string route, ContentType contentType, AcceptType acceptType, HttpMethod method)
		{
			return new RESTRequest(route, contentType, acceptType, method, null, null, null);
		}

		/// <summary>
		/// Factory method Creates a REST Request.
		/// </summary>
		/// <param name="route">The route.</param>
		/// <param name="contentType">Type of the content.</param>
		/// <param name="acceptType">Type of the accept.</param>
		/// <param name="method">The method.</param>
		/// <param name="headers">The headers.</param>
		/// <param name="fields">The fields.</param>
		/// <param name="binaryFields">The binary fields.</param>
		/// <returns></returns>
		public static RESTRequest Create(
            string route, 
            ContentType contentType, 
            AcceptType acceptType, 
            HttpMethod method, 
            IDictionary<string, string> headers,
			IDictionary<string, RequestFieldValue> fields, 
            IDictionary<string, IRequestBinaryData> binaryFields)
		{
			return new RESTRequest(route, contentType, acceptType, method, headers, fields, binaryFields);
		}

		/// <summary>
		/// Disposes of this resource.
		/// </summary>
		public void Dispose()
		{
			// Dispose is idempotent; a second call does nothing.
			if (_disposed)
			{
				return;
			}

            // Query parameters are not cleared here, but the QueryParameters getter still hides
            // them once disposed.
            _headers.Clear();
			_fields.Clear();
			_binaryFields.Clear();
			// Dropping the authentication data means a disposed request can no longer be signed.
			_authenticationData = null;

			_disposed = true;
		}

		/// <summary>
		/// Sets a specific query parameter with a certain value.
		/// </summary>
		/// <param name="name">The query parameter name</param>
		/// <param name="value">The value of the query parameter</param>
		/// <returns>True if the query parameter was assigned, false otherwise (e.g. invalid replacement)</returns>
		public bool SetQueryParameter(string name, string value)
		{
			// Every mutator returns false on a disposed request, so a false result does not always
			// mean the name or value was bad.
			if (_disposed)
			{
				return false;
			}

			if (string.IsNullOrEmpty(name))
			{
				return false;
			}

			// Empty values are rejected, so a parameter cannot be sent with an empty value; remove
			// it instead.
			if (string.IsNullOrEmpty(value))
			{
				return false;
			}

			// The indexer overwrites, so setting the same name twice keeps only the last value.
			_queryParameters[name] = value;
			return true;
		}

		/// <summary>
		/// Checks the presence of certain query parameter (by name)
		/// </summary>
		/// <param name="name">The query parameter name</param>
		/// <returns>True if the query parameter is present, false otherwise</returns>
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
		/// Removes a query parameter if contained by name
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
		/// Sets a specific header with a certain value.
		/// </summary>
		/// <param name="name">The header name</param>
		/// <param name="value">The value of the header</param>
		/// <returns>True if the header was assigned, false otherwise (e.g. invalid replacement)</returns>
		public bool SetHeader(string name, string value)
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

			_headers[name] = value;
			return true;
		}

		/// <summary>
		/// Checks the presence of certain header (by name)
		/// </summary>
		/// <param name="name">The header name</param>
		/// <returns>True if the header is present, false otherwise</returns>
		public bool ContainsHeader(string name)
		{
			if (_disposed)
			{
				return false;
			}

			if (string.IsNullOrEmpty(name))
			{
				return false;
			}

			return _headers.ContainsKey(name);
		}

		/// <summary>
		/// Removes a header if contained by name
		/// </summary>
		/// <param name="name">The header name</param>
		public void RemoveHeader(string name)
		{
			if (_disposed)
			{
				return;
			}

			if (!string.IsNullOrEmpty(name))
			{
				_headers.Remove(name);
			}
		}

		/// <summary>
		/// Sets the value field, to be send in a POST or PUT method.
		/// </summary>
		/// <param name="name">The name of the value to be appended</param>
		/// <param name="value">The JSON value to append</param>
		/// <returns>True if the value to send was appended, false otherwise (e.g. invalid replacement)</returns>
		public bool SetValueField(string name, RequestFieldValue value)
		{
			if (_disposed)
			{
				return false;
			}

			if (string.IsNullOrEmpty(name))
			{
				return false;
			}

			// Unlike headers and query parameters, a default RequestFieldValue is accepted here
			// because the struct cannot be null.
			_fields[name] = value;
			return true;
		}

		/// <summary>
		/// Contains value field (by name)
		/// </summary>
		/// <param name="name">The _name _ of the field</param>
		/// <returns>
		///   <c>true</c> if this instance contains the field with name [name]; otherwise, <c>false</c>.
		/// </returns>
		public bool ContainsValueField(string name)
		{
			if (_disposed)
			{
				return false;
			}

			if (string.IsNullOrEmpty(name))
			{
				return false;
			}

			return _fields.ContainsKey(name);
		}

		/// <summary>
		/// Removes a value field (by name) if present
		/// </summary>
		/// <param name="name">The _name _ of the field</param>
		public void RemoveValueField(string name)
		{
			if (_disposed)
			{
				return;
			}

			if (!string.IsNullOrEmpty(name))
			{
				_fields.Remove(name);
			}
		}

		/// <summary>
		/// Sets the binary field to be appended to POST and PUT methods (e.g. images)
		/// </summary>
		/// <param name="name">The name of the binary field, usually a file name</param>
		/// <param name="contents">The container of the actual data to send</param>
		/// <returns>True if the binary field was appended, false otherwise (e.g. invalid replacement)</returns>
		public bool SetBinaryField(string name, IRequestBinaryData contents)
		{
			if (_disposed)
			{
				return false;
			}

			if (string.IsNullOrEmpty(name))
			{
				return false;
			}

			// Null contents are rejected so every stored binary field can be asked for its bytes
			// and content type.
			if (contents == null)
			{
				return false;
			}

			_binaryFields[name] = contents;
			return true;
		}

		/// <summary>
		/// Contains binary field (by name)
		/// </summary>
		/// <param name="name">The _name _ of the field.</param>
		/// <returns>
		///   <c>true</c> if this instance contains the field with name [name]; otherwise, <c>false</c>.
		/// </returns>
		public bool ContainsBinaryField(string name)
		{
			if (_disposed)
			{
				return false;
			}

			if (string.IsNullOrEmpty(name))
			{
				return false;
			}

			return _binaryFields.ContainsKey(name);
		}

		/// <summary>
		/// Removes a binary field (by name) if present
		/// </summary>
		/// <param name="name">The _name _ of the field</param>
		public void RemoveBinaryField(string name)
		{
			if (_disposed)
			{
				return;
			}

			if (!string.IsNullOrEmpty(name))
			{
				_binaryFields.Remove(name);
			}
		}
	}
}
