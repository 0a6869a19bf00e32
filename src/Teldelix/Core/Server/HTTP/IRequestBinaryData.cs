/*
 * Supplies a request body as a byte array together with its content type string.
 */
namespace Teldelix.Core.Server.HTTP
{
    public interface IRequestBinaryData
    {
        string ContentType { get; }
        byte[] ToByteArray();
    }
}
