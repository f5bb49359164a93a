/*
 * Managed view of a native favorite entry identified by its phone-number public id. Equality and
 * hashing both rest on that id: Equals treats two favorites as equal when their hash codes match,
 * and a favorite with a null native pointer hashes to 0. Dispose(true) runs dls, and the public
 * Dispose then suppresses finalization.
 */
namespace gardaLia.Engine
{
    using System;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public partial class Favorite : IDisposable
    {
        private unsafe std.da* m_pFavorite;
        private string m_phoneNumberPublicID;

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Equals(object o)
        {
            if (o is Favorite)
            {
                // Equal hash codes count as equal, so two favorites with the same
                // PhoneNumberPublicID compare equal even when they wrap different native entries.
                bool flag = this.GetHashCode() == o.GetHashCode();
                GC.KeepAlive(this);
                return flag;
            }
            GC.KeepAlive(this);
            return false;
        }

        public override unsafe int GetHashCode()
        {
            // With no native entry the hash is 0 whatever the id holds, so any two favorites
            // without native entries compare equal.
            if(m_pFavorite != null)
            {
                // With a native entry present this reads the id's hash; a null id would throw
                // here.
                var hashCode = this.m_phoneNumberPublicID.GetHashCode();
                GC.KeepAlive(this);
                return hashCode;
            }
            GC.KeepAlive(this);
            return 0;
        }

        public string PhoneNumberPublicID
        {
            get
            {
                return this.m_phoneNumberPublicID;
            }
            set
            {
                this.m_phoneNumberPublicID = value;
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // dls runs only on the explicit disposing path.
            if (disposing)
            {
                this.dls();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
