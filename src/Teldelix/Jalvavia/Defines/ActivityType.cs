/*
 * The kinds of activity the game offers, from sticker book to photo scene.
 */
namespace Teldelix.Jalvavia.Defines
{
    public enum ActivityType
    {
        StickerBook,
        MusicGame,
        Scanning,
        DailyChart,
        PottyChart,
        Puzzle,
        PhotoScene,
    }
}
