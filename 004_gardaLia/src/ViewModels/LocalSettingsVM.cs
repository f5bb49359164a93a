/*
 * View model with no state or behavior beyond its base class.
 */
namespace gardaLia.ViewModels
{
    public class LocalSettingsVM : Common.ViewModels.ViewModelBase
    {
        #region Constructor
        public LocalSettingsVM()
        {
        }
        #endregion
    }
}
