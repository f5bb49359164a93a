/*
 * Holds the display values for one video item in the details view: a channel icon, a program
 * title, the item's time and a preview image URL. Each is copied once from the MessageListItem in
 * the constructor, and nothing here reads the item again afterwards. Setters raise PropertyChanged
 * only when the value differs.
 */
using System;
using Common.ViewModels;
using gardaLia.Engine;
using gardaLia.Views;
using gardaLia.Views.Enumerations;

namespace gardaLia.ViewModels
{
    /// <summary>
    /// Conatins information about the video shown in the VideoDetailsView.
    /// </summary>
    public class VideoInformationVM : ViewModelBase
    {
        /// <summary>
        /// The source item passed to the constructor; the derived properties below are snapshots
        /// taken from it at construction.
        /// </summary>
        internal MessageListItem MessageListItem;

        private IconTypes _channelIcon;
        private string _programTitle;
        private string _previewImageDownloadURL;
        private DateTime _date;


        public VideoInformationVM(MessageListItem messageListItem)
        {

            this.MessageListItem = messageListItem;

            /* The following code segments load into memory the images used for the channel icon and preview image as soon as possible,
             * so that the images show up quickly in VideoDetailsView, when this VideoInformationVM context is set. */
            ChannelIcon = GetChannelImage(messageListItem);

            ProgramTitle = GetProgramTitle(messageListItem);
            // Date takes the item's Time value directly.
            Date = messageListItem.Time;
            PreviewImageDownloadURL = messageListItem.PreviewImageDownloadURL;

        }
        #region Properties

        /// <summary>
        /// IconType linked to the image to be displayed in a video's details
        /// </summary>
        public IconTypes ChannelIcon
        {
            get { return _channelIcon; }
            set
            {
                if (_channelIcon != value)
                {
                    _channelIcon = value;
                    OnPropertyChanged();
                }
            }
        }

        public string ProgramTitle
        {
            get { return _programTitle; }
            set
            {
                if (_programTitle != value)
                {
                    _programTitle = value;
                    OnPropertyChanged();
                }
            }
        }

        public DateTime Date
        {
            get { return _date; }
            set
            {
                if (_date != value)
                {
                    _date = value;
                    OnPropertyChanged();
                }
            }
        }

        private static IconTypes GetChannelImage(MessageListItem messageListItem)
        {

            // Maps the channel short name, matched exactly and case-sensitively, to an icon. Any
            // name not listed, including "General Video" and a null name, falls through to the
            // generic Video icon.
            switch (messageListItem.ChannelShortName)
            {
                case "Tordelor":
                    return IconTypes.Tordelor;
                case "Community":
                    return IconTypes.CommunityResourcesVideo;
                case "DKN":
                    return IconTypes.DeafKnetworkVideo;
                case "SN":
                    return IconTypes.TordelorNews;
                case "School News":
                    return IconTypes.SchoolNewsVideo;
                case "FCC News":
                    return IconTypes.FCCNewsVideo;
                case "News":
                    return IconTypes.GeneralNewsVideo;
                case "Gallaudet":
                    return IconTypes.Gallaudet;
                case "FSDB":
                    return IconTypes.FSDBChannelVideo;
                case "NTID":
                    return IconTypes.NTIDChannelVideo;
                case "General Video":
                default:
                    return IconTypes.Video;
            }
        }

        /// <summary>
        /// URL used to the preview image to the VideoDetailsView's image display.
        /// </summary>
        public string PreviewImageDownloadURL
        {
            get { return _previewImageDownloadURL; }
            set
            {
                if (_previewImageDownloadURL != value)
                {
                    _previewImageDownloadURL = value;
                    OnPropertyChanged();
                }
            }
        }

        private string GetProgramTitle(MessageListItem messageListItem)
        {

            // A non-episode with a name uses just the name. Otherwise, if both parts are non-blank
            // the result is "ProgramName, Name", so "Weekly" and "Part 2" give "Weekly, Part 2".
            // If either part is blank the two are simply concatenated and a null part adds
            // nothing, so an episode with only the program name "Weekly" gives "Weekly".
            return (!messageListItem.IsProgramEpisode && !string.IsNullOrWhiteSpace(messageListItem.Name) ? messageListItem.Name :
                                   (!string.IsNullOrWhiteSpace(messageListItem.ProgramName) && !string.IsNullOrWhiteSpace(messageListItem.Name) ? messageListItem.ProgramName + ", " + messageListItem.Name :
                                       messageListItem.ProgramName + messageListItem.Name));
        }
        #endregion
    }
}
