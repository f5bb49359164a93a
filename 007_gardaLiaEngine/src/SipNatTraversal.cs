/*
 * Four NAT traversal modes numbered 0 to 3; zero means Disabled.
 */
namespace gardaLia.Engine
{
public enum SipNatTraversal
{
Disabled = 0,
EnabledNoTurn = 1,
EnabledMayUseTurn = 2,
Tunneling = 3,
}
}
#pragma warning disable 1591
#pragma warning restore 1591
