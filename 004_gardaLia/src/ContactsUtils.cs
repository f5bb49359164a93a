using Common;
using gardaLia.Engine;
using gardaLia.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace gardaLia
{

    /// <summary>
    /// Our interface item is just what we want. but now our interface items are can be reordered
    /// and the comparer uses it's index order in the control to sort it's items. 
    /// We need to manually sort our list before updating the interface items.
    /// </summary>
    public class CallListItemCallTimeComparer : IComparer<CallListItem>, IComparer<ViewModels.Phonebook.CallListItemVM>
    {
        public int Compare(CallListItem x, CallListItem y)
        {
            // Arguments are swapped to sort newest first.
            return y.CallTime.CompareTo(x.CallTime);
        }

        public int Compare(ViewModels.Phonebook.CallListItemVM x, ViewModels.Phonebook.CallListItemVM y)
        {
            return y.CallTime.CompareTo(x.CallTime);
        }
    }
    
    public class MessageListItemTimeComparer : IComparer<MessageListItem>
    {
        public int Compare(MessageListItem x, MessageListItem y)
        {
            return y.Time.CompareTo(x.Time);
        }
    }
}

namespace gardaLia
{
    public static class ImageUtilities
    {
        #region Unmanaged functions
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);
        #endregion

        #region Image Loading
        /// <summary>
        /// The cache has no eviction. A key whose load failed keeps its null entry and is never
        /// retried.
        /// </summary>
        public static Dictionary<string, ImageSource> _cachedImages = new Dictionary<string, ImageSource>();


        private static ImageSource LoadImageFromKey(string imageKey)
        {
            // A null key falls back to the "SettingsAccounts" image; that key's own result is
            // cached too.
            if (imageKey == null)
            {
                return ImageSourceFromResourceKey("SettingsAccounts");
            }
            try
            {
                // A key without an extension is treated as a PNG under /Images.
                string imageFile = imageKey.Contains(".") ? imageKey : (imageKey + ".png");
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.UriSource = new Uri("pack://application:,,,/Images/" + imageFile);
                bitmapImage.EndInit();
                return bitmapImage;
            }
            catch(Exception e)
            {
                AppUtils.DebugOutput(e.ToString());
                return null;
            }
        }

        public static ImageSource ImageSourceFromResourceKey(string imageKey)
        {
            if (imageKey == null)
            {
                return LoadImageFromKey(imageKey);
            }
            if(!_cachedImages.ContainsKey(imageKey))
            {
                _cachedImages[imageKey] = LoadImageFromKey(imageKey);
            }
            return _cachedImages[imageKey];
        }
        #endregion
    }
}

namespace gardaLia
{
    class LoginHelpers
    {
        /// <summary>
        /// Marker value for both missing users and no saved password. A stored name equal to it
        /// would end the user scan early.
        /// </summary>
        public const string INVALID = "I_N_V_A_L_I_D";

        /// <summary>
        /// Users are stored as User_1..User_n with no gaps, so the scan stops at the first missing
        /// index. A return of 0 means not found.
        /// </summary>
        public static int GetUserNumber(string name)
        {
            //must be at least 1
            int count = 1;
            string userName = GetUserName(count);

            //loop until at the end
            while (userName != INVALID)
            {
                //we found the user
                if (userName == name)
                {
                    return count;
                }

                count++;
                userName = GetUserName(count);
            }

            //we didnt find the user
            return 0;
        }

        public static void InvalidatePassword(string userName)
        {
            int userNum = GetUserNumber(userName);

            //only a saved user can have its password invalidated
            if (userNum > 0)
            {
                PropertyManager.SetPropertyValue(string.Format("Password_{0}", userNum), INVALID);
            }
        }

        //Update password with the user's current password
        public static void UpdatePassword(User user)
        {
            //try to get the user. 
            int userNum = GetUserNumber(user.Username);

            //we haven't found the user, but RememberMe is checked if the user count is 0
            //we shound create and add the new user
            if (userNum < 1 && RememberMe)
            {
                AddUser(user);
                userNum = GetUserNumber(user.Username);
            }

            //if we dont have a valid user number or no password was given
            if (userNum < 1 || string.IsNullOrEmpty(user.Password))
            {
                //set the password to the PIN.
                user.Password = CoreService.Pin;
            }

            //Get the password for the user number
            string userPassword = GetPassword(userNum);

            //if the saved user password is valid and different 
            if ((userPassword != user.Password) &&
                (userPassword != INVALID) &&
                (string.IsNullOrEmpty(userPassword) == false))
            {
                //encypt new password
                PropertyManager.SetPropertyValue(string.Format("Password_{0}", userNum), user.Password.Encrypt(user.Username));
            }
        }

        public static void AddOrUpdateUser(User user)
        {
            List<User> userList = GetUsers();

            User existingUser = userList.FirstOrDefault(u => u.Username == user.Username);
            if (existingUser == null)
            {
                userList.Add(user);
            }
            else
            {
                existingUser.Password = user.Password;
            }

            // Sorting uses User's IComparable, and that order decides the slot numbers.
            userList.Sort();

            //we probably dont need the dictionary, but keeping it for no reason yet.
            //we will still loop it to create the Dictionary and save it into property
            Dictionary<string, User> userDict = new Dictionary<string, User>();

            //update the list
            foreach (User usr in userList)
            {
                // The dictionary drops duplicate usernames; the last one in sorted order wins.
                userDict[usr.Username] = usr;
            }

            SetUsers(userDict);
        }

        public static void AddUser(User user)
{
            //user already exist, update password
            if (GetUserNumber(user.Username) > 0)
            {
                UpdatePassword(user);
                return;
            }

            //Get the list of user from save
            List<User> userList = GetUsers();
            userList.Add(user);
            userList.Sort();

            //we probably dont need the dictionary, but keeping it for no reason yet.
            //we will still loop it to create the Dictionary and save it into property
            Dictionary<string, User> userDict = new Dictionary<string, User>();

            //update the list
            foreach (User usr in userList)
            {
                userDict[usr.Username] = usr;
            }

            //save it
            SetUsers(userDict);
        }

        public static List<User> GetUsers()
        {
            //must be at least 1
            int count = 1;
            string userName = GetUserName(count);

            //create new list
            List<User> userList = new List<User>();

            //loop until at the end
            while (userName != INVALID)
            {
                User user = new User(userName, GetPassword(count));

                userList.Add(user);

                count++;
                userName = GetUserName(count);
            }

            return userList;
        }

        /// <summary>
        /// created customize key(User_n and Password_n) to be inserted instead of generic keys(Key_n)
        /// so it can be parsed easily in the future
        /// </summary>
        public static void SetUsers(Dictionary<string, User> users)
        {
            // Slots start at 1, matching GetUserName. Slots beyond the new count are not removed,
            // so shrinking the list would leave stale entries.
            int count = 0;
            foreach (User user in users.Values)
            {
                count++;

                PropertyManager.SetPropertyValue(string.Format("User_{0}", count), user.Username);
                PropertyManager.SetPropertyValue(string.Format("Password_{0}", count), GenerateEncryptedPassword(user));
            }
        }

        private  static string GenerateEncryptedPassword(User user)
        {
            // An INVALID or empty password is stored as the plain marker, not encrypted.
            if (user.Password == LoginHelpers.INVALID || string.IsNullOrEmpty(user.Password))
                return LoginHelpers.INVALID;
            else
                return user.Password.Encrypt(user.Username);
        }

        private static string GetUserName(int userNumber)
        {
            return PropertyManager.GetPropertyString(string.Format("User_{0}", userNumber), INVALID);
        }

        private static string GetPassword(int userNumber)
        {
            // The username is the decryption key, so a name and its password must stay in the same
            // slot number.
            return PropertyManager.GetPropertyString(string.Format("Password_{0}", userNumber), LoginHelpers.INVALID).Decrypt(LoginHelpers.GetUserName(userNumber));
        }

        public static bool RememberMe
        {
            get
            {
                string value = PropertyManager.GetPropertyString("RememberMe", "True");
                // The setting defaults to "True" when it is missing; any other stored text reads
                // as false.
                return value == "True";
            }
            set { PropertyManager.SetPropertyValue("RememberMe", value ? "True" : "False"); }
        }

        public static string LastUser
        {
            get { return PropertyManager.GetPropertyString("LastUser", string.Empty); }
            set { PropertyManager.SetPropertyValue("LastUser", value); }
        }

        internal static string LastUserPassword
        {
            get
            {
                // Get user's current password
                if (string.IsNullOrWhiteSpace(LastUser))
                    return string.Empty;
                else
                    return GetUsers().Where(u => u.Username == LastUser).Select(u => u.Password).FirstOrDefault();
            }
        }

        private static string failedUserLogin = "";
        public static string FailedUserLogin
        {
            get { return LoginHelpers.failedUserLogin; }
            set { LoginHelpers.failedUserLogin = value; }
        }

        internal static string RestartUserID
        {
            get { return PropertyManager.GetPropertyString("RestartUserID", string.Empty); }
            set { PropertyManager.SetPropertyValue("RestartUserID", value); }
        }

        public static string RestartPassword
        {
            get { return PropertyManager.GetPropertyString("RestartPassword", string.Empty); }
            set
            {
                PropertyManager.SetPropertyValue("RestartPassword", value);
            }
        }

        public static bool UpdateAvailable { get { return UpdateModel.UpdateIsAvailable; } }

        public static void ClearUserPasswordProperties()
        {
            int count = 1;
            // Removes slots up to the first gap; anything after a gap is left in place.
            while (LoginHelpers.INVALID != GetUserName(count))
            {
                PropertyManager.RemoveProperty(string.Format("User_{0}", count));
                PropertyManager.RemoveProperty(string.Format("Password_{0}", count));
                count++;
            }
            PropertyManager.RemoveProperty("LastUser");
            PropertyManager.RemoveProperty("RememberMe");
            PropertyManager.RemoveProperty("RestartPassword");
        }

        public static void InitializeUpdateModel()
        {
            UpdateModel.Initialize();
        }

        public static void Save()
        {
            PropertyManager.ForceSave();
        }

        public static void PropertyInitialize()
        {
            PropertyManager.Initialize(UpdateModel.CurrentVersion);
        }
       
       
    }
}
