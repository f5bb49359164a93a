/*
 * Drives a USB HID signal light through one shared device handle, keeping every piece of state in
 * static fields. Initialize creates the timers, opens the device, sends a start-up command, and
 * then replays any remembered message or flasher state. Every public setter calls Initialize
 * first, so a device that dropped out is reopened on the next call. Failed sends clear
 * gzInitialized, which is how that reopen is triggered. System.Timers callbacks run on pool
 * threads and produce the blinking, flashing and nudge patterns. Each of them fills its own
 * thread-static command buffer before sending. A flag read from the device at open selects the
 * flash color and switches several lights between red and blue.
 */
using HIDIOWINCS;
using System;
using System.Timers;

namespace Common.USBLight
{
    /// <summary>
    /// Static driver for one HID signal light; all state is shared process-wide, and each thread
    /// builds its commands in its own TxCmd buffer.
    /// </summary>
    public class USBLightControl
    {
        /// <summary>
        /// When false, Initialize returns false, so every public setter returns false without
        /// touching the device.
        /// </summary>
        public static bool DeviceEnabled = true;

        private static DelcomHID Delcom = new DelcomHID();

        /// <summary>
        /// Each thread, including every timer callback thread, gets its own copy; every sender
        /// assigns all four fields before calling SendCommand, so no command inherits another
        /// thread's bytes.
        /// </summary>
        [ThreadStatic]
        private static DelcomHID.HidTxPacketStruct TxCmd;

        /// <summary>
        /// Set only after the start-up command succeeds; any failed send clears it, so the next
        /// public call reopens the device.
        /// </summary>
        private static bool gzInitialized;

        /// <summary>
        /// Makes GetReturnResult return false only for the first failure after a successful
        /// initialization.
        /// </summary>
        private static bool gzFailureReported;

        /// <summary>
        /// One-shot timer: NudgeFlasher arms it for 5000 ms, and its handler disables it and ends
        /// the nudge.
        /// </summary>
        private static Timer gpNudgeTimer;

        /// <summary>
        /// Alternates red and blue every 130 ms during a nudge on devices with the flag set.
        /// </summary>
        private static Timer gpNudge2Timer;

        /// <summary>
        /// Relights the flash color every 5000 ms while the flasher is on.
        /// </summary>
        private static Timer gpFlashTimer;

        /// <summary>
        /// Every 10000 ms it re-sends the message LED state.
        /// </summary>
        private static Timer gpMessageTimer;

        /// <summary>
        /// Toggles the missed-call light every 500 ms.
        /// </summary>
        private static Timer gpMissedCallLedTimer;

        /// <summary>
        /// Remembered across reconnects, so Initialize can restart the flasher.
        /// </summary>
        private static bool gzFlasherOn;

        /// <summary>
        /// Serves both as the requested state and as the current blink phase of the missed-call
        /// light.
        /// </summary>
        private static bool gzMissedCallLedIsOn;

        /// <summary>
        /// Remembered across reconnects, and used to bring red back after other patterns turn it
        /// off.
        /// </summary>
        private static bool gzMessageLedIsOn;

        private static bool gzNudgeLedIsOn;

        /// <summary>
        /// Read from the device by GetDeviceInfo at open. When set, the flash color is green, the
        /// missed-call light is blue, and nudges alternate red and blue.
        /// </summary>
        private static bool gzIsRHKTechnologyHid;

        private static LightColor geFlashColor;

        /// <summary>
        /// Repeated calls are cheap: each timer is created once, and the device is opened only
        /// while gzInitialized is false.
        /// </summary>
        public static bool Initialize()
        {
            if (!DeviceEnabled)
            {
                return false;
            }

            // No interval is set here; NudgeFlasher sets 5000 ms before each start.
            if (gpNudgeTimer == null)
            {
                gpNudgeTimer = new Timer();
                gpNudgeTimer.Elapsed += gpNudgeTimer_Elapsed;
                gpNudgeTimer.Enabled = false;
            }

            if (gpNudge2Timer == null)
            {
                gpNudge2Timer = new Timer();
                gpNudge2Timer.Elapsed += gpNudge2Timer_Elapsed;
                gpNudge2Timer.Interval = 130;
                gpNudge2Timer.Enabled = false;
            }

            if (gpFlashTimer == null)
            {
                gpFlashTimer = new Timer();
                gpFlashTimer.Elapsed += gpFlashTimer_Elapsed;
                gpFlashTimer.Interval = 5000;
                gpFlashTimer.Enabled = false;
            }

            if (gpMissedCallLedTimer == null)
            {
                gpMissedCallLedTimer = new Timer();
                gpMissedCallLedTimer.Elapsed += gpMissedCallLedTimer_Elapsed;
                gpMissedCallLedTimer.Interval = 500;
                gpMissedCallLedTimer.Enabled = false;
            }

            //temp until we handle messages
            if (gpMessageTimer == null)
            {
                // The only timer enabled at creation. Its handler calls SetMessageLED and
                // therefore Initialize, so a failed device is retried every 10 seconds.
                gpMessageTimer = new Timer();
                gpMessageTimer.Elapsed += gpMessageTimer_Elapsed;
                gpMessageTimer.Interval = 10000;
                gpMessageTimer.Enabled = true;
            }

            if (!gzInitialized)
            {
                uint lnPort = 0;
                uint lnStatus = 0;
                uint lnWarning = 0;
                uint lnEventStatus = 0;
                uint lnAbsoluteLevel = 0;

                // A result of 0 from Open is treated as success; any other value leaves the light
                // uninitialized and Initialize returns false.
                if (Delcom.Open() == 0u)
                {
                    //check for rhk hid here and lnPort for blue led
                    Delcom.GetDeviceInfo(ref lnPort, ref lnStatus, ref lnWarning, ref lnEventStatus, ref lnAbsoluteLevel, ref gzIsRHKTechnologyHid);

                    if (gzIsRHKTechnologyHid)
                    {
                        geFlashColor = LightColor.Green;
                    }
                    else
                    {
                        geFlashColor = LightColor.Blue;
                    }

                    // The start-up command; only its success marks the device initialized and
                    // re-enables failure reporting.
                    TxCmd.MajorCmd = 101;
                    TxCmd.MinorCmd = 38;
                    TxCmd.LSBData = 1;
                    TxCmd.MSBData = 0;

                    if (SendCommand())
                    {
                        gzInitialized = true;
                        gzFailureReported = false;
                    }

                    // Clears every color, then restores the remembered message LED and flasher.
                    // The nested setters pass their own Initialize check because gzInitialized is
                    // already true.
                    TurnAllLightsOff();

                    if (gzInitialized && gzMessageLedIsOn)
                    {
                        SetMessageLED(true);
                    }

                    if (gzInitialized && gzFlasherOn)
                    {
                        SetFlasher(true);
                    }
                }
            }

            return gzInitialized;
        }

        /// <summary>
        /// Stops, unhooks and disposes each timer, turns the lights off and closes the device. It
        /// acts only while initialized, and a later Initialize recreates the timers.
        /// </summary>
        public static void Teardown()
        {
            if (gzInitialized)
            {
                if (gpNudgeTimer != null)
                {
                    gpNudgeTimer.Enabled = false;
                    gpNudgeTimer.Elapsed -= gpNudgeTimer_Elapsed;
                    gpNudgeTimer.Dispose();
                    gpNudgeTimer = null;
                }

                if (gpNudge2Timer != null)
                {
                    gpNudge2Timer.Enabled = false;
                    gpNudge2Timer.Elapsed -= gpNudge2Timer_Elapsed;
                    gpNudge2Timer.Dispose();
                    gpNudge2Timer = null;
                }

                if (gpFlashTimer != null)
                {
                    gpFlashTimer.Enabled = false;
                    gpFlashTimer.Elapsed -= gpFlashTimer_Elapsed;
                    gpFlashTimer.Dispose();
                    gpFlashTimer = null;
                }

                if (gpMissedCallLedTimer != null)
                {
                    gpMissedCallLedTimer.Enabled = false;
                    gpMissedCallLedTimer.Elapsed -= gpMissedCallLedTimer_Elapsed;
                    gpMissedCallLedTimer.Dispose();
                    gpMissedCallLedTimer = null;
                }

                //temp until we handle messages
                if (gpMessageTimer != null)
                {
                    gpMessageTimer.Enabled = false;
                    gpMessageTimer.Elapsed -= gpMessageTimer_Elapsed;
                    gpMessageTimer.Dispose();
                    gpMessageTimer = null;
                }

                TurnAllLightsOff();
                Delcom.Close();
                gzInitialized = false;
            }
        }

        /// <summary>
        /// Turning on lights the flash color at once, starts the 5-second relight timer and starts
        /// a nudge. Turning off stops both and restores red if the message LED is on.
        /// </summary>
        public static bool SetFlasher(bool izOn)
        {
            if (Initialize() == false)
            {
                return false;
            }

            gzFlasherOn = izOn;

            if (izOn)
            {
                //immediately turn on a green or blue light
                FlashLight(geFlashColor);

                gpFlashTimer.Enabled = true;

                //then start a nudge
                NudgeFlasher();
            }
            else
            {
                //turn off the nudge
                gpFlashTimer.Enabled = false;
                // Calls the nudge handler directly to reuse its shutdown steps: it stops the nudge
                // timers and turns the flash color off.
                gpNudgeTimer_Elapsed(null, null);

                if (gzMessageLedIsOn)
                {
                    TurnLightOn(LightColor.Red);
                }
            }

            return GetReturnResult();
        }

        /// <summary>
        /// Setters reach this only after Initialize succeeded, so it returns false only when a send
        /// in this call failed and no failure has been reported since the last successful start-up;
        /// later failures return true.
        /// </summary>
        private static bool GetReturnResult()
        {
            if (gzInitialized || gzFailureReported)
            {
                return true;
            }

            if (!gzFailureReported)
            {
                gzFailureReported = true;
            }

            return false;
        }

        /// <summary>
        /// On, it lights the missed-call color and starts the 500 ms blink. Off, it stops the blink
        /// and turns the color off, except that on devices without the flag red stays lit while the
        /// message LED is on.
        /// </summary>
        public static bool SetMissedCallLED(bool izOn)
        {
            if (Initialize() == false)
            {
                return false;
            }

            if (izOn)
            {
                if (gzIsRHKTechnologyHid)
                {
                    TurnLightOn(LightColor.Blue);
                }
                else
                {
                    TurnLightOn(LightColor.Red);
                }
                gzMissedCallLedIsOn = true;

                // The null checks cover a Teardown that disposed the timers while a call was in
                // progress.
                if (gpMissedCallLedTimer != null)
                {
                    gpMissedCallLedTimer.Enabled = true;
                }
            }
            else
            {
                if (gpMissedCallLedTimer != null)
                {
                    gpMissedCallLedTimer.Enabled = false;
                }
                gzMissedCallLedIsOn = false;

                if (gzIsRHKTechnologyHid)
                {
                    TurnLightOff(LightColor.Blue);
                }
                else
                {
                    if (gzMessageLedIsOn)
                    {
                        TurnLightOn(LightColor.Red);
                    }
                    else
                    {
                        TurnLightOff(LightColor.Red);
                    }
                }
            }

            return GetReturnResult();
        }

        public static bool SetMessageLED(bool izOn)
        {
            if (Initialize() == false)
            {
                return false;
            }

            if (izOn)
            {
                gzMessageLedIsOn = true;
                TurnLightOn(LightColor.Red);
            }
            else
            {
                gzMessageLedIsOn = false;
                TurnLightOff(LightColor.Red);
            }

            return GetReturnResult();
        }

        /// <summary>
        /// Lights the flash color and, on flagged devices, starts the red and blue alternation.
        /// Each call re-arms the 5000 ms nudge timer; setting Interval on a running
        /// System.Timers.Timer restarts its count.
        /// </summary>
        public static bool NudgeFlasher()
        {
            if (Initialize() == false)
            {
                return false;
            }

            //turn on light
            TxCmd.MajorCmd = 101;
            TxCmd.MinorCmd = 20;
            TxCmd.LSBData = 0;
            TxCmd.MSBData = (byte)geFlashColor;

            if (SendCommand())
            {
                if (gzIsRHKTechnologyHid)
                {
                    TxCmd.MajorCmd = 101;
                    TxCmd.MinorCmd = 12;
                    TxCmd.LSBData = (byte)geFlashColor;
                    TxCmd.MSBData = 0;

                    if (SendCommand())
                    {
                        TurnLightOn(LightColor.Red);
                        TurnLightOff(LightColor.Blue);
                    }
                }
            }

            if (gzIsRHKTechnologyHid)
            {
                gzNudgeLedIsOn = true;
                gpNudge2Timer.Enabled = true;
            }

            gpNudgeTimer.Interval = 5000;
            gpNudgeTimer.Enabled = true;

            return GetReturnResult();
        }

        /// <summary>
        /// Ends a nudge by turning the flash color off; on flagged devices it also stops the
        /// alternation, restores red for the message LED and clears blue.
        /// </summary>
        private static void gpNudgeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            gpNudgeTimer.Enabled = false;
            TurnLightOff(geFlashColor);

            if (gzIsRHKTechnologyHid)
            {
                gpNudge2Timer.Enabled = false;
                gzNudgeLedIsOn = false;
                if (gzMessageLedIsOn)
                {
                    TurnLightOn(LightColor.Red);
                }
                TurnLightOff(LightColor.Blue);
            }
        }

        /// <summary>
        /// Each 130 ms tick swaps between red on with blue off and red off with blue on, using
        /// gzNudgeLedIsOn as the phase.
        /// </summary>
        private static void gpNudge2Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (gzNudgeLedIsOn)
            {
                TurnLightOff(LightColor.Red);
                TurnLightOn(LightColor.Blue);
                gzNudgeLedIsOn = false;
            }
            else
            {
                TurnLightOn(LightColor.Red);
                TurnLightOff(LightColor.Blue);
                gzNudgeLedIsOn = true;
            }
        }

        private static void gpFlashTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            TurnLightOn(geFlashColor);
        }

        /// <summary>
        /// Re-sends the stored state, which reasserts the LED after a device reset and retries
        /// Initialize when the device is down.
        /// </summary>
        private static void gpMessageTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            SetMessageLED(gzMessageLedIsOn);
        }

        /// <summary>
        /// Flips the phase each tick. On devices without the flag, red is not relit while the flash
        /// timer runs.
        /// </summary>
        private static void gpMissedCallLedTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (gzMissedCallLedIsOn)
            {
                if (gzIsRHKTechnologyHid)
                {
                    TurnLightOff(LightColor.Blue);
                }
                else
                {
                    TurnLightOff(LightColor.Red);
                }
                gzMissedCallLedIsOn = false;
            }
            else
            {
                if (gzIsRHKTechnologyHid)
                {
                    TurnLightOn(LightColor.Blue);
                }
                else
                {
                    if (!gpFlashTimer.Enabled)
                    {
                        //red would just look like the message led inbetween flashes
                        TurnLightOn(LightColor.Red);
                    }
                }
                gzMissedCallLedIsOn = true;
            }
        }

        /// <summary>
        /// Sends the same two commands as TurnLightOff but with the data bytes in the opposite
        /// fields; the second command goes only if the first succeeded.
        /// </summary>
        private static void FlashLight(LightColor ieColor)
        {
            //turn on light
            TxCmd.MajorCmd = 101;
            TxCmd.MinorCmd = 20;
            TxCmd.LSBData = 0;
            TxCmd.MSBData = (byte)ieColor;

            if (SendCommand())
            {
                TxCmd.MajorCmd = 101;
                TxCmd.MinorCmd = 12;
                TxCmd.LSBData = (byte)ieColor;
                TxCmd.MSBData = 0;

                SendCommand();
            }
        }

        /// <summary>
        /// A single command, with minor code 12 and the color in the low data byte.
        /// </summary>
        private static void TurnLightOn(LightColor ieColor)
        {
            TxCmd.MajorCmd = 101;
            TxCmd.MinorCmd = 12;
            TxCmd.LSBData = (byte)ieColor;
            TxCmd.MSBData = 0;

            SendCommand();
        }

        /// <summary>
        /// Minor code 20 with the color in the low byte, then, only if that succeeded, minor code
        /// 12 with the color in the high byte.
        /// </summary>
        private static void TurnLightOff(LightColor ieColor)
        {
            TxCmd.MajorCmd = 101;
            TxCmd.MinorCmd = 20;
            TxCmd.LSBData = (byte)ieColor;
            TxCmd.MSBData = 0;

            if (SendCommand())
            {
                TxCmd.MajorCmd = 101;
                TxCmd.MinorCmd = 12;
                TxCmd.LSBData = 0;
                TxCmd.MSBData = (byte)ieColor;

                SendCommand();
            }
        }

        /// <summary>
        /// Sends the turn-off sequence once for each defined LightColor value.
        /// </summary>
        private static void TurnAllLightsOff()
        {
            foreach (object x in Enum.GetValues(typeof(LightColor)))
            {
                TurnLightOff((LightColor)x);
            }
        }

        /// <summary>
        /// Every device write goes through here, so any failure clears gzInitialized and forces the
        /// next public call to reopen the device.
        /// </summary>
        private static bool SendCommand()
        {
            bool lzReturn = Delcom.SendCommand(TxCmd) == 0u;

            if (!lzReturn)
            {
                gzInitialized = false;
            }

            return lzReturn;
        }
    }
}
