/*
 * Maps a message error code to display text through the engine lookup.
 */
namespace Common
{
    static public class MessageError
    {
        static public string GetErrorString(uint errorCode)
        {
            string errorString = gardaLia.Engine.MessageError.ErrorStringGet(errorCode);
            // A null lookup result is replaced with fixed text, so this never returns null.
            if (errorString == null)
            {
                errorString = "A Message Error Occurred";
            }
            return errorString;
        }
    }
}
