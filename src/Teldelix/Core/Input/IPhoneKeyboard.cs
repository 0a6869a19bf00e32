/*
 * iOS keyboard that adds nothing of its own: every argument goes straight to MobileKeyboard, which
 * opens and polls the native keyboard.
 */
using UnityEngine;

namespace Teldelix.Core.Input
{
    internal sealed class IPhoneKeyboard : MobileKeyboard
    {
        // IPhoneKeyboard
        public IPhoneKeyboard(KeyboardType type, string defaultText, string placeholderText, bool autoCorrection, bool useMultiline, bool secure, bool alert)
            : base(type, defaultText, placeholderText, autoCorrection, useMultiline, secure, alert)
        {
        }
    }
}
