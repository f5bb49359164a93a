using System.Collections.Generic;

namespace gardaLia.Models
{
    /// <summary>
    /// The root of photoData.xml, serialized whole by ContactPhotoManager.
    /// </summary>
    public class PhotoCache
    {
        public List<PhotoData> Data { get; set; } = new List<PhotoData>();
    }
}
