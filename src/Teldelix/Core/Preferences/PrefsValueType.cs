/*
 * Tags preference values by type; None is -1 and the real kinds count up from 0.
 */
namespace Teldelix.Core.Preferences
{
    public enum PrefsValueType
    {
        None = -1,
        Integer = 0,
        String = 1,
        Boolean = 2,
        Float = 3,
    }
}
