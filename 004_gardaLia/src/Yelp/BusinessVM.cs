using Common.ViewModels;

namespace gardaLia.Yelp.ViewModels
{
    /// <summary>
    /// One business found by the business search.
    /// </summary>
    public class BusinessVM : ViewModelBase
    {
        private string _businessName, _address, _phoneNumber, _formattedPhoneNumber, _url, _imageUrl;
        private int _reviewCount;
        private double _rating;

        public string BusinessName { get => _businessName; set { _businessName = value; OnPropertyChanged("BusinessName"); } }
        public string Address { get => _address; set { _address = value; OnPropertyChanged("Address"); } }
        public string PhoneNumber { get => _phoneNumber; set { _phoneNumber = value; OnPropertyChanged("PhoneNumber"); } }
        public string FormattedPhoneNumber { get => _formattedPhoneNumber; set { _formattedPhoneNumber = value; OnPropertyChanged("FormattedPhoneNumber"); } }
        public string Url { get => _url; set { _url = value; OnPropertyChanged("Url"); } }
        public string ImageUrl { get => _imageUrl; set { _imageUrl = value; OnPropertyChanged("ImageUrl"); } }
        public int ReviewCount { get => _reviewCount; set { _reviewCount = value; OnPropertyChanged("ReviewCount"); } }
        public double Rating { get => _rating; set { _rating = value; OnPropertyChanged("Rating"); } }
    }
}
