// Stand-in for HIDIOWINCS.DelcomHID, the vendor's USB HID library of the Delcom signal light (no
// registry serves it). Only the members USBLightControl calls. No light is present unless a test
// plugs one in (DelcomHID.Plugged); then it keeps the light's port state from the commands sent.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace HIDIOWINCS
{
    public class DelcomHID
    {
        /// <summary>Same sixteen-byte report layout as Common.USBLight.HidTxPacketStruct.</summary>
        public struct HidTxPacketStruct
        {
            public byte MajorCmd, MinorCmd, LSBData, MSBData, HidData0, HidData1, HidData2, HidData3;
            public byte ExtData0, ExtData1, ExtData2, ExtData3, ExtData4, ExtData5, ExtData6, ExtData7;
        }

        /// <summary>A light on the USB bus; port 1 pins are active low (a cleared pin lights its LED).</summary>
        public class Device
        {
            public uint Port = 1;
            public bool IsRHK;
            public byte Port1 = 0xFF;
            public byte FlashMask;
            /// <summary>A light that opens but fails every command.</summary>
            public bool RefusesCommands;
            public readonly List<Common.USBLight.HidTxPacketStruct> Received = new List<Common.USBLight.HidTxPacketStruct>();

            public byte Lit => (byte)(~Port1 & 0x07);
        }

        /// <summary>The light attached now, or null.</summary>
        public static Device Plugged;

        private Device _open;

        /// <summary>0 on success, non-zero when no device is found.</summary>
        public uint Open()
        {
            _open = Plugged;
            return _open == null ? 1u : 0u;
        }

        public void Close()
        {
            _open = null;
        }

        public void GetDeviceInfo(ref uint port, ref uint status, ref uint warning, ref uint eventStatus, ref uint absoluteLevel, ref bool isRhk)
        {
            if (_open == null)
                return;
            port = _open.Port;
            status = _open.Port1;
            isRhk = _open.IsRHK;
        }

        /// <summary>0 on success; fails when closed, when the device was unplugged or when it refuses commands.</summary>
        public uint SendCommand(HidTxPacketStruct packet)
        {
            if (_open == null || _open != Plugged || _open.RefusesCommands)
                return 1u;
            Common.USBLight.HidTxPacketStruct p = Unsafe.As<HidTxPacketStruct, Common.USBLight.HidTxPacketStruct>(ref packet);
            _open.Received.Add(p);
            if (p.MajorCmd == 101 && p.MinorCmd == 12)
                _open.Port1 = (byte)((_open.Port1 & ~p.LSBData) | p.MSBData);
            else if (p.MajorCmd == 101 && p.MinorCmd == 20)
                _open.FlashMask = (byte)((_open.FlashMask & ~p.LSBData) | p.MSBData);
            return 0u;
        }
    }
}
