using System;
using System.Collections.Generic;

namespace gardaLia.Devices
{
    public unsafe partial class MFSpeakerManager
    {
        /// <summary>
        /// Lists the active render endpoints, in the order the system reports them.
        /// </summary>
        public override void Refresh()
        {
            var speakers = new List<Speaker>();
            int index = 0;
            foreach (IntPtr device in IMMDevice.EnumAudioEndpoints(MMEndpoint.eRender))
                speakers.Add(new MFSpeaker((IMMDevice*)device, index++));
            if (Speakers != null)
                foreach (Speaker old in Speakers)
                    (old as IDisposable)?.Dispose();
            Speakers = speakers;
        }
    }
}
