using System;
using Teldelix.Core;
using Teldelix.Jalvavia.Audio;
using Teldelix.Jalvavia.Defines;
using Teldelix.UI;

namespace Teldelix.Jalvavia.Controllers
{
    /// <summary>
    /// Interface for controller types using MVC architecture. 
    /// </summary>
    /// <typeparam name="TView"></typeparam>
    public abstract class Controller<TView> : IDisposable, IController where TView : View
    {
        #region Protected variables

        protected ViewManager _viewManager = null;
		
		protected TView _view = default(TView);

        #endregion

        #region Private variables

        private string _viewName = "";

        private int _viewDepth = 0;

        private bool _isViewAdding = false;

        private bool _isViewAdded = false;

        private bool _isViewRemoving = false;

        private bool _isViewRemoved = false;

        /// <summary>
        /// Stays -1 until TriggerComplete(int) sets it.
        /// </summary>
        private int _result = (int)ResultType.DEFAULT;

        #endregion

        #region Events

        /// <summary>
        /// Event fired when the controller is triggered for completion.
        /// </summary>
        public event Action completeTriggered;

        /// <summary>
        /// Event fired when the controller is done executing (after the view has
        /// been deconstructed.
        /// </summary>
        public event Action complete;

        #endregion

        #region Enumerations

        /// <summary>
        /// Types of results from the trigger complete event.
        /// </summary>
        private enum ResultType
        {
            DEFAULT = -1
        }

        #endregion

        #region Constructors

        /// <summary>
        /// With autoAddView false, the subclass must call AddView() itself to show the view.
        /// </summary>
        public Controller(string viewName, int viewDepth, bool autoAddView = true)
        {
            // Clean up prior controller
            GC.Collect();

            _viewName = viewName;
            _viewDepth = viewDepth;
            
            // Looked up by tag each time a controller is built.
            _viewManager = UnityHelper.FindComponentWithTag<ViewManager>("ViewManager");

            if (autoAddView)
            {
                AddView(_viewName, _viewDepth);
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the result.
        /// </summary>
        public int Result
        {
            get
            {
                return _result;
            }
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Disposes this.
        /// </summary>
        public void Dispose()
        {
            // Removes the view by instance. completeTriggered is cleared, but complete subscribers
            // stay attached.
            _viewManager.RemoveView(_view, false);
            OnDispose();
            completeTriggered = null;
        }

        /// <summary>
        /// Called when disposing the instance.
        /// </summary>
        protected virtual void OnDispose()
        {

        }

		/// <summary>
		/// Call to play default UI button click sound.
		/// </summary>
		protected void PlayUIButtonClickSound()
		{
			// Uncached clicks go through the SFX bus, which needs a free player or the click is
			// skipped.
			AudioController.instance.Play(AudioClips.GENERAL_BUTTON_CLICK, "SFX", false);
		}

        #endregion

        #region Private functions

        /// <summary>
        /// Starts adding the view.
        /// </summary>
        protected void AddView()
        {
            // Prevents a second ShowView while one is pending or already done.
            if (_isViewAdding || _isViewAdded)
            {
                return;
            }

            AddView(_viewName, _viewDepth);
        }

        /// <summary>
        /// Starts adding the view.
        /// </summary>
        private void AddView(string viewName, int viewDepth)
        {
            _isViewAdding = true;     
            
            _viewManager.ShowView<TView>(viewName, viewDepth, delegate (TView view)
            {
                // A null view keeps the previous _view, yet the view still counts as added and
                // OnViewAdded runs.
                if (view != null)
				{
					_view = view;
				}

                _isViewAdding = false;
                _isViewAdded = true;

                OnViewAdded();
            }, false);
        }

        /// <summary>
        /// Called when the view is added.
        /// </summary>
        protected virtual void OnViewAdded()
        {
        }

        /// <summary>
        /// Called when the view out sequence is started.
        /// </summary>
		protected virtual void OnViewOutStarted()
		{

		}

        /// <summary>
        /// Called when the view out sequence is finished.
        /// </summary>
        protected virtual void OnViewOutFinished()
		{
			
		}

        /// <summary>
        /// Triggers the complete sequence in the controller.
        /// </summary>
        /// <param name="result">Result.</param>
        public void TriggerComplete(int result)
        {
            // Once removal has started the result is frozen, so the first call wins.
            if (_isViewRemoving || _isViewRemoved)
            {
                return;
            }

            _result = result;

            TriggerComplete();
        }

        /// <summary>
        /// Triggers the complete sequence in the controller.
        /// </summary>
        public void TriggerComplete()
        {
            if (_isViewRemoving || _isViewRemoved)
            {
                return;
            }

            // Set before the handlers run so a handler that calls TriggerComplete again returns
            // early.
            _isViewRemoving = true;

            if (completeTriggered != null)
            {
                completeTriggered();
                // Cleared after firing so subscribers run once.
                completeTriggered = null;
            }

            OnViewOutStarted();

            // Removes by depth rather than by view instance.
            _viewManager.RemoveView(_viewDepth, OnViewRemoved, false);
        }

        /// <summary>
        /// Called when the view has been removed.
        /// </summary>
        private void OnViewRemoved()
        {
            _isViewRemoving = false;
            _isViewRemoved = true;

			if (complete != null)
			{
				// complete fires before OnViewOutFinished and is cleared so it runs once.
				complete();
				complete = null;
			}
            
            OnViewOutFinished();
        }

        #endregion
	}
}
