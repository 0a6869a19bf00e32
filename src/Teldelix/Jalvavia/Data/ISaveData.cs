/*
 * Gives a piece of save data its name and reports whether it is valid.
 */
namespace Teldelix.Jalvavia.Data
{
    public interface ISaveData
    {
        string Name { get; }
        bool IsValid { get; }
    }
}
