/*
 * Rebuilds the Microphones list from the capture endpoints that EnumAudioEndpoints returns. It
 * reads each endpoint's ID and friendly name and keeps no endpoint interface.
 */
using System;
using System.Collections.Generic;

namespace gardaLia.Devices
{
    public unsafe partial class MFMicrophoneManager
    {
        /// <summary>
        /// Lists the active capture endpoints by friendly name and endpoint ID.
        /// </summary>
        public override void Refresh()
        {
            var microphones = new List<Microphone>();
            foreach (IntPtr p in IMMDevice.EnumAudioEndpoints(MMEndpoint.eCapture))
            {
                IMMDevice* device = (IMMDevice*)p;
                IPropertyStore* store;
                char* id;
                string name = null, deviceID = null;
                // If GetId fails, deviceID stays null; if the property store fails, name stays
                // null. The microphone is added either way.
                if (device->GetId(&id) >= 0)
                {
                    deviceID = new string(id);
                    // GetId allocates the string with COM task memory, so the string is copied
                    // into a managed string and freed at once.
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem((IntPtr)id);
                }
                if (device->OpenPropertyStore(&store) >= 0)
                {
                    name = store->GetFriendlyName();
                    store->Release();
                }
                // Each endpoint is released once it has been read, so the list holds only strings.
                device->Release();
                microphones.Add(new Microphone(name, deviceID));
            }
            Microphones = microphones;
        }
    }
}
