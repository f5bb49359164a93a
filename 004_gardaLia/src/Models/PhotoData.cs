using System;
using System.Collections.Generic;

namespace gardaLia.Models
{
    /// <summary>The stored photo cache (photoData.xml): one row per contact photo.</summary>
    public class PhotoCache
    {
        public List<PhotoData> Data { get; set; } = new List<PhotoData>();
    }

    /// <summary>A contact's photo: its image id and date on the server and the local file.</summary>
    public class PhotoData
    {
        public string PublicID { get; set; }
        public string ImageID { get; set; }
        public DateTime Date { get; set; }
        public string Filename { get; set; }
    }
}
