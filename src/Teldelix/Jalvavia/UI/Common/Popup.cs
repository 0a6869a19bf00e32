using UnityEngine;
using UnityEngine.Assertions;
using Teldelix.UI;

namespace Teldelix.Jalvavia.UI.Common
{
    /// <summary>
    /// Base view for popups; it maps the View lifecycle onto popup-specific hooks.
    /// </summary>
    public class Popup : View
    {
        #region Runtime Functions

        #region Protected Interface

        /// <summary>
        /// <see cref="View.OnViewAwake"/>
        /// 
        /// Provides hook for derived classes to write their version of awake
        /// 
        /// </summary>
        protected virtual void OnPopupAwake()
        {
        }

        /// <summary>
        /// <see cref="View.OnViewStart"/>
        /// 
        /// Provides hook for derived classes to write their version of start
        /// 
        /// </summary>
        protected virtual void OnPopupStart()
        {
        }

        /// <summary>
        /// <see cref="View.OnViewDestroy"/>
        /// 
        /// Provides hook for derived classes to write their version of destroy
        /// 
        /// </summary>
        protected virtual void OnPopupDestroy()
        {
        }

        #endregion

        #region Sealed Protected Interface

        /// <summary>
        /// <see cref="View.OnViewAwake"/>
        /// 
        /// Sealed because OnPopupAwake has a different functionality than the base OnViewAwake and shouldn't be
        /// overridden.
        /// 
        /// </summary>
        protected sealed override void OnViewAwake()
        {
            // This is the only call to the awake hook.
            OnPopupAwake();
        }

        /// <summary>
        /// <see cref="View.OnViewStart"/>
        /// 
        /// Sealed because OnPopupStart has a different functionality than the base OnViewStart and shouldn't be
        /// overridden.
        /// 
        /// </summary>
        protected sealed override void OnViewStart()
        {
            // This is the only call to the start hook.
            OnPopupStart();
        }

        /// <summary>
        /// <see cref="View.OnViewDestroy"/>
        /// 
        /// Sealed because OnPopupDestroy has a different functionality than the base OnViewDestroy and shouldn't be
        /// overridden.
        /// 
        /// </summary>
        protected sealed override void OnViewDestroy()
        {
            // This is the only call to the destroy hook.
            OnPopupDestroy();
        }

        #endregion

        #endregion
    }
}
