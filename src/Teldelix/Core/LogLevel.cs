/*
 * Log severity in ascending order: Info 0, Warning 1, Error 2.
 */
namespace Teldelix.Core
{
    public enum LogLevel
    {
        Info,
        Warning,
        Error,
    }
}
