/*
 * The text and the maximum are fixed at construction, and the caller advances the current count.
 * Only CurrentProgress raises notification, because the other two have private setters and never
 * change afterwards.
 */
using Common.ViewModels;

namespace gardaLia.ViewModels.Windows
{
    /// <summary>
    /// Text and count for a progress window: CurrentProgress out of MaximumProgress.
    /// </summary>
    public class ProgressWindowVM : ViewModelBase
    {
        public ProgressWindowVM(string progressText, int maximumProgress)
        {
            ProgressText = progressText;
            MaximumProgress = maximumProgress;
        }

        public string ProgressText { get; private set; }

        public int MaximumProgress { get; private set; }

        private int _currentProgress;
        public int CurrentProgress
        {
            get { return _currentProgress; }
            set
            {
                // Setting the same count twice, say 3 then 3, notifies only once. There is no
                // range check, so negative values or values above MaximumProgress are stored as
                // given.
                if (_currentProgress != value)
                {
                    _currentProgress = value;
                    OnPropertyChanged("CurrentProgress");
                }
            }
        }
    }
}
