#region

using System;

#endregion

namespace Teldelix.Core.Server.HTTP
{
	/// <summary>
	/// Contains the content of a binary file request from the RESTService class
	/// </summary>
	public sealed class RequestBinaryData : IRequestBinaryData
	{

        /// <summary>
        /// The actual content of the data to send over
        /// </summary>
        private byte[] bytes;
        
        /// <summary>
        /// The content type of the data to send over.
        /// </summary>
        private string contentType;

        /// <summary>
        /// Initializes a new instance of the <see cref="RequestBinaryData"/> class.
        /// </summary>
        /// <param name="content">The content.</param>
        /// <param name="contentType">Type of the content.</param>
        public RequestBinaryData(byte[] content, string contentType)
        {
            // The array is stored, not copied, so changes the caller makes before sending are what
            // gets sent.
            bytes = content;
            this.contentType = contentType;
        }

        /// <summary>
        /// Converts the binary request data to a byte[], suitable for POST and PUT methods.
        /// </summary>
        /// <returns>Byte representation of the data</returns>
        public byte[] ToByteArray()
        {
            return bytes;
        }

        /// <summary>
        /// Gets the type of the content.
        /// </summary>
        /// <value>
        /// The type of the content.
        /// </value>
        public string ContentType
        {
            get { return contentType; }
        }
    }
}
