/*
 * Drives the core input layer through scripted touches and keys and checks what it reports after
 * each frame. The touch tests build an orthographic camera in which one world unit is one screen
 * pixel. That lets colliders sized and placed in units line up with touches given as pixel offsets
 * from the screen centre. Input.SetTouches and Input.SetKey set what the next frames see, and
 * RunFrames advances the game so InputManager reads them. Colliders, gestures and key listeners
 * are registered with InputManager, and each gesture is removed before the next is added, since
 * all of them use fingers 0 and 1.
 */
using System.Collections.Generic;
using Teldelix.Core.Input;
using UnityEngine;
using Xunit;

namespace Jalvavia.Tests
{
	public class InputTests : CoreTestBase
	{
		/// <summary>
		/// An orthographic camera at z = -10 where one world unit is one pixel from the screen centre.
		/// </summary>
		private static Camera MakeCamera()
		{
			GameObject cameraObject = new GameObject("Camera");
			// At z = -10 the camera, facing +z by default, looks onto the z = 0 plane where the
			// boxes sit.
			cameraObject.transform.position = new Vector3(0f, 0f, -10f);
			Camera camera = cameraObject.AddComponent<Camera>();
			camera.orthographic = true;
			// Half the screen height as orthographic size makes the view exactly Screen.height
			// units tall, so a unit is a pixel; a screen 600 high gives a size of 300.
			camera.orthographicSize = Screen.height / 2f;
			return camera;
		}

		private static GameObject MakeBox(string name, Transform parent, Vector3 localPosition, float size)
		{
			GameObject box = new GameObject(name);
			box.transform.parent = parent;
			box.transform.localPosition = localPosition;
			// A BoxCollider fills the unit cube, so scaling x and y by size makes it size units,
			// and so size pixels, wide and high.
			box.transform.localScale = new Vector3(size, size, 1f);
			box.AddComponent<BoxCollider>();
			return box;
		}

		/// <summary>
		/// A touch at x, y pixels from the screen centre.
		/// </summary>
		private static Touch TouchAt(int finger, float x, float y, TouchPhase phase)
		{
			// Screen coordinates start at the bottom-left corner, so the offset is moved by half
			// the screen; on an 800 by 600 screen, (10, 10) becomes (410, 310).
			return new Touch { fingerId = finger, position = new Vector2(Screen.width / 2f + x, Screen.height / 2f + y), phase = phase };
		}

		private static void Touches(params Touch[] touches)
		{
			Input.SetTouches(touches);
			// One frame per call, so each set of touches is seen by exactly one update; a call
			// with no touches gives a frame with all fingers lifted.
			RunFrames(1);
		}

		[Fact]
		public void ATouchColliderIsPressedReleasedOrCancelledByTouches()
		{
			Camera camera = MakeCamera();
			// A 100-unit box at the origin covers -50 to 50 on both axes: (10, 10) lands inside it
			// and (200, 0) outside.
			Collider collider = MakeBox("Box", null, Vector3.zero, 100f).collider;
			List<string> log = new List<string>();
			InputColliderTouch touch = InputManager.AddCollider(collider, camera, () => log.Add("pressed"), () => log.Add("released"), () => log.Add("cancelled"));

			Touches(TouchAt(0, 10f, 10f, TouchPhase.Began));
			Assert.True(touch.IsDown);
			Touches(TouchAt(0, 10f, 10f, TouchPhase.Ended));
			Assert.False(touch.IsDown);
			Assert.Equal(new[] { "pressed", "released" }, log);

			// A touch beginning beside it does nothing; one that leaves it before lifting cancels it.
			Touches(TouchAt(0, 200f, 0f, TouchPhase.Began));
			Touches(TouchAt(0, 200f, 0f, TouchPhase.Ended));
			Touches(TouchAt(0, 0f, 0f, TouchPhase.Began));
			// Began at the centre presses, but lifting 200 pixels away, outside the box, reports
			// cancelled instead of released.
			Touches(TouchAt(0, 200f, 0f, TouchPhase.Ended));
			Assert.Equal(new[] { "pressed", "released", "pressed", "cancelled" }, log);
		}

		[Fact]
		public void TheSliderRatioFollowsADragAlongItsOffset()
		{
			Camera camera = MakeCamera();
			GameObject track = new GameObject("Track");
			// The knob is 20 pixels wide under an unscaled track, so its local position is also in
			// pixels.
			GameObject knob = MakeBox("Knob", track.transform, Vector3.zero, 20f);
			InputColliderTouchSlider slider = knob.AddComponent<InputColliderTouchSlider>();
			slider.TargetCamera = camera;
			// Ratio is the drag's share of this offset along x: a touch moved to (50, 30) gives 50
			// / 100 = 0.5, and the 30 across is dropped, leaving the knob at y 0.
			slider.Offset = new Vector2(100f, 0f);
			List<float> ratios = new List<float>();
			slider.Dragging += ratios.Add;
			RunFrames(1);

			Touches(TouchAt(0, 0f, 0f, TouchPhase.Began));
			Touches(TouchAt(0, 50f, 30f, TouchPhase.Moved));
			Assert.Equal(0.5f, slider.Ratio, 3);
			Assert.Equal(50f, knob.transform.localPosition.x, 2);
			Assert.Equal(0f, knob.transform.localPosition.y, 2);
			// Past either end the ratio clamps: 250 pixels gives 1 and -40 gives 0, and the last
			// Dragging value matches.
			Touches(TouchAt(0, 250f, 0f, TouchPhase.Moved));
			Assert.Equal(1f, slider.Ratio, 3);
			Touches(TouchAt(0, -40f, 0f, TouchPhase.Moved));
			Assert.Equal(0f, slider.Ratio, 3);
			Assert.Equal(0f, ratios[ratios.Count - 1], 3);

			Touches(TouchAt(0, -40f, 0f, TouchPhase.Ended));
			Touches();
			int count = ratios.Count;
			// After the finger lifts and an empty frame, a Moved touch with no Began starts no
			// drag, so Dragging adds nothing.
			Touches(TouchAt(0, 60f, 0f, TouchPhase.Moved));
			Assert.Equal(count, ratios.Count);
		}

		[Fact]
		public void DragPinchAndRotateGesturesFollowTheFingers()
		{
			List<string> log = new List<string>();
			// The rect covers the whole screen, so finger 0 is followed wherever it touches.
			InputGuestureDrag drag = new InputGuestureDrag(new[] { 0 }, new Rect(0f, 0f, Screen.width, Screen.height));
			drag.isActive = true;
			drag.Started += g => log.Add("drag start");
			// delta is read from the captured drag; the move from (0, 0) to (30, 10) logs 30,10.
			drag.Updated += g => log.Add("drag " + drag.delta.x + "," + drag.delta.y);
			drag.Stopped += g => log.Add("drag stop");
			InputManager.AddGuesture(drag);
			Touches(TouchAt(0, 0f, 0f, TouchPhase.Began));
			Touches(TouchAt(0, 30f, 10f, TouchPhase.Moved));
			Touches(TouchAt(0, 30f, 10f, TouchPhase.Ended));
			InputManager.RemoveGuesture(drag);
			Assert.Equal(new[] { "drag start", "drag 30,10", "drag stop" }, log);

			InputGuesturePinch pinch = new InputGuesturePinch(new[] { 0, 1 });
			pinch.isActive = true;
			InputManager.AddGuesture(pinch);
			Touches(TouchAt(0, -50f, 0f, TouchPhase.Began), TouchAt(1, 50f, 0f, TouchPhase.Began));
			Assert.Equal(InputGuesture.State.Started, pinch.state);
			// Fingers at -50 and 50 are 100 apart and length reads 50, half that; at ±100 it is
			// 100, so delta is 100 - 50 = 50.
			Assert.Equal(50f, pinch.length, 3);
			Touches(TouchAt(0, -100f, 0f, TouchPhase.Moved), TouchAt(1, 100f, 0f, TouchPhase.Moved));
			Assert.Equal(100f, pinch.length, 3);
			Assert.Equal(50f, pinch.delta, 3);
			Touches(TouchAt(0, -100f, 0f, TouchPhase.Ended), TouchAt(1, 100f, 0f, TouchPhase.Ended));
			Assert.Equal(InputGuesture.State.Idle, pinch.state);
			InputManager.RemoveGuesture(pinch);
			// An empty frame lifts both fingers, so the rotate gesture's first frame is a fresh
			// Began.
			Touches();

			InputGuestureRotate rotate = new InputGuestureRotate(new[] { 0, 1 }, 0.1f);
			rotate.isActive = true;
			InputManager.AddGuesture(rotate);
			Touches(TouchAt(0, -50f, 0f, TouchPhase.Began), TouchAt(1, 50f, 0f, TouchPhase.Began));
			// The angle is that of the line from finger 1 to finger 0: (-100, 0) gives 180, then
			// (0, -100) gives -90, and the change of -270 is taken the short way as +90.
			Assert.Equal(180f, rotate.angleCurrent, 2);
			Touches(TouchAt(0, 0f, -50f, TouchPhase.Moved), TouchAt(1, 0f, 50f, TouchPhase.Moved));
			Assert.Equal(-90f, rotate.angleCurrent, 2);
			Assert.Equal(90f, rotate.angleDelta, 2);
			InputManager.RemoveGuesture(rotate);
		}

		[Fact]
		public void KeyListenersHearPressAndReleaseUntilTheSceneScopeIsFlushed()
		{
			List<string> log = new List<string>();
			// Space is held for two frames but logs down once, so the press is heard once and not
			// again while held.
			InputManager.AddKeyListeners(InputManager.InputScope.Scene, KeyCode.Space, k => log.Add("down " + k.key), k => log.Add("up " + k.key));
			Input.SetKey(KeyCode.Space, true);
			RunFrames(2);
			Input.SetKey(KeyCode.Space, false);
			RunFrames(1);
			Assert.Equal(new[] { "down Space", "up Space" }, log);

			// Flushing the Scene scope drops the Space listeners, so the log stays at two entries.
			Teldelix.Core.Global.OnSceneChange();
			Input.SetKey(KeyCode.Space, true);
			RunFrames(1);
			Input.SetKey(KeyCode.Space, false);
			RunFrames(1);
			Assert.Equal(2, log.Count);

			// A press that removes its own key leaves a key pressed with it heard.
			InputManager.AddKeyListeners(InputManager.InputScope.Scene, KeyCode.Return, k => { log.Add("enter"); InputManager.RemoveKeyListeners(k); }, null);
			InputManager.AddKeyListeners(InputManager.InputScope.Scene, KeyCode.Escape, k => log.Add("escape"), null);
			Input.SetKey(KeyCode.Return, true);
			Input.SetKey(KeyCode.Escape, true);
			RunFrames(1);
			// Both release callbacks are null, so the release frame adds nothing to the log.
			Input.SetKey(KeyCode.Return, false);
			Input.SetKey(KeyCode.Escape, false);
			RunFrames(1);
			Assert.Equal(new[] { "down Space", "up Space", "enter", "escape" }, log);
		}

		[Fact]
		public void AKeyboardOpensTakesTheTypedTextAndCloses()
		{
			// The Email type opens the platform keyboard as EmailAddress, with "ann" as its
			// starting text.
			IKeyboard keyboard = InputManager.OpenKeyboard(KeyboardType.Email, "ann", "", false, false, false, false);
			Assert.Same(keyboard, InputManager.Keyboard);
			Assert.True(keyboard.IsActive);
			Assert.True(keyboard.IsVisible);
			Assert.Equal(TouchScreenKeyboardType.EmailAddress, TouchScreenKeyboard.Opened.type);
			int closed = 0;
			keyboard.Closed += () => closed++;

			TouchScreenKeyboard.Opened.text = "ann@example.com";
			// Text is checked only after a frame has run, so the platform keyboard's text is read
			// during the update.
			RunFrames(1);
			Assert.Equal("ann@example.com", keyboard.Text);
			TouchScreenKeyboard.Opened.done = true;
			RunFrames(1);
			Assert.Equal(1, closed);
			Assert.False(keyboard.IsActive);
			Assert.False(keyboard.WasCancelled);

			// After the keyboard has closed itself, CloseKeyboard still clears
			// InputManager.Keyboard and hides the platform keyboard.
			InputManager.CloseKeyboard();
			Assert.Null(InputManager.Keyboard);
			Assert.False(TouchScreenKeyboard.visible);
		}
	}
}
