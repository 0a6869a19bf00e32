/*
 * Converts cache contents of a reference type to and from byte arrays.
 */
namespace Teldelix.Core.Cache
{
    public interface ICacheEntryTranslator<TCacheData> where TCacheData : class
    {
        byte[] Serialize(TCacheData contents);
        TCacheData Deserialize(byte[] source);
    }
}
