using System;
using System.Diagnostics;
using gardaLia.Engine;

namespace gardaLia
{
    /// <summary>
    /// Trace listener that hands failed assertions to a callback. Setting Instance installs it in
    /// the trace listeners (and removes the one before).
    /// </summary>
    public class CallbackLogger : TraceListener
    {
        private static CallbackLogger _instance;
        private readonly Action<string> assertCallback;

        public CallbackLogger(Action<string> assertCallback)
        {
            this.assertCallback = assertCallback;
        }

        public static CallbackLogger Instance
        {
            get { return _instance; }
            set
            {
                if (_instance != null)
                    System.Diagnostics.Trace.Listeners.Remove(_instance);
                _instance = value;
                if (value != null)
                    System.Diagnostics.Trace.Listeners.Add(value);
            }
        }

        public override void Fail(string message, string detailMessage)
        {
            assertCallback?.Invoke(string.IsNullOrEmpty(detailMessage) ? message : message + " " + detailMessage);
        }

        public override void Write(string message) { }

        public override void WriteLine(string message) { }
    }

    /// <summary>
    /// Reports a failed assertion to the remote log, with the stack where it failed.
    /// </summary>
    public static class AssertMessage
    {
        public static void SendAssertMessage(string message)
        {
            string text = "Assert: " + message + Environment.NewLine + new StackTrace(2, false);
            Logger.TraceError(text);
            try
            {
                CoreService.RemoteLogEventSend(text);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("AssertMessage: " + ex.Message);
            }
        }
    }
}
