/*
 * Holds a username and password pair, both serialized as data contract members, that displays as
 * its username and sorts by username.
 */
using System;
using System.Runtime.Serialization;

namespace gardaLia
{
    [DataContract]
    public class User : IComparable
    {
        #region Constructors

        public User(string username, string password)
        {
            Username = username;
            Password = password;
        }

        #endregion

        #region Public Properties

        [DataMember]
        public string Username { get; set; }

        [DataMember]
        public string Password { get; set; }

        #endregion

        #region Overrides

        public override String ToString()
        {
            return Username;
        }

        #endregion

        #region IComparable

        public int CompareTo(object obj)
        {
            // Any object that is not a User compares equal (0); otherwise ordinal order is
            // case-sensitive, so "Bob" sorts before "alice" because 'B' (66) is less than 'a'
            // (97).
            if (!(obj is User other))
            {
                return 0;
            }
            return string.CompareOrdinal(Username, other.Username);
        }

        #endregion
    }
}
