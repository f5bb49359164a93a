using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Common;
using Common.ViewModels;
using gardaLia.Engine;
using gardaLia.ViewModels.MainWindow;
using gardaLia.Views.Enumerations;
using gardaLia.Views.Localization;

namespace gardaLia.ViewModels.VideoCenter
{
    /// <summary>
    /// Navigation panel for the Video Center: the channels with their programs and episodes, a
    /// badge with the count of new videos, and playing a chosen video.
    /// </summary>
    public class VideoCenterPanelVM : PanelVM
    {
        private ViewModelCollection<Channel> _channels = new ViewModelCollection<Channel>();
        private Channel _selectedChannel;

        public VideoCenterPanelVM(DetailsPanelVM defaultDetailsPanel) : base(defaultDetailsPanel)
        {
            Icon = IconTypes.Video;
            DisplayText = Localize.GetString(LocalizationNames.MainTabNameVideoCenter);
            AutomationID = "NavVideoCenter";
            PlayVideoCommand = new RelayCommand(PlayVideo, param => param is MessageListItem);

            LoadChannels(MessageServicesModel.GetChannelList());
            MessageServicesModel.ChannelsLoaded += MessageServicesModel_ChannelsLoaded;
            VideoPhoneEngine.Instance.Messages.VideoCenterNewMessageCountUpdated += UpdateNewMessageCount;
        }

        public ViewModelCollection<Channel> Channels
        {
            get { return _channels; }
            private set
            {
                _channels = value;
                OnPropertyChanged("Channels");
            }
        }

        public Channel SelectedChannel
        {
            get { return _selectedChannel; }
            set
            {
                if (_selectedChannel != value)
                {
                    _selectedChannel = value;
                    OnPropertyChanged("SelectedChannel");
                }
            }
        }

        /// <summary>
        /// Parameter: the MessageListItem of the episode to play.
        /// </summary>
        public ICommand PlayVideoCommand { get; private set; }

        private void PlayVideo(object param)
        {
            MainWindowPresenter.MainWindowVM?.ShowVideoCenterViewer(param as MessageListItem);
        }

        private void MessageServicesModel_ChannelsLoaded(List<Channel> channels)
        {
            // Raised with the live list, so a copy is taken before it goes to the view thread.
            List<Channel> copy = new List<Channel>(channels);
            if (NavigationPresenter.IsInvokeRequired)
                NavigationPresenter.BeginInvoke(new Action(() => LoadChannels(copy)));
            else
                LoadChannels(copy);
        }

        /// <summary>
        /// Keeps the selected channel selected when it is still listed after a reload.
        /// </summary>
        private void LoadChannels(List<Channel> channels)
        {
            uint? selectedId = SelectedChannel?.ItemId;
            Channels = new ViewModelCollection<Channel>(channels);
            SelectedChannel = channels.FirstOrDefault(c => c.ItemId == selectedId) ?? channels.FirstOrDefault();
            UpdateNewMessageCount(channels.Sum(c => c.NewMessageCount));
        }

        private void UpdateNewMessageCount(int count)
        {
            OverlayText = count > 0 ? count.ToString() : null;
        }

        /// <summary>
        /// Opening the panel marks the current videos as seen, so the badge counts only later ones.
        /// </summary>
        internal override void OnSelectedChanged()
        {
            if (IsSelected)
            {
                PropertyManager.LastChannelMessageViewTime.Value = DateTime.UtcNow;
                UpdateNewMessageCount(0);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            MessageServicesModel.ChannelsLoaded -= MessageServicesModel_ChannelsLoaded;
            VideoPhoneEngine.Instance.Messages.VideoCenterNewMessageCountUpdated -= UpdateNewMessageCount;
        }
    }
}
