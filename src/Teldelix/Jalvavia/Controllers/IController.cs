/*
 * A disposable controller with two completion events and a TriggerComplete method.
 */
using System;

namespace Teldelix.Jalvavia.Controllers
{
    public interface IController : IDisposable
    {
        event Action completeTriggered;
        event Action complete;

        void TriggerComplete();
    }
}
