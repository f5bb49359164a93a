/*
 * Speed modes with three values, 0 to 2, each with one alias.
 */
namespace gardaLia.Engine
{
public enum AutoSpeed
{
Legacy = 0,
Limited = 1,
Auto = 2,
Off = Legacy,
HD3600 = Limited,
HD7200 = Auto,
}
}
#pragma warning restore 1591
