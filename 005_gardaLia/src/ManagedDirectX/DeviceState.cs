#region Using directives

using Microsoft.Win32;
using System.Security.Permissions;

#endregion

namespace ManagedDirectX
{
    /// <summary>
    /// Presents the state of a DirectX device
    /// </summary>
    public enum DeviceState
    {
        /// <summary>
        /// The device is not available
        /// </summary>
        Unavailable = 0,
        /// <summary>
        /// The device is Available
        /// </summary>
        Available = 1,
        /// <summary>
        /// The device needs reset
        /// </summary>
        NeedsReset = 2,
        /// <summary>
        /// The device is lost
        /// </summary>
        DeviceLost = 3,
        /// <summary>
        /// Driver internal error
        /// </summary>
        DriverInternalError = 4,
        /// <summary>
        /// Any other internal error
        /// </summary>
        UnknownD3DError = 5,
    }
}
