using UnityEngine;
using UnityEngine.Assertions;
using Teldelix.UI;

namespace Teldelix.Jalvavia.UI.Common
{
    /// <summary>
    /// Base view for heads-up displays; it maps the View lifecycle onto HUD-specific hooks.
    /// </summary>
    public class HUD : View
    {
        #region Runtime Functions

        #region Protected Interface

        /// <summary>
        /// <see cref="View.OnViewAwake"/>
        /// 
        /// Provides hook for derived classes to write their version of awake
        /// 
        /// </summary>
        protected virtual void OnHUDAwake()
        {
        }

        /// <summary>
        /// <see cref="View.OnViewStart"/>
        /// 
        /// Provides hook for derived classes to write their version of start
        /// 
        /// </summary>
        protected virtual void OnHUDStart()
        {
        }

        /// <summary>
        /// <see cref="View.OnViewDestroy"/>
        /// 
        /// Provides hook for derived classes to write their version of destroy
        /// 
        /// </summary>
        protected virtual void OnHUDDestroy()
        {
        }

        #endregion

        #region Sealed Protected Interface

        /// <summary>
        /// <see cref="View.OnViewAwake"/>
        /// 
        /// Sealed because OnHUDAwake has a different functionality than the base OnViewAwake and shouldn't be
        /// overridden.
        /// 
        /// </summary>
        protected sealed override void OnViewAwake()
        {
            // This is the only call to the awake hook.
            OnHUDAwake();
        }

        /// <summary>
        /// <see cref="View.OnViewStart"/>
        /// 
        /// Sealed because OnHUDStart has a different functionality than the base OnViewStart and shouldn't be
        /// overridden.
        /// 
        /// </summary>
        protected sealed override void OnViewStart()
        {
            // This is the only call to the start hook.
            OnHUDStart();
        }

        /// <summary>
        /// <see cref="View.OnViewDestroy"/>
        /// 
        /// Sealed because OnHUDDestroy has a different functionality than the base OnViewDestroy and shouldn't be
        /// overridden.
        /// 
        /// </summary>
        protected sealed override void OnViewDestroy()
        {
            // This is the only call to the destroy hook.
            OnHUDDestroy();
        }

        #endregion

        #endregion
    }
}
