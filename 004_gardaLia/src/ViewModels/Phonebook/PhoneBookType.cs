namespace gardaLia.ViewModels.Phonebook
{
    /// <summary>
    /// Kind of a phonebook entry as the lists build it; cast to CallListType, so values match.
    /// </summary>
    public enum PhoneBookType
    {
        Unknown = 0
    }
}
