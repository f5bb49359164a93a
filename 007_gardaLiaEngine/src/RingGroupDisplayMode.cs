/*
 * Ring-group display modes; Disabled and None share -1, so the default value is Hidden.
 */
using System.ComponentModel;
namespace gardaLia.Engine
{
public enum RingGroupDisplayMode
{
Disabled = -1,
Hidden = 0,
ReadOnly = 1,
ReadWrite = 2,
None = Disabled,
Conference = 3,
}
}
#pragma warning disable 1591
#pragma warning restore 1591
