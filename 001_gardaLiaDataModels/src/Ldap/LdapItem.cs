/*
 * Data contract for one directory contact: name parts, home, work and mobile numbers, a dial
 * string, numeric and string identifiers, and an expiry time.
 */
using System;
using System.Runtime.Serialization;
namespace gardaLia.DataModels.Ldap
{
    [DataContract]
    public class LdapItem
    {

        [DataMember]
        public string FirstName { get; set; }

        [DataMember]
        public string LastName { get; set; }

        [DataMember]
        public string HomeNumber { get; set; }

        [DataMember]
        public string WorkNumber { get; set; }

        [DataMember]
        public string MobileNumber { get; set; }

        [DataMember]
        public int ItemID { get; set; }

        [DataMember]
        public string PublicID { get; set; }

        [DataMember]
        public string DialString { get; set; }

        /// <summary>
        /// DateTimeOffset keeps the UTC offset together with the time when it is serialized.
        /// </summary>
        [DataMember]
        public DateTimeOffset ExpirationDate { get; set; }

        [DataMember]
        public string CommonName { get; set; }
    }
}
