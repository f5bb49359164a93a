/*
 * Connects the engine's state-notify service to the app. Initialize subscribes four static
 * handlers and Shutdown removes them, so notifications reach this class only between those two
 * calls. Incoming notifications become follow-up core-service requests (account info, call lists,
 * agreement status, ring-group invite info), a shutdown message or restart, a profile-photo
 * restore, or this class's own static events. Views subscribe to those events. Because every
 * member is static, one set of subscribers is shared by the whole app.
 */
using System;
using System.Windows;
using System.Diagnostics;
using System.Net.Http;

namespace gardaLia
{
    public class StateNotifyServiceModel
    {
        /// <summary>
        /// Each event is null while it has no subscribers, so every raise below checks for null
        /// first.
        /// </summary>
        static public event Action AnnounceCallCIR;
        static public event Action DisplayPromoPSMG;
        static public event Action DisplayPromoContactPhotos;
        static public event Action DisplayPromoShareText;
        /// <summary>
        /// Raised with the responseValue of a CallListItemEdit notification, passed on unchanged.
        /// </summary>
        static public event Action<string> CallListItemEdited;

        public static void Initialize()
        {
            Engine.Logger.Trace("StateNotifyServiceModel.Initialize()");

            // Shutdown removes each of these with an equal delegate. Delegates made from the same
            // static method compare equal, so the new instances built there detach these ones.
            Engine.StateNotifyService.EventReceived += new Engine.StateNotifyServiceResponseEvent(StateNotifyService_EventReceived);
            Engine.StateNotifyService.UserAccountInfoSettingChanged += new Engine.StateNotifyServiceEvent(StateNotifyService_UserAccountInfoSettingChanged);
            Engine.StateNotifyService.UserNotification += new Engine.StateNotifyServiceUserNotificationEvent(StateNotifyService_UserNotification);
            Engine.StateNotifyService.CallListChanged += new Engine.StateNotifyServiceCallListEvent(StateNotifyService_CallListChanged);
        }

        /// <summary>
        /// The changed list is re-requested only when CoreServicesModel already holds account info.
        /// The size of the request comes from the quota for that list type.
        /// </summary>
        private static void StateNotifyService_CallListChanged(Engine.CallListType callListType)
        {
            if (CoreServicesModel.UserAccountInfo != null)
            {
                Engine.CoreService.GetCallList(callListType, CoreServicesModel.GetCallListTypeQuota(callListType));
            }
        }

        private static void StateNotifyService_UserAccountInfoSettingChanged()
        {
            // Any settings change re-requests the full account info instead of applying the single
            // change.
            Engine.CoreService.GetUserAccountInfo();
        }

        /// <summary>
        /// A null or empty value skips the switch. Known values with no action end in a plain
        /// break, which keeps them out of the default error log. Unknown values are logged as
        /// errors.
        /// </summary>
        public static void StateNotifyService_UserNotification(string responseValue)
        {
            if (!String.IsNullOrEmpty(responseValue))
            {
                Common.AppUtils.DebugOutput(string.Format("Processing responseValue \"{0}\"", responseValue));
                switch (responseValue)
                {
                    case "NotDismissibleCallCIR":
                        break;
                    case "TurnOffNotDismissibleCallCIR":
                        break;
                    case "DismissibleCallCIR":
                        if (AnnounceCallCIR != null)
                            AnnounceCallCIR();
                        break;
                    case "PromoPhotosOnContacts":
                        if (DisplayPromoContactPhotos != null)
                            DisplayPromoContactPhotos();
                        break;
                    case "PromoDisplayPSMG":
                        if (DisplayPromoPSMG != null)
                            DisplayPromoPSMG();
                        break;
                    case "PromoShareText":
                        if (DisplayPromoShareText != null)
                            DisplayPromoShareText();
                        break;
                    case "PromoWebDial":
                        break;
                    case "PromoAnnounce":
                        break;
                    default:
                        Engine.Logger.TraceError(String.Format("*UNKNOWN* responseValue \"{0}\"", responseValue));
                        break;
                }
            }
            // Runs after every notification, including empty and unknown ones, so account info is
            // refreshed each time.
            Engine.CoreService.GetUserAccountInfo();
        }
        /// <summary>
        /// Dispatches on responseEnum alone. Only the CallListItemEdit case uses responseValue.
        /// </summary>
        static void StateNotifyService_EventReceived(Engine.StateNotifyResponseEnum responseEnum, string responseValue)
        {
            Common.AppUtils.DebugOutput(String.Format("Start - StateNotifyResponseEnum:   {0}", responseEnum.ToString()));

            switch (responseEnum)
            {
                case Engine.StateNotifyResponseEnum.UserDisassociated:
                    Common.AppUtils.DebugOutput("UserDisassociated");
                    break;
                
                case Engine.StateNotifyResponseEnum.ServerShutDown:
                    // In debug mode a server shutdown restarts the app with auto-login instead of
                    // telling the user.
                    if (Engine.PropertyManager.IsDebugMode)
                    {
                        App.Current.RestartWithAutoLogin();
                    }
                    else
                    {
                        // Caption and message are looked up through the localization table, then
                        // shown together through NavigationPresenter.
                        string shutdownCaption = Views.Localization.Localize.GetString(Views.Localization.LocalizationNames.H1_STATENOTIFYSERVICEMODEL_SHUTDOWN_CAPTION);
                        string shutdownMsg = Views.Localization.Localize.GetString(Views.Localization.LocalizationNames.H1_STATENOTIFYSERVICEMODEL_SHUTDOWN_MSG);
                        NavigationPresenter.ShowMessage(shutdownMsg, shutdownCaption);
                    }
                    break;

                // Both an agreement update and an ACD routing change are handled by re-requesting
                // the agreement status.
                case Engine.StateNotifyResponseEnum.AgreementUpdated:
                case Engine.StateNotifyResponseEnum.ACDRoutingChanged:
                    Engine.CoreService.GetAgreementStatus();
                    break;

                case Engine.StateNotifyResponseEnum.CallListItemAdd:
                    Common.AppUtils.DebugOutput("CallListItemAdd");
                    break;

                case Engine.StateNotifyResponseEnum.CallListItemEdit:
                    Common.AppUtils.DebugOutput("CallListItemEdit");
                    if (CallListItemEdited != null)
                         CallListItemEdited(responseValue);
                    break;

                case Engine.StateNotifyResponseEnum.CallListItemRemove:
                    Common.AppUtils.DebugOutput("CallListItemRemove");
                    break;

                // The notification carries no invite details here, so CoreServicesModel fetches
                // them.
                case Engine.StateNotifyResponseEnum.RingGroupInvite:
                    Common.AppUtils.DebugOutput("RingGroupInvite");
                    CoreServicesModel.RingGroupInviteInfoGet();
                    break;

                case Engine.StateNotifyResponseEnum.BackToDefaultProfilePhoto:
                    Managers.ContactPhotoManager.Instance.RestoreProfilePhoto();
                    break;

                // These values are listed explicitly so they do nothing and skip the default
                // case's debug output.
                case Engine.StateNotifyResponseEnum.UserAssociated:
                case Engine.StateNotifyResponseEnum.RingGroupCreated:
                case Engine.StateNotifyResponseEnum.RingGroupRemoved:
                    break;

                default:
                    Common.AppUtils.DebugOutput(String.Format("default: NO-OP - {0}", responseEnum.ToString()));
                    break;
            }
        }

        /// <summary>
        /// Builds fresh delegates from the same static methods. Because they equal the ones added
        /// in Initialize, -= removes them, and removing a handler that was never added has no
        /// effect.
        /// </summary>
        public static void Shutdown()
        {
            Engine.StateNotifyService.EventReceived -= new Engine.StateNotifyServiceResponseEvent(StateNotifyService_EventReceived);
            Engine.StateNotifyService.UserAccountInfoSettingChanged -= new Engine.StateNotifyServiceEvent(StateNotifyService_UserAccountInfoSettingChanged);
            Engine.StateNotifyService.UserNotification -= new Engine.StateNotifyServiceUserNotificationEvent(StateNotifyService_UserNotification);
            Engine.StateNotifyService.CallListChanged -= new Engine.StateNotifyServiceCallListEvent(StateNotifyService_CallListChanged);
        }

        public delegate void PasswordChanged(string phoneNumber, string newPassword);
    }
}
