/*
 * Maps a core error code to display text through the engine lookup.
 */
namespace Common
{
    static public class CoreError
    {
        static public string GetErrorString(uint errorCode)
        {
            string errorString = gardaLia.Engine.CoreError.ErrorStringGet(errorCode);
            // A null lookup result is replaced with fixed text, so this never returns null.
            if (errorString == null)
            {
                errorString = "A Core Error Occurred";
            }
            return errorString;
        }
    }
}
