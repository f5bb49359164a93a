using System;

namespace gardaLia.Devices
{
    public unsafe partial class MFSpeaker
    {
        /// <summary>
        /// Takes over the endpoint; its ID and friendly name become DeviceID and DeviceName.
        /// </summary>
        public MFSpeaker(IMMDevice* device, int index)
        {
            IPropertyStore* store;
            char* id;
            SpeakerProcessingLock = new object();
            m_pDevice = device;
            m_speakerDeviceIndex = index;
            if (device->GetId(&id) >= 0)
            {
                m_speakerDeviceID = id;
                DeviceID = new string(id);
            }
            if (device->OpenPropertyStore(&store) >= 0)
            {
                m_pPS = store;
                DeviceName = store->GetFriendlyName();
            }
            m_audioRenderer = WinAudioRenderer.Create(device);
        }

        /// <summary>
        /// The packet is one 20 ms block of PCM in the renderer's format; it is dropped while stopped.
        /// </summary>
        public override void ReceiveAudioPacket(IntPtr packet)
        {
            using (ScopeLock sl = new ScopeLock(SpeakerProcessingLock))
            {
                if (m_audioRenderer != null && packet != IntPtr.Zero && WinAudioRenderer.IsStarted(m_audioRenderer))
                    WinAudioRenderer.Render(m_audioRenderer, (byte*)packet, GetAudioConfiguration().PacketBytes);
            }
            GC.KeepAlive(this);
        }
    }
}
