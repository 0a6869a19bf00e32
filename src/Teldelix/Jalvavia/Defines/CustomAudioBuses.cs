/*
 * Bus names for sound effects, background music, voice and the music game, whose bus is "MG".
 */
namespace Teldelix.Jalvavia.Defines
{
    public static class CustomAudioBuses
    {
        public const string SFX = "SFX";
        public const string BGM = "BGM";
        public const string VOICE = "VOICE";
        public const string MUSIC_GAME = "MG";
    }
}
