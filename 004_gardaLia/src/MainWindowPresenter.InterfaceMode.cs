using System;
using gardaLia.Engine;

namespace gardaLia
{
    public static partial class MainWindowPresenter
    {
        /// <summary>
        /// The main window can show the account's interface mode: any mode the program knows,
        /// but not Unknown.
        /// </summary>
        internal static bool IsInterfaceModeSupported
        {
            get
            {
                InterfaceMode mode = PropertyManager.UserInterfaceMode.Value;
                return mode != InterfaceMode.Unknown && Enum.IsDefined(typeof(InterfaceMode), mode);
            }
        }
    }
}
