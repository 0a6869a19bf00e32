using System;
using System.Collections;
using UnityEngine;

namespace Teldelix.UI
{
	/// <summary>
	/// Base of every view that ViewManager shows: it maps the MonoBehaviour life cycle onto view
	/// hooks, keeps the depth it was shown on and fades its panel in and out.
	/// </summary>
	public class View : MonoBehaviour
	{
		private const float FADE_SECONDS = 0.25f;

		private int _sortOrder;

		/// <summary>
		/// Raised by the view itself (through CloseView) to ask its manager to remove it.
		/// </summary>
		public event Action<View> CloseViewTriggered;

		public int InternalSortOrder { get { return _sortOrder; } }

		/// <summary>
		/// Keeps the depth the view was shown on and draws its root panel at that depth, so views
		/// on higher depths cover lower ones.
		/// </summary>
		public void SetSortOrderInternal(int sortOrder)
		{
			_sortOrder = sortOrder;

			UIPanel panel = GetComponent<UIPanel>();
			if (panel != null)
				panel.depth = sortOrder;
		}

		/// <summary>
		/// Fades the root panel from transparent to opaque, then calls back.
		/// </summary>
		public void AnimateIn(Action callback)
		{
			Fade(0f, 1f, callback);
		}

		/// <summary>
		/// Fades the root panel out, then calls back.
		/// </summary>
		public void AnimateOut(Action callback)
		{
			Fade(1f, 0f, callback);
		}

		/// <summary>
		/// Points the view's sprites that use an atlas of the same name at the replacement.
		/// </summary>
		public void UseReplacementAtlas(UIAtlas atlas)
		{
			UISprite[] sprites = GetComponentsInChildren<UISprite>(true);
			for (int i = 0; i < sprites.Length; i++)
			{
				if (sprites[i].atlas != null && sprites[i].atlas.name == atlas.name)
					sprites[i].atlas = atlas;
			}
		}

		protected void CloseView()
		{
			if (CloseViewTriggered != null)
				CloseViewTriggered(this);
		}

		protected virtual void OnViewAwake() { }

		protected virtual void OnViewStart() { }

		protected virtual void OnViewDestroy() { }

		private void Fade(float from, float to, Action callback)
		{
			UIPanel panel = GetComponent<UIPanel>();
			// Without a panel or an active object there is nothing to fade: the callback runs at once.
			if (panel == null || gameObject.activeInHierarchy == false)
			{
				callback();
				return;
			}

			StartCoroutine(FadeRoutine(panel, from, to, callback));
		}

		private IEnumerator FadeRoutine(UIPanel panel, float from, float to, Action callback)
		{
			float elapsed = 0f;
			panel.alpha = from;
			while (elapsed < FADE_SECONDS)
			{
				yield return null;
				elapsed += Time.deltaTime;
				panel.alpha = Mathf.Lerp(from, to, elapsed / FADE_SECONDS);
			}

			callback();
		}

		private void Awake()
		{
			OnViewAwake();
		}

		private void Start()
		{
			OnViewStart();
		}

		private void OnDestroy()
		{
			OnViewDestroy();
		}
	}
}
