using System;
using System.Collections;
using UnityEngine;

namespace Teldelix.Core.Utilities
{
	/// <summary>
	/// Takes a screen-sized picture at the end of the frame. ScreenshotAboutToBeTaken is raised
	/// first so listeners can hide what must not be in the picture, ScreenshotTaken hands over the
	/// new texture, which the listener owns.
	/// </summary>
	public class ScreenshotUtility : MonoBehaviour
	{
		public event Action ScreenshotAboutToBeTaken;
		public event Action<Texture> ScreenshotTaken;

		public void TakeScreenshot()
		{
			StartCoroutine(CaptureAtEndOfFrame());
		}

		private IEnumerator CaptureAtEndOfFrame()
		{
			if (ScreenshotAboutToBeTaken != null)
			{
				ScreenshotAboutToBeTaken();
			}

			// Waiting for the end of the frame lets the frame finish without the hidden parts.
			yield return new WaitForEndOfFrame();

			Texture2D screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
			screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
			screenshot.Apply();

			if (ScreenshotTaken != null)
			{
				ScreenshotTaken(screenshot);
			}
		}
	}
}
