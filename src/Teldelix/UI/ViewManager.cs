/*
 * Loads view prefabs asynchronously from the UI/Views asset path, places them under the UICamera's
 * transform, and keeps at most one active view per integer sort order. Showing a view at an
 * occupied sort order first animates the old view out and destroys it, then animates the new one
 * in. While either animation runs, that sort order sits in a transitioning set, and ShowView calls
 * for it return null. Replacement atlases are stored by name and applied both to views already
 * active and to each newly loaded view.
 */
using UnityEngine;
using System.Collections.Generic;
using Teldelix.Core.AssetBundles;
using Teldelix.Core;

namespace Teldelix.UI
{
	public class ViewManager : BaseBehaviour
	{
		private const string VIEWS_PATH = "UI/Views";

		private UIRoot _uiRoot;
		private Transform _viewTarget;
		/// <summary>
		/// Keyed by the sort order each view was shown at.
		/// </summary>
		private Dictionary<int, View> _activeViews = new Dictionary<int, View>();
		/// <summary>
		/// Sort orders whose AnimateIn or AnimateOut has not yet called back.
		/// </summary>
		private HashSet<int> _transitioningSortOrders = new HashSet<int>();
		/// <summary>
		/// Keyed by atlas name, so a later atlas with the same name overwrites the earlier one.
		/// </summary>
		private readonly Dictionary<string, UIAtlas> _replacementAtlases = new Dictionary<string, UIAtlas>();

		#region DELEGATES AND EVENTS

		public delegate void ViewLoadedDelegate(View view);
		public delegate void ViewLoadedDelegate<TView>(TView view) where TView : View;

		#endregion

		#region METHODS

		protected override void OnBehaviourAwake()
		{
			// A wrong tag is only logged, and setup continues anyway.
			if (gameObject.tag != "ViewManager")
			{
				Debug.LogError("ViewManager GameObject does not have the tag 'ViewManager' assigned to it. It will not function");
			}

			_uiRoot = this.transform.GetComponent<UIRoot>();
			_viewTarget = this.transform.GetComponentInChildren<UICamera>().transform;
		}

		public void UseReplacementAtlases(UIAtlas[] replacementAtlases)
		{
			if (replacementAtlases == null || replacementAtlases.Length == 0) return;

			foreach (UIAtlas atlas in replacementAtlases)
			{
				if (_replacementAtlases.ContainsKey(atlas.name))
				{
					_replacementAtlases[atlas.name] = atlas;
				}
				else
				{
					_replacementAtlases.Add(atlas.name, atlas);
				}

				// Views loaded later get the stored atlases in ShowView instead.
				foreach (View activeView in _activeViews.Values)
				{
					activeView.UseReplacementAtlas(atlas);
				}
			}
		}

		public void ClearReplacementAtlases()
		{
			// Only the stored set is emptied, and nothing is called on active views.
			_replacementAtlases.Clear();
		}

		public void ShowView(string viewName, int sortOrder, ViewLoadedDelegate loadedCallback, bool reload = false)
		{
			// Without a callback no load is started at all.
			if (loadedCallback == null) return;

			if (_viewTarget == null)
			{
				loadedCallback(null);
				return;
			}

			if (_transitioningSortOrders.Contains(sortOrder))
			{
				loadedCallback(null);
				return;
			}

			// Asking again for the view already shown at this sort order does nothing unless
			// reload is set. With reload, a fresh instance replaces the old one through
			// TransitionToView.
			if (_activeViews.ContainsKey(sortOrder) && _activeViews[sortOrder].name == viewName && !reload)
			{
				loadedCallback(null);
				return;
			}

			AssetManager.LoadAssetAsync(string.Format("{0}/{1}", VIEWS_PATH, viewName), (GameObject menuObject) =>
			{
				if (menuObject == null)
				{
					loadedCallback(null);
					return;
				}

				// By the time this asset callback runs, the sort order may have been filled or
				// started transitioning, and nothing is checked again here.
				View loadedMenu = HandleViewAssetLoaded(menuObject, viewName, sortOrder);
				foreach (UIAtlas atlas in _replacementAtlases.Values)
				{
					loadedMenu.UseReplacementAtlas(atlas);
				}
				loadedCallback(loadedMenu);
				return;
			});
		}

		public void ShowView<TView>(string viewName, int sortOrder, ViewLoadedDelegate<TView> loadedCallback, bool reload = false) where TView : View
		{
			if (loadedCallback == null) return;

			if (_viewTarget == null)
			{
				loadedCallback(null);
				return;
			}

			if (_transitioningSortOrders.Contains(sortOrder))
			{
				loadedCallback(null);
				return;
			}

			if (_activeViews.ContainsKey(sortOrder) && _activeViews[sortOrder].name == viewName && !reload)
			{
				loadedCallback(null);
				return;
			}

			AssetManager.LoadAssetAsync(string.Format("{0}/{1}", VIEWS_PATH, viewName), (GameObject menuObject) =>
			{
				if (menuObject == null)
				{
					loadedCallback(null);
					return;
				}

				TView loadedMenu = HandleViewAssetLoaded(menuObject, viewName, sortOrder) as TView;
				foreach (UIAtlas atlas in _replacementAtlases.Values)
				{
					loadedMenu.UseReplacementAtlas(atlas);
				}
				loadedCallback(loadedMenu);
				return;
			});
		}

		private View HandleViewAssetLoaded(GameObject viewObject, string viewName, int sortOrder)
		{
			View newView = viewObject.InstantiateChildGameObject(_viewTarget, viewName, true, true, true).GetComponent<View>();

			newView.CloseViewTriggered += OnCloseViewTriggered;
			newView.SetSortOrderInternal(sortOrder);

			TransitionToView(sortOrder, newView);

			return newView;
		}

		private void TransitionToView(int sortOrder, View view)
		{
			if (_activeViews.ContainsKey(sortOrder))
			{
				// Example: sort order 2 holds "Menu" and "Shop" arrives. Menu animates out and is
				// destroyed, then Shop is added and animates in. Sort order 2 stays blocked from
				// start to finish.
				RemoveView(sortOrder, () => AddView(sortOrder, view));
			}
			else
			{
				AddView(sortOrder, view);
			}
		}

		public View GetActiveView(int sortOrder)
		{
			if (_activeViews.ContainsKey(sortOrder))
			{
				return _activeViews[sortOrder];
			}

			return null;
		}

		private void AddView(int sortOrder, View view)
		{
			if (_activeViews.ContainsKey(sortOrder)) return;

			_activeViews.Add(sortOrder, view);
			// Cleared only when AnimateIn calls back.
			_transitioningSortOrders.Add(sortOrder);
			view.AnimateIn(() =>
			{
				_transitioningSortOrders.Remove(sortOrder);
			});
		}

		public void RemoveView(View view, bool instant = false)
		{
			if (!_activeViews.ContainsValue(view)) return;

			RemoveView(view.InternalSortOrder, instant);
		}

		public void RemoveView(View view, System.Action callback, bool instant = false)
		{
			if (!_activeViews.ContainsValue(view)) return;

			RemoveView(view.InternalSortOrder, () => callback(), instant);
		}

		public void RemoveView(int sortOrder, bool instant = false)
		{
			RemoveView(sortOrder, delegate { }, instant);
		}

		public void RemoveView(int sortOrder, System.Action callback, bool instant = false)
		{
			if (!_activeViews.ContainsKey(sortOrder)) return;

			// Marked first so ShowView refuses this sort order until removal ends.
			_transitioningSortOrders.Add(sortOrder);
			View view = _activeViews[sortOrder];
			if (instant)
			{
				_activeViews.Remove(sortOrder);
				if (view != null) Destroy(view.gameObject);
				_transitioningSortOrders.Remove(sortOrder);
				callback();
			}
			else
			{
				// The entry stays in _activeViews until the animation finishes, so GetActiveView
				// still returns the closing view until then.
				view.AnimateOut(() => {
					_activeViews.Remove(sortOrder);
					if (view != null) Destroy(view.gameObject);
					_transitioningSortOrders.Remove(sortOrder);
					callback();
				});
			}
		}

		private void OnCloseViewTriggered(View view)
		{
			// Unsubscribing here means any later trigger from this view reaches this handler no
			// more.
			view.CloseViewTriggered -= OnCloseViewTriggered;

			RemoveView(view);
		}

		#endregion
	}
}
