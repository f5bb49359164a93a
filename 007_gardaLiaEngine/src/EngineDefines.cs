/// <summary>
/// Holds the SIP listening port as a writable static field, 5060 unless reassigned.
/// </summary>
public class EngineDefines
{
	public static int SipListeningPort = 5060;
}
