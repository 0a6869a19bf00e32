using System;
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;

namespace Teldelix.Core.Input {
	public static class InputManager {
		
		public enum InputScope { Global, Scene };
		public static event Action Processed;
		
		public static bool IsInputHidden {
			get { return _isInputHidden; }
			set { 
				if(_isInputHidden == value) return;
				_isInputHidden = value;
				
				TouchScreenKeyboard.hideInput = _isInputHidden;
				
			}
		}
		
		/* active keyboard */
		private static IKeyboard  _activeKeyboard;
		public static  IKeyboard  Keyboard { get { return _activeKeyboard; } }
		
		/* storage */
		private static Vector3      	_colliderScreenPosition	= new Vector3();
		
		/* states */
		private static bool 	_initialized 		= false;
		private static int		_frame 				= 0;
		
		/* global keys */
		private static readonly List<InputKey> 	_keys = new List<InputKey>();
		
		/* touch colliders */
		private static readonly List<InputColliderTouchStack> _colliders = new List<InputColliderTouchStack>();
		
		// gestures
		private static readonly List<InputGuesture> _guestures = new List<InputGuesture>();
		private static int _guestureCount = 0;
	
		public static bool _colliderWasHit = false; // set externally for more accurate results
		public static bool _colliderIsDown = false;
		private static bool _isInputHidden = false;
	
		public static int fingersSupported = 2;
	
		public static void Initialize() {
			
			if(_initialized) {
				return;
			}
			
			_initialized = true;
		}

		public static void Update() {
			
			if(_initialized) {
				
				/* update keys */
				UpdateKeys();
				
				/* update keyboard */
				UpdateKeyboard();
				
				/* update colliders */
				UpdateColliders();
	
				/* update gestures */
				UpdateGuestures();
				
				/* notify interested parties */
				if(Processed != null) {
					Processed();
				}
				
				/* store frame count */
				_frame = Time.frameCount;
			}
		}

		public static void Flush(InputScope scope) {
			
			/* Initialize */
			Initialize();
			
			/* flush keys */
			FlushKeys(scope);
			
			/* flush colliders */
			FlushColliders();
			
			/* remove all processed listeners */
			Processed = null;
		}
		
		#region KEYBOARD ==========================================
		
		public static IKeyboard OpenKeyboard(KeyboardType type, string defaultText, string placeholderText, 
		                                     bool autoCorrection, bool useMultiline, bool secure, bool alert) 
		{
			
#if	FY_PLATFORM_IOS
		_activeKeyboard =  new IPhoneKeyboard(type, defaultText, placeholderText, autoCorrection, useMultiline, secure, alert);
#elif FY_PLATFORM_ANDROID
		_activeKeyboard =  new AndroidKeyboard(type, defaultText, placeholderText, autoCorrection, useMultiline, secure, alert);
#elif FY_PLATFORM_WINRT
		_activeKeyboard =  new WinRTKeyboard(type, defaultText, placeholderText, autoCorrection, useMultiline, secure, alert);		
#elif UNITY_EDITOR
		_activeKeyboard =  new DesktopKeyboard(type, defaultText, placeholderText);
#else
		return null;
#endif
#if FY_PLATFORM_IOS || FY_PLATFORM_ANDROID || FY_PLATFORM_WINRT || UNITY_EDITOR
			return _activeKeyboard;
#endif
		}
		
		[Conditional("FY_USE_KEYBOARD")]
		public static void CloseKeyboard() {
			if(_activeKeyboard != null) {
				_activeKeyboard.Dispose();
 				_activeKeyboard = null;
			}
		}
		
		[Conditional("FY_USE_KEYBOARD")]
		private static void UpdateKeyboard() {
			
			if(_activeKeyboard != null && _activeKeyboard.IsActive) {
				_activeKeyboard.Update();
			}
		}
		
		#endregion
		
		#region INPUT KEYS
		
		public static InputKey AddKeyListeners(InputScope scope, KeyCode keyCode, 
		                               		   	InputKey.InputKeyCallback pressedCallback, 
		                                        InputKey.InputKeyCallback releasedCallback) {
			
			Initialize();
			
			InputKey key = GetInputKey(keyCode);
			if(key == null) {
				key = new InputKey(keyCode);
				key.scope = scope;
				_keys.Add(key);
			}
			
			if(pressedCallback != null)
				key.Pressed += pressedCallback; 
		
			if(releasedCallback != null)
				key.Released += releasedCallback; 
		
			return key;
		}
		
		
		public static void RemoveKeyListeners(KeyCode keyCode, InputKey.InputKeyCallback pressedCallback, InputKey.InputKeyCallback releasedCallback) {
			
			Initialize();
			
			InputKey key = GetInputKey(keyCode);
			if(key != null) {
				if(pressedCallback != null)
					key.Pressed -= pressedCallback; 
			
				if(releasedCallback != null)
					key.Released -= releasedCallback; 
			}
		}
	
		public static void RemoveKeyListeners(KeyCode keyCode) {
			
			Initialize();
			
			InputKey key = GetInputKey(keyCode);
			if(key != null) {
				_keys.Remove(key);
				key.Dispose();
				key = null;
			}
		}
		
		public static void RemoveKeyListeners(InputKey key) {
			
			Initialize();
			
			if(key != null) {
				_keys.Remove(key);
				key.Dispose();
				key = null;
			}
		}
	
		private static InputKey GetInputKey(KeyCode keyCode) {
			
			InputKey result = null;
			for(int i = 0; i < _keys.Count; ++i) {
				if(_keys[i].key == keyCode) {
					result = _keys[i];
					break;
				}
			}
			return result;
		}
		
		private static void UpdateKeys() {
			if(_frame != Time.frameCount) {
				/* a copy, since a callback may remove keys or flush a scope */
				InputKey[] keys = _keys.ToArray();
				for(int i = 0; i < keys.Length; ++i) {
					if(UnityEngine.Input.GetKeyDown(keys[i].key)) {
						keys[i].TriggerPressed();
					}
					
					if(UnityEngine.Input.GetKeyUp(keys[i].key)) {
						keys[i].TriggerReleased();
					}
				}
			}
		}
		
		private static void FlushKeys(InputScope scope) {
			Initialize();
			
			for(int i = 0; i < _keys.Count; ++i) {
				if(_keys[i].scope == scope || scope == InputScope.Global) {
					RemoveKeyListeners(_keys[i]);
					--i;
				}
			}
		}
	
		#endregion
		#region INPUT COLLIDERS
		
		private static void SetColliderStack(Camera camera)	{
			Initialize();
			
			InputColliderTouchStack stack = FindColliderStack(camera);
			if(stack == null) {
				stack = new InputColliderTouchStack(camera);
				_colliders.Add(stack);
			}
			
			_colliders.Sort(InputColliderTouchStack.Compare);
		}
		
		public static InputColliderTouch AddCollider(Collider collider, Camera camera, InputColliderTouch.InputColliderTouchCallback releasedCallback) {
			return AddCollider(collider, camera, null, releasedCallback, null);
		}
		
		public static InputColliderTouch AddCollider(Collider collider, Camera camera, InputColliderTouch.InputColliderTouchCallback pressedCallback, InputColliderTouch.InputColliderTouchCallback releasedCallback) {
			return AddCollider(collider, camera, pressedCallback, releasedCallback, null);
		}
		
		public static InputColliderTouch AddCollider(Collider collider, 
			Camera camera, 
			InputColliderTouch.InputColliderTouchCallback pressedCallback,
			InputColliderTouch.InputColliderTouchCallback releasedCallback,
			InputColliderTouch.InputColliderTouchCallback cancelledCallback) {
			
			Initialize();
			
			InputColliderTouchStack stack = FindColliderStack(camera);
			if(stack == null) {
				stack = new InputColliderTouchStack(camera);
				_colliders.Add(stack);
				_colliders.Sort(InputColliderTouchStack.Compare);
			}
			
			return stack.Add(collider, pressedCallback, releasedCallback, cancelledCallback);
		}
		
		private static InputColliderTouchStack FindColliderStack(Camera camera) {			
			InputColliderTouchStack result = null;
			for(int i = 0; i < _colliders.Count; ++i) { 
				if(_colliders[i].TargetCamera == camera) {
					result = _colliders[i];
					break;
				}
			 }
			 
			 return result;
		}
		
		private static void UpdateColliders() {
			
			int i;
			
			InputColliderTouch touchCollider = null;
			bool isDown = false;
			
			if(_frame != Time.frameCount) _colliderWasHit = false;
			
			for(i = 0; i < fingersSupported; ++i) {
				if(InputHelper.IsTapPressed(i)) {
		
					fingersSupported = Mathf.Max(fingersSupported, UnityEngine.Input.touchCount);
					
					InputHelper.GetTapPosition(ref _colliderScreenPosition, i);
					touchCollider = GetClosestCollider(ref _colliderScreenPosition);
						
					if(touchCollider != null) {
						if(!touchCollider.IsDown) {
							touchCollider.TriggerPressed(i);
							_colliderWasHit = true;
						}
					}
				}
			}
			
			for(i = 0; i < fingersSupported; ++i) {
				if(InputHelper.IsTapReleased(i)) {
					
					InputHelper.GetTapPosition(ref _colliderScreenPosition, i);
					touchCollider = GetClosestCollider(ref _colliderScreenPosition);
					
					if(touchCollider != null) {
						if(touchCollider.IsDown && touchCollider.TouchIndex == i) {
							touchCollider.TriggerReleased();
							_colliderWasHit = true;
						}
					}
					
					for(int j = 0; j < _colliders.Count; ++j) 
					{
						for(int k = 0; k < _colliders[j].Count; ++k) 
						{
							if(_colliders[j][k].IsDown && _colliders[j][k].TouchIndex == i)
							{
								_colliders[j][k].TriggerCancelled();
								_colliderWasHit = true;
							}
						}
					}
				}
				
				isDown = isDown || InputHelper.IsTapDown(i);
			}
			
			if(!isDown && _colliderIsDown) {
				for(int j = 0; j < _colliders.Count; ++j) {
					for(int k = 0; k < _colliders[j].Count; ++k) {
						if(_colliders[j][k].IsDown) {
							_colliders[j][k].TriggerCancelled();
							_colliderWasHit = true;
						}
					}
				}
			}
			
			_colliderIsDown = isDown;
		}
	
		public static InputColliderTouch GetClosestCollider(ref Vector3 screenPosition) {
			
			InputColliderTouch result = null;
			
			float distance = float.MaxValue;
			Ray cameraRay = new Ray();
			
			Camera camera = null;
			bool wasHit = false;
			RaycastHit hit = new RaycastHit();
			
			int i;
			int j;
			for(i = 0; i < _colliders.Count; ++i) {
				if(_colliders[i].IsActive) {
				
					if(_colliders[i].TargetCamera == null) {
						_colliders[i].Dispose();
						_colliders.RemoveAt(i);
						--i;
						
						continue;
					} else  {
							
						camera = _colliders[i].TargetCamera;
							
						cameraRay = camera.ScreenPointToRay(screenPosition);
						for(j = 0; j < _colliders[i].Count; ++j) {
							if(_colliders[i][j].IsActive) {
								wasHit = _colliders[i][j].TargetCollider.Raycast(cameraRay, out hit, distance);
								if(wasHit) {
									distance = hit.distance;
									result = _colliders[i][j];
								}
							}
						}
					}
				}
				
				if(result != null) {
					break;
				}
			}
			
			return result;
		}

		private static void FlushColliders() {
			
			Initialize();
			
			for(int i = 0; i < _colliders.Count; ++i) {
				_colliders[i].Flush();
			}
			
			_colliders.Clear();
		}
		
		public static void RemoveCollider(InputColliderTouch touchCollider) {
			
			Initialize();
			
			for(int i = 0; i < _colliders.Count; ++i) {
				_colliders[i].Remove(touchCollider);
				if(_colliders[i].Count == 0) {
					_colliders[i].Dispose();
					_colliders.RemoveAt(i);
					--i;
				}
			}
		}
		
		public static bool ContainsCollider(InputColliderTouch collider) {			
			bool result = false;
			for(int i = 0; i < _colliders.Count; ++i) {
				if(_colliders[i].Contains(collider)) {
					result = true;
					break;
				}
			}
			return result;
		}
		
		#endregion
		#region GESTURES
		
		[Conditional("FY_USE_GESTURES")]
		public static void AddGuesture(InputGuesture guesture) {
			Initialize();
			_guestures.Add(guesture);
			_guestureCount = _guestures.Count;
		}
		
		[Conditional("FY_USE_GESTURES")]
		public static void RemoveGuesture(InputGuesture guesture) {
			Initialize();
			_guestures.Remove(guesture);
			_guestureCount = _guestures.Count;
		}
		
		[Conditional("FY_USE_GESTURES")]
		private static void UpdateGuestures() {
			
			bool canPass = false;
			
			if(!_colliderWasHit && _guestureCount > 0) {
				for(int i = 0; i < _guestureCount; ++i) {
					canPass = _guestures[i].Process();
					if(canPass) {
						break;
					}
				}
			}
		}
		#endregion
	}
}
