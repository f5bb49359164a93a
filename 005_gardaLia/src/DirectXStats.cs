#undef DEBUG
#region Using directives

using ManagedDirectX;
using System.Collections.Generic;
using Microsoft.Windows.SystemQueries;

#endregion

/// <summary>
/// This class holds DirectX adapter and monitor statistics.
/// </summary>
public class DirectXStats
{
    /// <summary>
    /// Number of adapters that has monitor
    /// </summary>
    public int AdapterCount;

    /// <summary>
    /// All monitors
    /// </summary>
    public List<MonitorInformation> Monitors;
}
