using System;
using System.Windows.Input;

namespace gardaLia.ViewModels.Interfaces
{
    /// <summary>Asks the view to reset the text selection (the dial pad's backspace).</summary>
    public interface ISelectionUpdate
    {
        event Action UpdateSelection;
    }

    /// <summary>A panel offering the number typed or selected, without formatting.</summary>
    public interface IUnformattedPhoneNumber
    {
        event Action UnformattedPhoneNumberChanged;
        string UnformattedPhoneNumber { get; }
    }

    /// <summary>A panel offering the name of the item selected in it.</summary>
    public interface IItemDisplayName
    {
        event Action ItemDisplayNameChanged;
        string ItemDisplayName { get; }
    }

    /// <summary>A search result that can be called.</summary>
    public interface ICallableVM
    {
        ICommand CallCommand { get; }
    }

    /// <summary>A call list entry sorted and grouped by its time.</summary>
    public interface ICallTime
    {
        DateTime CallTime { get; }
    }

    /// <summary>A contact list entry grouped by its first letter.</summary>
    public interface IAlphabetGroup
    {
        string AlphabetGroup { get; }
    }

    /// <summary>An entry with a user-set position (favorites).</summary>
    public interface IOrder
    {
        int Order { get; set; }
    }

    public interface ISelectable
    {
        bool IsSelected { get; set; }
    }

    /// <summary>A dialog view model with confirm and cancel actions.</summary>
    public interface IConfirmCancel
    {
        void Confirm(object param);
        bool CanConfirm(object param);
        void Cancel(object param);
        bool CanCancel(object param);
    }
}
