/*
 * Authentication data that carries a settable consumer key and consumer secret.
 */
namespace Teldelix.Core.Server.Security
{
    public interface IConsumerAuthenticationData : IAuthenticationData
    {
        string ConsumerKey { get; set; }
        string ConsumerSecret { get; set; }
    }
}
