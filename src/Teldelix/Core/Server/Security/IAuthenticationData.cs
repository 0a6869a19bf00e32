namespace Teldelix.Core.Server.Security
{
    /// <summary>
    /// Marks the authentication data that a request can carry (OAuth 1.0 or MAC).
    /// </summary>
    public interface IAuthenticationData
    {
    }
}
