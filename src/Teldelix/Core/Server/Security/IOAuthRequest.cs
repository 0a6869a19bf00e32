/*
 * Authentication data holding settable consumer and token key-secret pairs, the four values used
 * in OAuth request signing.
 */
namespace Teldelix.Core.Server.Security
{
    public interface IOAuthRequest : IAuthenticationData
    {
        string ConsumerKey { get; set; }
        string ConsumerSecret { get; set; }
        string TokenKey { get; set; }
        string TokenSecret { get; set; }
    }
}
