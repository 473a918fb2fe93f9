using System;
using System.Windows.Forms;

namespace mtype
{
    /// <summary>
    /// Fade clock. Ratio moves between 0 and 1 by a step in percent on each tick; on the last tick
    /// the clock stops before Tick is raised, so handlers see IsAnimating false there.
    /// </summary>
    public class AnimationTimer
    {
        public event EventHandler Tick = delegate { };

        private Timer _timer = new Timer();
        private int _percent = 0;
        private int _step = 0;

        public double Ratio { get { return _percent / 100.0; } }
        public bool IsAnimating { get { return _timer.Enabled; } }
        public bool IsMin { get { return _percent <= 0; } }
        public bool IsMax { get { return _percent >= 100; } }

        public AnimationTimer()
        {
            _timer.Tick += OnTick;
        }

        public void StartIncrease(int interval, int step)
        {
            Start(interval, step);
        }

        public void StartDecrease(int interval, int step)
        {
            Start(interval, -step);
        }

        private void Start(int interval, int step)
        {
            _step = step;
            _timer.Interval = interval;
            _timer.Start();
        }

        private void OnTick(object sender, EventArgs e)
        {
            _percent = Math.Max(0, Math.Min(100, _percent + _step));
            if (IsMin || IsMax)
            {
                _timer.Stop();
            }
            Tick(this, EventArgs.Empty);
        }
    }
}
