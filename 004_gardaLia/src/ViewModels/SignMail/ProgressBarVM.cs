/*
 * Drives a playback progress bar. Once StartProgress sets the total duration and starts a 100 ms
 * DispatcherTimer, each tick asks MessageViewer for the current media position, converts it to a
 * TimeSpan, and raises change notifications for Progress and the Time text. When the ratio reaches
 * 1, the position is clamped to the total, the timer stops, and Finished is raised with this view
 * model as its argument. End resets to zero, StopProgress only stops the timer, and FinishProgress
 * jumps to the end without raising Finished.
 */
using gardaLia.Engine;
using gardaLia.Logic;
using System;
using System.Windows.Threading;

namespace gardaLia.ViewModels.SignMail
{
    public class ProgressBarVM : Common.ViewModels.ViewModelBase
    {
        DispatcherTimer Ticker = new DispatcherTimer();
        double progress;
        TimeSpan currentTime;
        TimeSpan totalTime;

        public event Action<object> Finished;

        public ProgressBarVM()
        {
            totalTime = TimeSpan.Zero;
            currentTime = TimeSpan.Zero;
            Ticker.Interval = new TimeSpan(0, 0, 0, 0, 100);
            Ticker.Tick += Ticker_Tick;
        }

        void Ticker_Tick(object sender, EventArgs e)
        {
            MessageProgress progress = MessageViewer.GetPlaybackProgress();
            // Media time counts MediaTimeScale units per second, so 4500 units at scale 1500 gives
            // 3000 ms, or 3 s; a zero position maps straight to TimeSpan.Zero.
            CurrentTime = progress.CurrentMediaTime != 0 ? TimeSpan.FromMilliseconds((1000.0 * progress.CurrentMediaTime) / progress.MediaTimeScale) : TimeSpan.Zero;
            OnPropertyChanged("Time");

            // Ratio of elapsed to total ticks, checked against 1.0 below, so totalTime must
            // already be set by StartProgress or TotalTime.
            Progress = (double)currentTime.Ticks / (double)totalTime.Ticks;
            if (Progress >= 1.0)
            {
                currentTime = totalTime;
                OnPropertyChanged("Time");
                Progress = 1.0;
                Ticker.Stop();
                if (Finished != null)
                {
                    Finished(this);
                }
            }
            else
            {
                OnPropertyChanged("Time");
            }            
        } 

        public double Progress
        {
            get { return progress; }
            set { progress = value; OnPropertyChanged("Progress"); }
        }

        public void StartProgress(TimeSpan Duration)
        {
            Progress = 0.0;
            totalTime = Duration;
            currentTime = TimeSpan.Zero;
            Ticker.Start();
        }

        public void End()
        {
            Progress = 0.0;
            currentTime = TimeSpan.Zero;
            OnPropertyChanged("Time");
            Ticker.Stop();
        }

        public void StopProgress()
        {
            Ticker.Stop();
        }

        public void FinishProgress()
        {
            currentTime = totalTime;
            Progress = 1.0;
            Ticker.Stop();
        }

        public TimeSpan CurrentTime
        {
            get { return currentTime; }
            set { currentTime = value; }
        }

        public TimeSpan TotalTime
        {
            get { return totalTime; }
            set { totalTime = value; }
        }

        public string Time
        {
            get
            {
                // Minutes without padding and two-digit seconds, giving text such as 1:05/2:30.
                return string.Format("{0}/{1}", currentTime.ToString(@"%m\:ss"), totalTime.ToString(@"%m\:ss"));
            }
        }

        public override void Dispose()
        {
            Ticker.Stop();
            Ticker.Tick -= Ticker_Tick;
            Ticker = null;
            
            base.Dispose();
        }
    }
}
