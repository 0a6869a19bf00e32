/*
 * Exercises ViewManager's per-depth slots with three throwaway view prefabs written to the
 * resources folder before the UI is initialised. Views are shown through a callback, replaced only
 * after the old one has animated out, and removed by view, by depth or by the view itself asking
 * to close.
 */
using System.IO;
using Teldelix.Core;
using Teldelix.UI;
using UnityEngine;
using Xunit;

namespace Jalvavia.Tests
{
	public class CoreTestView : View
	{
		public void RequestClose()
		{
			CloseView();
		}
	}

	public class ViewManagerTests : CoreTestBase
	{
		private readonly ViewManager _viewManager;

		public ViewManagerTests()
		{
			foreach (string viewName in new[] { "ViewA", "ViewB", "ViewC" })
			{
				string path = Path.Combine(ResourcesFolder, "UI", "Views", viewName + ".prefab.json");
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				// Each prefab carries a CoreTestView so that Show's result can be cast to it
				// later.
				File.WriteAllText(path, "{ \"name\": \"" + viewName + "\", \"components\": [ { \"type\": \"UIPanel\" }, { \"type\": \"CoreTestView\" } ] }");
			}
			UIManager.InitializeViewManagerUI(false, 8, 1, true, UIRoot.Scaling.Constrained, 1536);
			_viewManager = UnityHelper.FindComponentWithTag<ViewManager>("ViewManager");
		}

		private View Show(string viewName, int depth)
		{
			View shown = null;
			// The test relies on the callback running during ShowView; a null result is treated as
			// the request being refused.
			_viewManager.ShowView(viewName, depth, view => shown = view);
			return shown;
		}

		[Fact]
		public void AViewIsShownOnItsDepthAndAReplacementWaitsForTheOldViewToLeave()
		{
			View first = Show("ViewA", 5);
			Assert.NotNull(first);
			Assert.Same(first, _viewManager.GetActiveView(5));
			Assert.Same(_viewManager.GetComponentInChildren<UICamera>().transform, first.transform.parent);
			// While the view animates in, its depth takes no other view.
			Assert.Null(Show("ViewB", 5));
			RunFrames(10);

			View second = Show("ViewB", 5);
			Assert.NotNull(second);
			Assert.Null(Show("ViewC", 5));
			int frames = 0;
			// Capped at 100 frames; the checks use Unity's equality, under which a destroyed view
			// compares equal to null.
			while (_viewManager.GetActiveView(5) == first && frames < 100)
			{
				Assert.True(first != null);
				RunFrames(1);
				frames++;
			}
			Assert.True(frames > 1);
			Assert.True(first == null);
			Assert.Same(second, _viewManager.GetActiveView(5));
		}

		[Fact]
		public void ViewsAreRemovedByViewByDepthAndWhenTheyAskToClose()
		{
			View a = Show("ViewA", 1);
			View b = Show("ViewB", 2);
			CoreTestView c = (CoreTestView)Show("ViewC", 3);
			RunFrames(10);

			_viewManager.RemoveView(a);
			RunFrames(10);
			Assert.True(a == null);
			Assert.Null(_viewManager.GetActiveView(1));

			// Passing true empties the depth at once, but the object is only destroyed a frame
			// later.
			_viewManager.RemoveView(2, true);
			Assert.Null(_viewManager.GetActiveView(2));
			RunFrames(1);
			Assert.True(b == null);

			c.RequestClose();
			RunFrames(10);
			Assert.True(c == null);
			Assert.Null(_viewManager.GetActiveView(3));
			Assert.NotNull(Show("ViewA", 3));
		}
	}
}
