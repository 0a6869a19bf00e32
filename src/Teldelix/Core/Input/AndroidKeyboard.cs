/*
 * Android keyboard created by InputManager.OpenKeyboard under FY_PLATFORM_ANDROID; it passes every
 * option unchanged to MobileKeyboard and adds no behaviour of its own.
 */
using UnityEngine;

namespace Teldelix.Core.Input
{
	internal sealed class AndroidKeyboard : MobileKeyboard {
		public AndroidKeyboard(KeyboardType type, string defaultText, string placeholderText, bool autoCorrection, bool useMultiline, bool secure, bool alert) : base(type, defaultText, placeholderText, autoCorrection, useMultiline, secure, alert) {
		}
	}
}
