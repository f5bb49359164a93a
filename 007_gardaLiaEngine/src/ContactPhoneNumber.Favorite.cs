namespace gardaLia.Engine
{
    public partial class ContactPhoneNumber
    {
        /// <summary>Whether this number is in the favorites list.</summary>
        public bool IsFavorite { get; set; }
    }
}
