/*
 * Unity layer indices, with 3 absent. They are indices, not masks: a mask needs 1 << index, so UI
 * 5 gives 32.
 */
namespace Teldelix.Jalvavia.Defines
{
    public static class Layers
    {
        public const int DEFAULT = 0;
        public const int TRANSPARENTFX = 1;
        public const int IGNORE_RAYCAST = 2;
        public const int WATER = 4;
        public const int UI = 5;
        public const int NGUI_UI = 8;
    }
}
