using System;

namespace gardaLia.Engine.Service.Core
{
    // Named by the using directives of VideoPhoneEngine, ContactManager and BlockListManager.
    internal static class CoreNamespace { }
}

namespace gardaLia.Engine.Managers
{
    // Named by a using directive of the program's SignMail logic.
    internal static class ManagersNamespace { }
}

namespace gardaLia.Engine.Calling
{
    // Named by a using directive of the program's call history view model.
    internal static class CallingNamespace { }
}

namespace gardaLia.Engine
{
    /// <summary>The two greeting video addresses of a SignMail greeting.</summary>
    public class SignMailGreetingInfoItem
    {
        public string Url1 { get; set; }
        public string Url2 { get; set; }
    }

    /// <summary>The playback or record request the engine hands to the video window.</summary>
    public class VideoSettings
    {
    }
}
