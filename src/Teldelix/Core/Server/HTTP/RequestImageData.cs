#region

using System;
using Teldelix.Core.Utilities;
using UnityEngine;

#endregion

namespace Teldelix.Core.Server.HTTP
{
	/// <summary>
	/// Request image data type, use it in REST method to send pictures
	/// to a particular endpoint (e.g. profile pictures)
	/// </summary>
	public sealed class RequestImageData : IRequestBinaryData
	{
		/// <summary>
		/// Type of the RequestImage
		/// </summary>
		public enum RequestImageDataType
		{
			/// <summary>
			/// JPEG Request Image
			/// </summary>
			JPEG,

			/// <summary>
			/// PNG Request Image
			/// </summary>
			PNG,
		}

        /// <summary>
        /// The texture describing the contents of the image file...
        /// </summary>
        private Texture2D texture;
        
        /// <summary>
        /// The content type for the RESTService to use on the request method.
        /// </summary>
        private string _contentType;
        
        /// <summary>
        /// The JPG encoder.
        /// </summary>
        private JPGEncoder _encoder;
        
        /// <summary>
        /// The type of the request image to be send.
        /// </summary>
        private RequestImageDataType _type;

        /// <summary>
        /// Initializes a new instance of the <see cref="RequestImageData"/> class.
        /// It uses the PNG format to store the textture contents and sends it over.
        /// </summary>
        /// <param name="texture">The texture.</param>
        public RequestImageData(Texture2D texture) : this(texture, RequestImageDataType.PNG, 100.0f)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RequestImageData"/> class.
        /// </summary>
        /// <param name="texture">The texture.</param>
        /// <param name="type">The type.</param>
        /// <param name="quality">The quality.</param>
        public RequestImageData(Texture2D texture, RequestImageDataType type, float quality)
        {
            this.texture = texture;
            _type = type;
			// Only JPEG builds an encoder at construction; PNG encodes lazily in ToByteArray, so
			// the quality argument is ignored for PNG.
			switch (_type)
			{
				case RequestImageDataType.PNG:
					_contentType = "image/png";
					break;
				case RequestImageDataType.JPEG:
					_contentType = "image/jpeg";
					_encoder = new JPGEncoder(texture, quality);
					break;
			}
        }

        /// <summary>
        /// Gets the name of the texture.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
		{
			get
			{
				// Throws if the texture is null; nothing in the constructor checks it.
				return texture.name;
			}
		}

        /// <summary>
        /// Gets the type of the content.
        /// </summary>
        /// <value>
        /// The type of the content.
        /// </value>
        public string ContentType
		{
			get { return _contentType; }
		}

        /// <summary>
        /// Gets the name of the file to save to.
        /// </summary>
        /// <returns></returns>
        public string GetFileName()
		{
			// The file name is fixed per format and does not use the texture name.
			switch (_type)
			{
				case RequestImageDataType.PNG:
					return "Image.png";
				case RequestImageDataType.JPEG:
					return "Image.jpeg";
				default:
					return string.Empty;
			}
		}

        /// <summary>
        /// Converts the whole thing to a byte array.
        /// </summary>
        /// <returns>The byte[] representation of the actual data</returns>
        public byte[] ToByteArray()
        {
			switch (_type)
			{
				case RequestImageDataType.PNG:
					// The texture is encoded again on every call, so it must still be readable
					// when the request is sent.
					return texture.EncodeToPNG();
				case RequestImageDataType.JPEG:
					return _encoder.GetBytes();
				default:
					return new byte[0];
			}
		}
	}
}
