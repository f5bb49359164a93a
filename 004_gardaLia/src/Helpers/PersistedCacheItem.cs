using System;
using System.Runtime.Serialization;

namespace gardaLia.Helpers
{
    /// <summary>
    /// One cached value with its key and the moment it stops being valid.
    /// </summary>
    [DataContract]
    public class PersistedCacheItem<T>
    {
        [DataMember]
        public string Key { get; set; }

        [DataMember]
        public DateTimeOffset ExpirationDateTime { get; set; }

        [DataMember]
        public T Value { get; set; }

        public bool IsExpired
        {
            get { return ExpirationDateTime <= DateTimeOffset.Now; }
        }
    }
}
