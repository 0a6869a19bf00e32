/*
 * Wraps Unity's TouchScreenKeyboard behind the IKeyboard interface for touch devices. The
 * constructor maps the KeyboardType to a native keyboard type and opens the native keyboard at
 * once. Update must then be called each frame to copy its text and detect when it was finished or
 * cancelled. On close, IsActive drops, which raises ActiveChanged, and Closed fires. Dispose
 * deactivates the native keyboard and releases it.
 */
using System;
using UnityEngine;

namespace Teldelix.Core.Input
{
    internal abstract class MobileKeyboard : IDisposable, IKeyboard
    {
        public event Action VisibilityChanged;
        public event Action ActiveChanged;
        public event Action Closed;

        /// <summary>
        /// Native keyboard opened in the constructor; it becomes null only in Dispose.
        /// </summary>
        private TouchScreenKeyboard _touchScreenKeyboard;
        private string _text;
        private KeyboardType _type;
        private bool _isActive;
        private bool _isVisible;
        private bool _useMultiline;
        private bool _autoCorrection;

        // MobileKeyboard
        public MobileKeyboard(KeyboardType type, string defaultText, string placeholderText, bool autoCorrection, bool useMultiline, bool secure, bool alert)
        {
            _type = type;

            // Any KeyboardType not listed below keeps the platform's default layout.
            TouchScreenKeyboardType kt = TouchScreenKeyboardType.Default;
            switch (_type)
            {
                case KeyboardType.ASCII: kt = TouchScreenKeyboardType.ASCIICapable; break;
                case KeyboardType.Email: kt = TouchScreenKeyboardType.EmailAddress; break;
                case KeyboardType.NameOrPhone: kt = TouchScreenKeyboardType.NamePhonePad; break;
                case KeyboardType.Numbers: kt = TouchScreenKeyboardType.NumberPad; break;
                case KeyboardType.NumbersPunctuation: kt = TouchScreenKeyboardType.NumbersAndPunctuation; break;
                case KeyboardType.Phone: kt = TouchScreenKeyboardType.PhonePad; break;
                case KeyboardType.URL: kt = TouchScreenKeyboardType.URL; break;
                case KeyboardType.Default: kt = TouchScreenKeyboardType.Default; break;
            }

            _touchScreenKeyboard = TouchScreenKeyboard.Open(defaultText, kt, autoCorrection, useMultiline, secure, alert);

            _useMultiline = useMultiline;
            _autoCorrection = autoCorrection;
            // Active and visible state start from what the native keyboard reports right after
            // opening; if it reports inactive, Update does nothing.
            _isActive = _touchScreenKeyboard.active;
            _isVisible = TouchScreenKeyboard.visible;
        }

        /// <summary>
        /// _text is not set in the constructor, so Text is null until the first Update that does
        /// not close the entry, and afterwards it keeps the last polled value.
        /// </summary>
        public string Text { get { return _text; } }
        public KeyboardType Type { get { return _type; } }
        public bool IsVisible { get { return _isVisible; } }
        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                // Unlike the desktop keyboard, this setter never changes visibility or raises
                // VisibilityChanged.
                if (_isActive != value)
                {
                    _isActive = value;
                    if (ActiveChanged != null)
                        ActiveChanged();
                }
            }
        }
        public bool UseMultiline { get { return _useMultiline; } }
        public bool UseAutoCorrection { get { return _autoCorrection; } }
        /// <summary>
        /// Once the native keyboard has been released by Dispose, this reports the entry as
        /// cancelled.
        /// </summary>
        public bool WasCancelled { get { return _touchScreenKeyboard != null ? _touchScreenKeyboard.wasCanceled : true; } }

        /// <summary>
        /// Virtual so platform subclasses can report their own area; by default it is the screen
        /// area Unity reports for the keyboard.
        /// </summary>
        public virtual Rect VisibleArea { get { return TouchScreenKeyboard.area; } }

        public void Dispose()
        {
            VisibilityChanged = null;
            ActiveChanged = null;

            // Hides the native keyboard only if it is still open, then drops the reference.
            if (_touchScreenKeyboard.active)
                _touchScreenKeyboard.active = false;
            _touchScreenKeyboard = null;
        }

        public virtual void Update()
        {
            if (!_isActive)
                return;

            bool wasClosed = false;
            // Either a cancel or a done signal closes the entry, and no text is copied in that
            // frame, so Text holds the value polled on the previous frame.
            if (WasCancelled || _touchScreenKeyboard.done)
                wasClosed = true;

            if (wasClosed)
            {
                IsActive = false;
                // Visibility is cleared only after IsActive, so ActiveChanged handlers still see
                // the keyboard as visible.
                _isVisible = false;
                if (Closed != null)
                    Closed();
            }
            else
            {
                _text = _touchScreenKeyboard.text;
            }
        }
    }
}
