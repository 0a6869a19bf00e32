/*
 * Controller for the loading transition view; it only passes the view's resource name and settings
 * to the base Controller.
 */
using Teldelix.UI;
using Teldelix.Jalvavia.UI;

namespace Teldelix.Jalvavia.Controllers
{
    public class LoadingTransitionController : Controller<LoadingTransitionView>
    {
        public LoadingTransitionController()
            : base("LoadingTransitionUI", 1, true)
        {
                        
        }
    }
}
