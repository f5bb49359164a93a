/*
 * Bindable properties for one result row. Every setter stores the value and raises notification
 * unconditionally, with no equality check. Nothing here converts or derives values, so each
 * property shows exactly what was last assigned to it.
 */
using Common.ViewModels;

namespace gardaLia.Yelp.ViewModels
{
    /// <summary>
    /// A business as the search results show it.
    /// </summary>
    public class BusinessVM : ViewModelBase
    {
        private string _businessName;
        public string BusinessName
        {
            get { return _businessName; }
            set { _businessName = value; OnPropertyChanged("BusinessName"); }
        }

        /// <summary>
        /// Holds one string, unlike the array of lines in Location.DisplayAddress.
        /// </summary>
        private string _address;
        public string Address
        {
            get { return _address; }
            set { _address = value; OnPropertyChanged("Address"); }
        }

        private string _phoneNumber;
        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set { _phoneNumber = value; OnPropertyChanged("PhoneNumber"); }
        }

        /// <summary>
        /// This is not computed from PhoneNumber. Setting PhoneNumber leaves it unchanged, so both
        /// must be assigned separately.
        /// </summary>
        private string _formattedPhoneNumber;
        public string FormattedPhoneNumber
        {
            get { return _formattedPhoneNumber; }
            set { _formattedPhoneNumber = value; OnPropertyChanged("FormattedPhoneNumber"); }
        }

        /// <summary>
        /// Same type as Business.Rating, so the value can be assigned without conversion.
        /// </summary>
        private float _rating;
        public float Rating
        {
            get { return _rating; }
            set { _rating = value; OnPropertyChanged("Rating"); }
        }

        private int _reviewCount;
        public int ReviewCount
        {
            get { return _reviewCount; }
            set { _reviewCount = value; OnPropertyChanged("ReviewCount"); }
        }

        /// <summary>
        /// Url and ImageUrl are plain strings, so nothing here checks that they are well-formed.
        /// </summary>
        private string _url;
        public string Url
        {
            get { return _url; }
            set { _url = value; OnPropertyChanged("Url"); }
        }

        private string _imageUrl;
        public string ImageUrl
        {
            get { return _imageUrl; }
            set { _imageUrl = value; OnPropertyChanged("ImageUrl"); }
        }
    }
}
