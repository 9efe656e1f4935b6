using System.Diagnostics;

namespace MODBUS_2AI
{
    /// <summary>
    /// Measures elapsed time over a Stopwatch; myComLibAPI stops it when the port is closed.
    /// </summary>
    class PerformanceTimer
    {
        private Stopwatch mStopwatch = new Stopwatch();

        public void Stop()
        {
            mStopwatch.Stop();
        }
    }
}
