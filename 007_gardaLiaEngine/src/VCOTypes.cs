namespace gardaLia.Engine
{
/// <summary>
/// Zero means no VCO line, so a default value disables VCO.
/// </summary>
public enum VCOTypes
{
None = 0,
OneLine = 1,
TwoLine = 2,
Disabled = None,
Enabled = OneLine,
CallbackOnly = TwoLine,
NO_VCO = None,
FULL_VCO = OneLine,
TWO_LINE_VCO = TwoLine,
}
}
