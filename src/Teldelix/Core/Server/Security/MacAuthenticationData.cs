namespace Teldelix.Core.Server.Security
{
    /// <summary>
    /// Mac authentication data
    /// </summary>
    public sealed class MacAuthenticationData : IAuthenticationData, IConsumerAuthenticationData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MacAuthenticationData"/> class.
        /// </summary>
        public MacAuthenticationData() { }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="MacAuthenticationData"/> class.
        /// </summary>
        /// <param name="key">The key for this call auth data.</param>
        /// <param name="secret">The secret for the key.</param>
        public MacAuthenticationData(string key, string secret)
        {
            // Both values are required by AuthenticateForMACSignature, which throws if either is
            // null or empty.
            ConsumerKey = key;
            ConsumerSecret = secret;
        }

        /// <summary>
        /// Gets or sets the consumer key.
        /// </summary>
        /// <value>
        /// The consumer key.
        /// </value>
        public string ConsumerKey
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the consumer secret.
        /// </summary>
        /// <value>
        /// The consumer secret.
        /// </value>
        public string ConsumerSecret
        {
            get;
            set;
        }
    }
}
