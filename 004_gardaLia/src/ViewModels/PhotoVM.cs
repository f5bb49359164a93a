using System;
using System.IO;
using Common.ViewModels;
using gardaLia.Models;

namespace gardaLia.ViewModels
{
    /// <summary>
    /// A contact's picture: a photo (loaded from its cached file when first shown) or, without one,
    /// a vector icon. Image id, date and file are kept in the cache row it was made from.
    /// </summary>
    public class PhotoVM : ViewModelBase
    {
        private readonly PhotoData data;
        // Held as object so that making a PhotoVM needs no imaging types; the getter casts.
        private object _photo;
        private IconSettingsVM _vectorIcon;

        public PhotoVM(PhotoData data)
        {
            this.data = data ?? new PhotoData();
            if (string.IsNullOrEmpty(this.data.Filename))
                _vectorIcon = IconSettingsVM.Silhouette;
        }

        public PhotoVM(IconSettingsVM vectorIcon, string imageId)
        {
            data = new PhotoData { ImageID = imageId, PublicID = imageId, Date = DateTime.MinValue, Filename = string.Empty };
            _vectorIcon = vectorIcon;
        }

        /// <summary>Set when the server's image changed and the photo is to be fetched again.</summary>
        public bool Dirty { get; set; }

        public string PublicID => data.PublicID;

        public string ImageID
        {
            get { return data.ImageID; }
            set { data.ImageID = value; OnPropertyChanged("ImageID"); }
        }

        public DateTime Date
        {
            get { return data.Date; }
            set { data.Date = value; OnPropertyChanged("Date"); }
        }

        public string Filename
        {
            get { return data.Filename; }
            set
            {
                if (data.Filename == value)
                    return;
                data.Filename = value;
                _photo = null;
                OnPropertyChanged("Filename");
                OnPropertyChanged("Photo");
            }
        }

        public System.Windows.Media.ImageSource Photo
        {
            get
            {
                if (_photo == null && !string.IsNullOrEmpty(data.Filename) && File.Exists(data.Filename))
                    _photo = LoadFile(data.Filename);
                return _photo as System.Windows.Media.ImageSource;
            }
            set
            {
                _photo = value;
                if (value != null)
                    _vectorIcon = null;
                OnPropertyChanged("Photo");
                OnPropertyChanged("VectorIcon");
            }
        }

        public IconSettingsVM VectorIcon
        {
            get { return _vectorIcon; }
            set { _vectorIcon = value; OnPropertyChanged("VectorIcon"); }
        }

        private static object LoadFile(string filename)
        {
            try
            {
                var bitmap = new System.Windows.Media.Imaging.BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bitmap.UriSource = new Uri(filename, UriKind.Absolute);
                bitmap.EndInit();
                bitmap.Freeze();
                return bitmap;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
