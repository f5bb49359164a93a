using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace gardaLia.Engine
{
    // Error text for the codes of the core, message and state-notify services: the name of the
    // code in words, kept in the class's dictionary once looked up; null for an unknown code.
    internal static class ErrorText
    {
        internal static string Lookup<TEnum>(Dictionary<uint, string> cache, uint code) where TEnum : struct, Enum
        {
            lock (cache)
            {
                string text;
                if (cache.TryGetValue(code, out text))
                    return text;
                if (!Enum.IsDefined(typeof(TEnum), (int)code))
                    return null;
                string name = Enum.GetName(typeof(TEnum), (int)code);
                text = Regex.Replace(name, "(?<=[a-z])(?=[A-Z])", " ");
                text = text.Substring(0, 1) + text.Substring(1).ToLowerInvariant();
                cache[code] = text;
                return text;
            }
        }
    }

    public partial class CoreError
    {
        public static string ErrorStringGet(uint errorCode) { return ErrorText.Lookup<CoreErrorEnum>(_coreErrors, errorCode); }
    }

    public partial class MessageError
    {
        public static string ErrorStringGet(uint errorCode) { return ErrorText.Lookup<MessageErrorEnum>(_messageErrors, errorCode); }
    }

    public partial class StateNotifyError
    {
        public static string ErrorStringGet(uint errorCode) { return ErrorText.Lookup<StateNotifyResponseErrorEnum>(_stateNotifyErrors, errorCode); }
    }
}
