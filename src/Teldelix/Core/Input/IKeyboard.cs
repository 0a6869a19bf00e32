/*
 * A disposable keyboard with text, visibility, active state, cancellation and visible screen area.
 * Its state can be read after calling Update or followed through its visibility, active and closed
 * events.
 */
using System;

namespace Teldelix.Core.Input
{
    public interface IKeyboard : IDisposable
    {
        event Action VisibilityChanged;
        event Action ActiveChanged;
        event Action Closed;

        string Text { get; }
        KeyboardType Type { get; }
        bool IsVisible { get; }
        bool IsActive { get; set; }
        bool UseMultiline { get; }
        bool UseAutoCorrection { get; }
        bool WasCancelled { get; }
        UnityEngine.Rect VisibleArea { get; }

        void Update();
    }
}
