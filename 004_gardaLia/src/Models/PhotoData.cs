using System;

namespace gardaLia.Models
{
    /// <summary>
    /// One cached contact photo as stored in photoData.xml: whose it is (PublicID), which image
    /// (ImageID, Date) and where the downloaded file lies (Filename).
    /// </summary>
    public class PhotoData
    {
        public string PublicID { get; set; }

        public string ImageID { get; set; }

        public DateTime Date { get; set; }

        public string Filename { get; set; }
    }
}
