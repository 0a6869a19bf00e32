using UnityEngine;
using UnityEngine.Assertions;
using Teldelix.UI;

namespace Teldelix.Jalvavia.UI.Common
{
    /// <summary>
    /// Base view for menus; it maps the View lifecycle onto menu-specific hooks.
    /// </summary>
    public class Menu : View
    {
        #region Runtime Functions

        #region Protected Interface

        /// <summary>
        /// <see cref="View.OnViewAwake"/>
        /// 
        /// Provides hook for derived classes to write their version of awake
        /// 
        /// </summary>
        protected virtual void OnMenuAwake()
        {
        }

        /// <summary>
        /// <see cref="View.OnViewStart"/>
        /// 
        /// Provides hook for derived classes to write their version of start
        /// 
        /// </summary>
        protected virtual void OnMenuStart()
        {
        }

        /// <summary>
        /// <see cref="View.OnViewDestroy"/>
        /// 
        /// Provides hook for derived classes to write their version of destroy
        /// 
        /// </summary>
        protected virtual void OnMenuDestroy()
        {
        }

        #endregion

        #region Sealed Protected Interface

        /// <summary>
        /// <see cref="View.OnViewAwake"/>
        /// 
        /// Sealed because OnMenuAwake has a different functionality than the base OnViewAwake and shouldn't be
        /// overridden.
        /// 
        /// </summary>
        protected sealed override void OnViewAwake()
        {
            // This is the only call to the awake hook.
            OnMenuAwake();
        }

        /// <summary>
        /// <see cref="View.OnViewStart"/>
        /// 
        /// Sealed because OnMenuStart has a different functionality than the base OnViewStart and shouldn't be
        /// overridden.
        /// 
        /// </summary>
        protected sealed override void OnViewStart()
        {
            // This is the only call to the start hook.
            OnMenuStart();
        }

        /// <summary>
        /// <see cref="View.OnViewDestroy"/>
        /// 
        /// Sealed because OnMenuDestroy has a different functionality than the base OnViewDestroy and shouldn't be
        /// overridden.
        /// 
        /// </summary>
        protected sealed override void OnViewDestroy()
        {
            // This is the only call to the destroy hook.
            OnMenuDestroy();
        }

        #endregion

        #endregion
    }
}
