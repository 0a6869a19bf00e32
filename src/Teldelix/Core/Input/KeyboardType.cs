/*
 * Input layouts a keyboard can present, such as numbers, URL or email.
 */
namespace Teldelix.Core.Input
{
    public enum KeyboardType
    {
        Default,
        ASCII,
        NumbersPunctuation,
        URL,
        Numbers,
        Phone,
        NameOrPhone,
        Email,
    }
}
