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
        /// Gets the seconds elapsed since Start
        /// </summary>
        public double ElapsedSeconds
        {
            get
            {
                long elapsedTicks = System.DateTime.Now.Ticks - this.startTicks;

                return elapsedTicks / (double)TimeSpan.TicksPerSecond;
            }
        }
    }
}
