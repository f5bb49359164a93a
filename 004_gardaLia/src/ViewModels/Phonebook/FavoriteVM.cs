/*
 * Wraps one Favorite entry and keeps its dial string, display name and phone type in step with
 * where the favorite points. Contact favorites are resolved from the phonebook by public ID. Other
 * favorites are directory entries whose distinguished name is the public ID without its first
 * character. For those, the constructor creates a placeholder LdapContactVM marked unavailable,
 * queries the directory, starts a polling timer and subscribes to LDAP-enabled and
 * contact-received events, all of which Dispose releases.
 */
using System;
using System.Timers;
using System.Windows.Input;
using Common;
using gardaLia.DataModels.Ldap;
using gardaLia.Engine;
using gardaLia.Managers;
using gardaLia.ViewModels.Interfaces;
using gardaLia.ViewModels.Settings;
using gardaLia.Views.Localization;

namespace gardaLia.ViewModels.Phonebook
{
  /// <summary>
  /// Class represents a favorite contact.
  /// </summary>
  public class FavoriteVM : BaseCallItem, IOrder
  {
    /// <summary>
    /// Created only for directory favorites, so it stays null for contact favorites and Dispose
    /// checks before detaching.
    /// </summary>
    private Timer ldapTimer;
    /// <summary>
    /// Public ID minus its first character; LdapContactVM.SetUnavailable reads that first character
    /// as the phone type, so an ID of "Mabc" yields the name "abc" and a mobile number.
    /// </summary>
    private String DistinguishedName;
    /// <summary>
    /// Holds -1 until Update reads the model's position.
    /// </summary>
    private int order = -1;
    private Favorite model;
    private PhonebookContactVM contactRepresentative;
    private LdapContactVM directoryRepresentative;

    private string dialString;
    private string displayName;
    private string _publicID;
    private PhoneNumberType _phoneType;

    public FavoriteVM(Favorite item)
    {
      // Set up commands
      DeleteFavoriteCommand = new RelayCommand(DeleteFavorite);
      ViewCallHistoryCommand = new RelayCommand(ViewCallHistory);
      CallCommand = new RelayCommand(Call);
      SignMailCommand = new RelayCommand(SendSignMail);

      // The directory representative must exist before Update, because UpdateLDAP dereferences it;
      // contact favorites never set it. Substring(1) requires a public ID of at least one
      // character.
      if (item.IsContact() == false)
      {
        DistinguishedName = item.PhoneNumberPublicID.Substring(1);
        // Starts as an empty placeholder that SetUnavailable immediately fills and pushes into
        // this favorite, so DisplayName and DialString are set before any directory answer.
        DirectoryRepresentative = new LdapContactVM(new CallListItem() { DialString = String.Empty });
        DirectoryRepresentative.SetUnavailable(this, item.PhoneNumberPublicID);
        DirectoryRepresentative.QueryLdap(DistinguishedName);
        SetupLdapTimer();
        EnabledSettings.LdapEnabledChanged += OnLdapEnabledChanged;
        CallListManager.Instance.LdapContacts.LdapContactReceived += OnLdapContactReceived;
      }

      Update(item);

    }

    public EnabledUserSettingsVM EnabledSettings
    {
      get { return EnabledUserSettingsVM.Instance; }
    }

    public ICommand CallCommand { get; set; }

    public ICommand SignMailCommand { get; set; }

    public ICommand ViewCallHistoryCommand { get; set; }

    public ICommand DeleteFavoriteCommand { get; set; }

    public void ViewCallHistory(object param) 
    {
      TelemetryManager.Instance.FavoritesUsage("Favorite call history viewed");
      MainWindowPresenter.MainWindowVM.ApplyCallHistoryFilter(TextUtilities.FormatDialString(dialString));
    }

    /// <summary>
    /// A null parameter is logged as a plain call and any other value as a double-click; the stored
    /// dial string is formatted before dialling.
    /// </summary>
    public void Call(object param)
    {
      if (param == null)
      {
        TelemetryManager.Instance.FavoritesUsage("Favorite called");
      }
      else
      {
        TelemetryManager.Instance.FavoritesUsage("Favorite called - double click");
      }
      CallServicesModel.StartCall(TextUtilities.FormatDialString(dialString), DialSource.Favorites, String.Empty);
    }

    public void SendSignMail(object param)
    {
      TelemetryManager.Instance.FavoritesUsage("Favorite sent SignMail - double click");
      CallServicesModel.SendSignMail(TextUtilities.FormatDialString(dialString), DisplayName, DialSource.Favorites);
    }

    public void DeleteFavorite(object param)
    {
      TelemetryManager.Instance.FavoritesUsage("Favorite removed");
      VideoPhoneEngine.Instance.Favorites.RemoveFavorite(model);

    }

    public Favorite Model
    {
      get { return model; }
    }

    /// <summary>
    /// Reference to the phonebook contact referenced in a favorite.
    /// This is null if no such contact exists in the favorites.
    /// </summary>
    public PhonebookContactVM ContactRepresentative
    {
      get
      {
        return contactRepresentative;
      }

      set
      {
        if (contactRepresentative != value)
        {
          contactRepresentative = value;
          OnPropertyChanged("ContactRepresentative");
        }
      }
    }

    /// <summary>
    /// Representation of the directory contact referenced in a favorite.
    /// This literally is an LdapContactVM constructed from the directory entry.
    /// </summary>
    public LdapContactVM DirectoryRepresentative
    {
      get
      {
        return directoryRepresentative;
      }

      set
      {
        if (directoryRepresentative != value)
        {
          directoryRepresentative = value;
          OnPropertyChanged("DirectoryRepresentative");
        }
      }
    }

    /// <summary>
    /// The dial string directly to the party pointed to by a favorite.
    /// </summary>
    public string DialString
    {
      get
      {
        return dialString;
      }

      set
      {
        if (dialString != value)
        {
          dialString = value;
          OnPropertyChanged("DialString");
        }
      }
    }

    /// <summary>
    /// The name on the far end of a favorite.
    /// </summary>
    public string DisplayName
    {
      get
      {
        return displayName;
      }

      set
      {
        if (displayName != value)
        {
          displayName = value;
          OnPropertyChanged("DisplayName");
        }
      }
    }

    public int Order
    {
      get
      {
        return order;
      }

      set
      {
        if (order != value)
        {
          order = value;
          OnPropertyChanged("Order");
        }
      }
    }

    public string PublicID
    {
      get
      {
        return _publicID;
      }

      set
      {
        if (_publicID != value)
        {
          _publicID = value;
          OnPropertyChanged("PublicID");
        }
      }
    }

    public PhoneNumberType PhoneType
    {
      get
      {
        return _phoneType;
      }

      set
      {
        if (_phoneType != value)
        {
          _phoneType = value;
          OnPropertyChanged("PhoneType");
        }
      }
    }

    public bool IsVisible
    {
      get
      {
        return true;
      }
    }
    internal override string PublicId
    {
      get
      {
        return model?.PhoneNumberPublicID;
      }
    }
    /// <summary>
    /// Stores the model and public ID, then fills the rest from the phonebook or the directory.
    /// Order is written to the field directly, bypassing the setter, so no Order notification is
    /// raised.
    /// </summary>
    public void Update(Favorite item)
    {
      model = item;
      PublicID = item.PhoneNumberPublicID;
      
      if (item.IsContact() == true)
      {
        UpdateContact(item);
      }
      else if (item.IsContact() == false)
      {
        UpdateLDAP(item);
      }
      else
      {
        Logger.Trace("Unknown favorite type! " + item.PhoneNumberPublicID, TraceCategory.UNEXPECTED_EVENT);
      }

      order = model.PositionGet().Value;
    }

    /// <summary>
    /// Takes the first number of the matching contact whose PublicId equals the favorite's; if none
    /// matches, DialString and PhoneType keep their previous values. A missing contact shows the
    /// localized not-found name with an empty dial string.
    /// </summary>
    private void UpdateContact(Favorite item)
    {
      ContactRepresentative = PhonebookContactVM.GetContact(item.PhoneNumberPublicID);

      if (ContactRepresentative != null)
      {
        foreach (var contactNumber in ContactRepresentative.ContactPhoneNumbers)
        {
          if (item.PhoneNumberPublicID == contactNumber.PublicId)
          {
            DialString = contactNumber.DialString;
            PhoneType = contactNumber.Type;
            break;
          }
        }
        DisplayName = ContactRepresentative.DisplayName;
      }
      else
      {
        DisplayName = Localize.GetString(LocalizationNames.FAVORITE_CONTACT_NOT_FOUND);
        DialString = String.Empty;
      }
    }

    /// <summary>
    /// Acts only on state changes: a directory cache miss while available marks the representative
    /// unavailable, and a hit while unavailable fills it from the cached item. A hit while already
    /// available changes nothing here, and an empty distinguished name skips all of it.
    /// </summary>
    private void UpdateLDAP(Favorite item)
    {
      if (String.IsNullOrWhiteSpace(DistinguishedName) == false)
      {
        var ldapitem = CallListManager.Instance.LdapContacts.GetLdapItem(DistinguishedName);

        if (ldapitem == null)
        {
          if (DirectoryRepresentative.IsUnavailable == false)
          {
            DirectoryRepresentative.SetUnavailable(this, item.PhoneNumberPublicID);
          }
        }
        else
        {
          if (DirectoryRepresentative.IsUnavailable == true)
          {
            DirectoryRepresentative.Update(this, ldapitem);
          }
        }          
      }
    }

    private void SetupLdapTimer()
    {
      // Poll for updated directory contact information once per minute.
      ldapTimer = new System.Timers.Timer(TimeSpan.FromMinutes(1.0).TotalMilliseconds);
      ldapTimer.Elapsed += ldapTimer_Elapsed;
      // With AutoReset the timer keeps firing until disposed; no SynchronizingObject is set, so
      // Elapsed is raised on a thread-pool thread.
      ldapTimer.AutoReset = true;
      ldapTimer.Start();
    }

    /// <summary>
    /// Reads the current setting rather than the argument; turning LDAP off removes this favorite
    /// from the engine if it is a directory favorite, while contact favorites stay.
    /// </summary>
    private void OnLdapEnabledChanged(bool isLdapEnabled)
    {
      if (!EnabledSettings.IsLdapEnabled)
      {
        if (model.IsContact() == false)
        {
          VideoPhoneEngine.Instance.Favorites.RemoveFavorite(model);
        }
      }
    }

    /// <summary>
    /// Each subscribed favorite receives each directory contact; only the one whose distinguished
    /// name matches re-runs UpdateLDAP.
    /// </summary>
    public void OnLdapContactReceived(LdapContactVM directoryRepresentative)
    {
      if (directoryRepresentative.DistinguishedName == DistinguishedName)
      {
        UpdateLDAP(model);
      }
    }

    /// <summary>
    /// Detaches from the singleton events, which would otherwise keep this instance reachable, and
    /// disposes the timer.
    /// </summary>
    public override void Dispose()
    {
      base.Dispose();
      EnabledSettings.LdapEnabledChanged -= OnLdapEnabledChanged;
      CallListManager.Instance.LdapContacts.LdapContactReceived -= OnLdapContactReceived;

      if (ldapTimer != null)
      {
        ldapTimer.Elapsed -= ldapTimer_Elapsed;
        ldapTimer.Dispose();
      }
    }

    /// <summary>
    /// Once the cached entry has expired, the representative is reset to unavailable and queried
    /// again. Any answer delivered through OnLdapContactReceived then finds it unavailable, so
    /// UpdateLDAP refills it.
    /// </summary>
    private void ldapTimer_Elapsed(object sender, ElapsedEventArgs e)
    {
      if (DirectoryRepresentative.ExpirationDate < DateTimeOffset.Now)
      {
        DirectoryRepresentative.SetUnavailable(this, PublicID);
        DirectoryRepresentative.QueryLdap(DistinguishedName);
      }
    }

    internal override void Selected()
    {
      TelemetryManager.Instance.FavoritesUsage("Favorite Item Viewed");
    }
  }
}
