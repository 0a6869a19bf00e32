using UnityEngine;

using Teldelix.Jalvavia.Audio;
using Teldelix.Jalvavia.Defines;
using Teldelix.Jalvavia.Managers;
using Teldelix.Jalvavia.UI;

namespace Teldelix.Jalvavia.Controllers
{
	/// <summary>
	/// Popup shown at POPUPS depth once a puzzle is finished. It only reports whether the
	/// player chose home or replay.
	/// </summary>
	public class PuzzleCompletePopupController : Controller<PuzzleCompletePopup>
	{
		//===========================
		//	PuzzleCompletePopupController Public Enums
		//===========================
		public enum PuzzleCompleteResult
		{
			/// <summary>
			/// The caller reads Result as an int, so this order must stay fixed.
			/// </summary>
			HOME_PRESSED,
			REPLAY_PRESSED
		}

		//===========================
		//	PuzzleCompletePopupController Public Methods
		//===========================
		public PuzzleCompletePopupController():base("PuzzleCompletePopup", (int)GameDefines.ViewDepths.POPUPS, true)
		{
		}
		
		//===========================
		//	PuzzleCompletePopupController Protected Methods
		//===========================
		protected override void OnViewAdded()
		{
			// The view must exist before these handlers are attached. They are detached when the
			// view starts leaving, so a late press cannot complete twice.
			_view.OnHome += HandleOnHome;
			_view.OnReplay += HandleOnReplay;
		}
		
		protected override void OnViewOutStarted()
		{
			_view.OnHome -= HandleOnHome;
			_view.OnReplay -= HandleOnReplay;
		}
		
		//===========================
		//	PuzzleCompletePopupController Handlers
		//===========================
		private void HandleOnHome()
		{
			TriggerComplete((int)PuzzleCompleteResult.HOME_PRESSED);
		}
		
		private void HandleOnReplay()
		{
			TriggerComplete((int)PuzzleCompleteResult.REPLAY_PRESSED);
		}
	}
}
