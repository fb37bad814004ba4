using System;


namespace Dorsara.Gps.Garmin
{
    /// <summary>
    /// Times things for GPS packets
    /// </summary>
    internal class Timer
    {
        private long startTicks;


        /// <summary>
        /// Initializes a new instance of the Timer class
        /// </summary>
        public Timer()
        {
            Start();
        }


        /// <summary>
        /// Starts the Timer
        /// </summary>
        public void Start()
        {
            startTicks = System.DateTime.Now.Ticks;
        }


        /// <summary>
        /// Calls the elapsed of the timer
        /// </summary>
        public double ElapsedSeconds
        {
            get
            {
                long currentTicks = System.DateTime.Now.Ticks - this.startTicks;

                return currentTicks / (double)TimeSpan.TicksPerSecond;
            }
        }
    }
}
