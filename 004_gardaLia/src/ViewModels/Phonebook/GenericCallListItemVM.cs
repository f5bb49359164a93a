/*
 * Call-list row that keeps the base call-list item behaviour unchanged.
 */
namespace gardaLia.ViewModels.Phonebook
{
    public class GenericCallListItemVM : CallListItemVM
    {
    }
}
