/*
 * Maps a state-notify error code to display text through the engine lookup.
 */
namespace Common
{
    static public class StateNotifyError
    {
        static public string GetErrorString(uint errorCode)
        {
            string errorString = gardaLia.Engine.StateNotifyError.ErrorStringGet(errorCode);
            // A null lookup result is replaced with fixed text, so this never returns null.
            if (errorString == null)
            {
                errorString = "A StateNotify Error Occurred";
            }
            return errorString;
        }
    }
}
