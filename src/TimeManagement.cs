/*
 * A one-shot flag timer. Start copies Interval, so set Interval before calling Start. The first
 * tick fires on a thread-pool thread, sets bElapsed and stops the timer, and callers poll
 * bElapsed.
 */
using System.Timers;

namespace TR131_mc
{
    class TimeManagement
    {
        internal bool bElapsed;
        Timer timer = new Timer();
        internal int Interval = 1000; // default is one second

        private void fElapsed(object sender, ElapsedEventArgs e)
        {
            bElapsed = true;
            Stop();
        }

        internal void Start()
        {
            timer.Interval = Interval;
            timer.AutoReset = true;
            timer.Elapsed += new ElapsedEventHandler(fElapsed);

            bElapsed = false;
            timer.Start();
        }

        internal void Stop()
        {
            timer.Stop();
        }
    }
}
