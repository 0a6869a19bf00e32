#region

using System;
using System.Collections.Generic;
using Teldelix.Core.Server.HTTP;
using UnityEngine;

#endregion

namespace Teldelix.Core.Server.HTTP
{
	/// <summary>
	/// Contrainer for REST API service response.
	/// It contains typied information of what the service provided as
	/// result of the request.
	/// </summary>
	public struct RESTResponse
	{
		/// <summary>
		/// The error message
		/// </summary>
		private string _errorMessage;

		/// <summary>
		/// The _text
		/// </summary>
		private string _text;

		/// <summary>
		/// The _texture
		/// </summary>
		private Texture2D _texture;

		/// <summary>
		/// The _bytes
		/// </summary>
		private byte[] _bytes;

		/// <summary>
		/// The _headers
		/// </summary>
		private Dictionary<string, string> _headers;

		/// <summary>
		/// Initializes a new instance of the <see cref="RESTResponse" /> struct.
		/// </summary>
		/// <param name="headers">The headers.</param>
		internal RESTResponse(Dictionary<string, string> headers)
			: this()
		{
			// Headers are copied so the response does not share the dictionary the caller keeps
			// filling; a null headers argument throws here.
			_headers = new Dictionary<string, string>(headers);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RESTResponse" /> struct.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="headers">The headers.</param>
		internal RESTResponse(string text, Dictionary<string, string> headers)
			: this(headers)
		{
			// Only one of text, texture or bytes is set per response; the others stay at their
			// defaults.
			_text = text;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RESTResponse" /> struct.
		/// </summary>
		/// <param name="texture">The texture.</param>
		/// <param name="headers">The headers.</param>
		internal RESTResponse(Texture2D texture, Dictionary<string, string> headers)
			: this(headers)
		{
			_texture = texture;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RESTResponse" /> struct.
		/// </summary>
		/// <param name="bytes">The bytes.</param>
		/// <param name="headers">The headers.</param>
		internal RESTResponse(byte[] bytes, Dictionary<string, string> headers)
			: this(headers)
		{
			// The byte array is copied, so later writes to the source buffer do not change the
			// response; null leaves Bytes null.
			if (bytes != null)
			{
				_bytes = new byte[bytes.Length];
				bytes.CopyTo(_bytes, 0);
			}
		}

		/// <summary>
		/// Gets the text.
		/// </summary>
		/// <value>
		/// The text.
		/// </value>
		public string Text { get { return _text; } }

		/// <summary>
		/// Gets the texture.
		/// </summary>
		/// <value>
		/// The texture.
		/// </value>
		public Texture2D Texture { get { return _texture; } }

		/// <summary>
		/// Gets the bytes.
		/// </summary>
		/// <value>
		/// The bytes.
		/// </value>
		public byte[] Bytes { get { return _bytes; } }

		/// <summary>
		/// Gets a value indicating whether this instance has a server error.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance has error; otherwise, <c>false</c>.
		/// </value>
		public bool HasError
		{
			// An empty error message counts as no error, so setting "" clears the error state.
			get { return !string.IsNullOrEmpty(_errorMessage); }
		}

		/// <summary>
		/// Gets or sets the error message.
		/// </summary>
		/// <value>
		/// The error message.
		/// </value>
		public string ErrorMessage
		{
			get
			{
				return _errorMessage;
			}

			internal set
			{
				_errorMessage = value;
			}
		}

		/// <summary>
		/// Gets the headers.
		/// </summary>
		/// <value>
		/// The headers.
		/// </value>
		public Dictionary<string, string> Headers
		{
			get
			{
				return _headers;
			}
		}
	}
}
