/*
 * Lists the kinds of value a command-line option can carry.
 */
namespace Teldelix.Core.CommandLine
{
    public enum CommandLineOptionType
    {
        Integer,
        Boolean,
        Float,
        String,
        File,
        Directory,
        Flag,
    }
}
