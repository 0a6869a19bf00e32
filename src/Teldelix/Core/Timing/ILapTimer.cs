/*
 * A timer that keeps a list of lap times; NewLap begins the next lap.
 */
using System;
using System.Collections.Generic;

namespace Teldelix.Core.Timing
{
    public interface ILapTimer : IDisposable, ITimer
    {
        IList<double> LapTimes { get; }

        void NewLap();
    }
}
