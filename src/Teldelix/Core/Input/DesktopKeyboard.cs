/*
 * Emulates an on-screen keyboard on desktop by polling Unity's per-frame input string and building
 * the entry text itself. The constructor starts it active, and the caller must then call Update
 * each frame. Update appends accepted characters, treats backspace as deleting the last character,
 * closes on Enter or Return, and cancels on Escape. Closing and cancelling both drop IsActive,
 * which raises ActiveChanged and VisibilityChanged, and then raise Closed. A cancel also clears
 * the text and sets WasCancelled.
 */
using System;
using UnityEngine;

namespace Teldelix.Core.Input
{
    internal sealed class DesktopKeyboard : IDisposable, IKeyboard
    {
        public event Action VisibilityChanged;
        public event Action ActiveChanged;
        public event Action Closed;

        // Local Variables
        private delegate bool AcceptCharacterDelegate(char input);
        /// <summary>
        /// Filter applied to each typed character before it is appended; the constructor sets it to
        /// AcceptCharacterDefault, which accepts everything.
        /// </summary>
        private AcceptCharacterDelegate _validate;
        private string _text;
        private KeyboardType _type;
        private bool _isActive;
        private bool _useMultiline;
        private bool _isVisible;
        private bool _wasCancelled;

        public DesktopKeyboard(KeyboardType type, string text, string placeholderText)
        {
            _type = type;
            _validate = AcceptCharacterDefault;

            // A null or empty initial text falls back to the placeholder, so the placeholder
            // becomes real starting text that backspace can delete.
            if (!string.IsNullOrEmpty(text))
                _text = text;
            else
                _text = placeholderText;

            // Set through the property so visibility also becomes true; no handlers can be
            // attached yet, so the events raised here reach no one.
            IsActive = true;
        }

        // Public Properties
        public string Text { get { return _text; } }
        public KeyboardType Type { get { return _type; } }
        public bool IsVisible { get { return _isVisible; } }
        public bool IsActive {
            get
            {
                return _isActive;
            }
            set
            {
                // Events fire only on a real change, so assigning the current value again is
                // silent; visibility always follows activity.
                if (_isActive != value)
                {
                    _isActive = value;
                    _isVisible = value;
                    // Activating starts a new entry, so an earlier cancel no longer applies.
                    if (value)
                        _wasCancelled = false;
                    if (ActiveChanged != null)
                        ActiveChanged();
                    if (VisibilityChanged != null)
                        VisibilityChanged();
                }
            }
        }
        public bool UseMultiline { get { return _useMultiline; } }
        public bool UseAutoCorrection { get { return false; } }
        public bool WasCancelled { get { return _wasCancelled; } }
        /// <summary>
        /// There is no on-screen keyboard on desktop, so the reported area is empty.
        /// </summary>
        public Rect VisibleArea { get { return new Rect(0.0f, 0.0f, 0.0f, 0.0f); } }

        /// <summary>
        /// Only the visibility and activity handlers are detached; Closed keeps its handlers.
        /// </summary>
        public void Dispose()
        {
            VisibilityChanged = null;
            ActiveChanged = null;
        }

        // Update
        public void Update()
        {
            // An inactive keyboard ignores all input, Escape included.
            if (!_isActive)
                return;

            // check for escape first...
            if (UnityEngine.Input.GetKeyUp(KeyCode.Escape))
            {
                // Escape is checked on key release and ends the frame before any characters typed
                // in the same frame are processed.
                Cancel();
                return;
            }

            // inputString holds every character typed since the last frame, in order, so several
            // keys can arrive in one call.
            var inputString = UnityEngine.Input.inputString;

            for (int i = 0; i < inputString.Length; i++)
            {
                // hack handle backspace
                if (inputString[i] == '\b')
                {
                    // Backspace on empty text does nothing; otherwise one character goes, e.g.
                    // "abc" becomes "ab".
                    if (_text.Length > 0)
                        _text = _text.Substring(0, _text.Length - 1);
                }
                else if (inputString[i] == '\n' || inputString[i] == '\r')
                {
                    // Enter or Return submits: the text is kept and the keyboard deactivates.
                    // _useMultiline is never set, so a newline always closes the entry.
                    _isVisible = false;
                    IsActive = false;

                    if (Closed != null)
                        Closed();

                    // Characters after the newline in the same frame are dropped.
                    break;
                }
                else
                {
                    if (_validate(inputString[i]))
                        _text += inputString[i];
                }
            }
        }

        /// <summary>
        /// Clears the text, deactivates, marks the entry cancelled, then notifies Closed, so Closed
        /// handlers see empty Text and WasCancelled true; only a later activation clears the flag.
        /// </summary>
        private void Cancel()
        {
            _text = string.Empty;
            IsActive = false;
            _wasCancelled = true;
            if (Closed != null)
                Closed();
        }

        #region Character Validation

        /// <summary>
        /// Accepts every character, including control characters other than backspace and newlines,
        /// which Update handles before calling the filter.
        /// </summary>
        private bool AcceptCharacterDefault(char input)
        {
            return true;
        }

        #endregion
    }
}
