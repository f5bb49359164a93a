/*
 * Collects a hardware and OS snapshot through WMI queries, DirectXStats and the WPF render tier,
 * then compares it with the copy in the user settings. It sends and saves the snapshot only when
 * there is no saved copy or a compared field differs. Each collector catches its own exceptions
 * and writes the exception text into one field, so a failed query shows up as changed data rather
 * than stopping the run. Afterwards the saved snapshot, new or previous, feeds the DeviceModel
 * property, built from processor name, RAM and video adapter descriptions.
 */
using gardaLia.DataModels.Logging;
using gardaLia.Engine;
using Common.Settings;
using System;
using System.Linq;
using System.Management;

namespace gardaLia.Logic.Logging
{
    public class MachineDataLogic : JsonLogger
    {
        public static void LogMachineData()
        {
            // Read before collecting, so the comparison uses the last saved snapshot and not the
            // new one.
            var previousData = TordelorSettings.Settings.MachineData;
            var newData = new MachineData();

            // Basic data
            newData.MachineName = Environment.MachineName;

            // OS data
            setOSInfo(newData);

            // Processor data
            setProcessorInfo(newData);

            // RAM data
            setRAMInfo(newData);
            
            // Page File Size
            newData.PageFileSize = Environment.SystemPageSize.ToString();

            // Render Tier
            newData.RenderCapabilityTier = RenderTierLogic.GetRenderTier();

            // Screen data
            setScreenInfo(newData);

            // Video Controller data
            setVideoControllerInfo(newData);

            // Post the new data and save it if...
            if (previousData == null || // We have no existing values saved
                hasDataChanged(previousData, newData)) // The user has changed machines, installed a hotfix, etc
            {
                // Saved only after sending; when nothing changed, the previous snapshot stays in
                // settings.
                SerializeAndSend(newData);
                TordelorSettings.Settings.MachineData = newData;
                TordelorSettings.SaveSettings();
            }

            // Update value for the "DeviceModel" value used by Logging
            var deviceModel = TordelorSettings.Settings.MachineData;
            // For a fresh snapshot the list is assigned before any query runs, even if that query
            // fails. Example: processor name P, 16 GB of RAM and adapters A and B give "P - 16 GB
            // - A,B".
            var vidCards = string.Join(",", deviceModel.VideoControllers.Select(x => x.Description));
            // Sent on every run, even when the snapshot itself was not resent.
            PropertyManager.DeviceModel.Value = $"{deviceModel.ProcessorName} - {deviceModel.RAM} - {vidCards}";
            PropertyManager.DeviceModel.Send();
        }

        #region Data Change Checking
        private static bool hasDataChanged(MachineData previousData, MachineData newData)
        {
            // ServicePack and ProcessorMaxClockSpeed are collected but not compared here. Screen
            // details are checked only when ScreenCount matches, since || stops at the first true
            // term.
            return previousData.MachineName != newData.MachineName ||
                   previousData.OSVersion != newData.OSVersion ||
                   previousData.ProcessorDescription != newData.ProcessorDescription ||
                   previousData.ProcessorManufacturer != newData.ProcessorManufacturer ||
                   previousData.ProcessorName != newData.ProcessorName ||
                   previousData.ProcessorNumberOfCores != newData.ProcessorNumberOfCores ||
                   previousData.ProcessorNumberOfLogicalProcessors != newData.ProcessorNumberOfLogicalProcessors ||
                   previousData.RAM != newData.RAM ||
                   previousData.PageFileSize != newData.PageFileSize ||
                   previousData.RenderCapabilityTier != newData.RenderCapabilityTier ||
                   previousData.ScreenCount != newData.ScreenCount ||
                   haveScreensChanged(previousData, newData) ||
                   haveVideoControllersChanged(previousData, newData);
        }
        #endregion Data Change Checking

        #region Populate Device Information

        private static void setOSInfo(MachineData newData)
        {
            try
            {
                var osSearch = new ManagementObjectSearcher("select * from Win32_OperatingSystem");

                // These defaults remain when the query returns no rows. With several rows the last
                // one wins, and a null property becomes null.
                var version = "0.0.0";
                var spMajor = "0";
                var spMinor = "0";
                foreach (var os in osSearch.Get())
                {
                    version = os.Properties["Version"].Value != null ? os.Properties["Version"].Value.ToString() : null;
                    spMajor = os.Properties["ServicePackMajorVersion"].Value != null ? os.Properties["ServicePackMajorVersion"].Value.ToString() : null;
                    spMinor = os.Properties["ServicePackMinorVersion"].Value != null ? os.Properties["ServicePackMinorVersion"].Value.ToString() : null;
                }

                newData.OSVersion = version;
                newData.ServicePack = $"{spMajor}.{spMinor}";
            }
            catch (Exception ex)
            {
                // The error goes into OSVersion, a compared field, so a failure counts as a change
                // against a good saved snapshot.
                newData.OSVersion = $"Exception setting OS info:  {ex}";
            }
        }

        private static void setProcessorInfo(MachineData newData)
        {
            try
            {
                var processorSearch = new ManagementObjectSearcher("select * from Win32_Processor");
                // On multi-processor machines each row overwrites the one before, so the last
                // processor reported is kept.
                foreach (var processor in processorSearch.Get())
                {
                    newData.ProcessorDescription = processor.Properties["Description"].Value != null ? processor.Properties["Description"].Value.ToString() : null;
                    newData.ProcessorManufacturer = processor.Properties["Manufacturer"].Value != null ? processor.Properties["Manufacturer"].Value.ToString() : null;
                    newData.ProcessorName = processor.Properties["Name"].Value != null ? processor.Properties["Name"].Value.ToString() : null;
                    newData.ProcessorNumberOfCores = processor.Properties["NumberOfCores"].Value != null ? processor.Properties["NumberOfCores"].Value.ToString() : null;
                    newData.ProcessorNumberOfLogicalProcessors = processor.Properties["NumberOfLogicalProcessors"].Value != null ? processor.Properties["NumberOfLogicalProcessors"].Value.ToString() : null;
                    // MaxClockSpeed is unboxed as uint; a missing value becomes 0.
                    newData.ProcessorMaxClockSpeed = (uint) (processor.Properties["MaxClockSpeed"].Value != null ? (uint) processor.Properties["MaxClockSpeed"].Value : 0);
                }
            }
            catch (Exception ex)
            {
                // Errors go into ProcessorManufacturer; fields already set by earlier rows in the
                // loop are kept.
                newData.ProcessorManufacturer = $"Exception setting processor info:  {ex}";
            }
        }

        private static void setRAMInfo(MachineData newData)
        {
            try
            {
                var totalCapacity = 0.0;

                var ramSearch = new ManagementObjectSearcher("select Capacity from Win32_PhysicalMemory");
                // Sums every memory module; with no rows the total stays 0, and formatRAMString
                // reports it as unavailable.
                foreach (var ram in ramSearch.Get())
                {
                    // Each capacity is converted to double before adding, so large module sizes
                    // sum without integer overflow.
                    totalCapacity += Convert.ToDouble(ram.Properties["Capacity"].Value);
                }

                newData.RAM = formatRAMString(totalCapacity);
            }
            catch (Exception ex)
            {
                // RAM is a compared field, so this text differs from a good saved value and
                // triggers a resend.
                newData.RAM = $"Exception setting RAM info:  {ex}";
            }
        }

        private static void setScreenInfo(MachineData newData)
        {
            try
            {
                // Failures are ignored here, leaving ScreenCount and Screens at whatever a new
                // MachineData starts with.
                var info = new DirectXStats();

                newData.ScreenCount = info.Monitors.Count;
                newData.Screens = info.Monitors;
            }
            catch (Exception)
            {
            }
        }

        private static bool haveScreensChanged(MachineData previousData, MachineData newData)
        {
            var changed = false;
            try
            {
                // Walks the previous count; if the new list is shorter or null, the index error is
                // caught and reported as a change.
                for (int i = 0; i < previousData.ScreenCount; i++)
                {
                    var previousMonitor = previousData.Screens[i];
                    var newMonitor = newData.Screens[i];

                    // Example: a monitor whose refresh rate moved from 60 to 144 at the same index
                    // makes the snapshot count as changed.
                    if (previousMonitor.Format != newMonitor.Format ||
                        previousMonitor.Height != newMonitor.Height ||
                        previousMonitor.MaxPrimitiveCount != newMonitor.MaxPrimitiveCount ||
                        previousMonitor.PixelShaderVersion != newMonitor.PixelShaderVersion ||
                        previousMonitor.RefreshRate != newMonitor.RefreshRate ||
                        previousMonitor.SoftwareVertexProcessing != newMonitor.SoftwareVertexProcessing ||
                        previousMonitor.TextureMaxHeight != newMonitor.TextureMaxHeight ||
                        previousMonitor.TextureMaxWidth != newMonitor.TextureMaxWidth ||
                        previousMonitor.VertexShaderVersion != newMonitor.VertexShaderVersion ||
                        previousMonitor.Width != newMonitor.Width)
                    {
                        changed = true;
                    }
                }
            }
            catch (Exception)
            {
                changed = true;
            }
            return changed;
        }

        private static void setVideoControllerInfo(MachineData newData)
        {
            try
            {
                // Assigned before the query, so the catch block always has a list to write into.
                newData.VideoControllers = new System.Collections.Generic.List<VideoControllerData>();
                var vidSearch = new ManagementObjectSearcher("select * from Win32_VideoController");
                foreach (var vid in vidSearch.Get())
                {
                    var newController = new VideoControllerData();
                    newController.AdapterDACType = vid.Properties["AdapterDACType"].Value != null ? vid.Properties["AdapterDACType"].Value.ToString() : null;
                    // Formatted the same way as system RAM, e.g. 4,294,967,296 bytes → "4 GB".
                    newController.AdapterRAM = vid.Properties["AdapterRAM"].Value != null ? formatRAMString(Convert.ToDouble(vid.Properties["AdapterRAM"].Value)) : null;
                    newController.Description = vid.Properties["Description"].Value != null ? vid.Properties["Description"].Value.ToString() : null;
                    newController.DriverDate = vid.Properties["DriverDate"].Value != null ? vid.Properties["DriverDate"].Value.ToString() : null;
                    newController.DriverVersion = vid.Properties["DriverVersion"].Value != null ? vid.Properties["DriverVersion"].Value.ToString() : null;
                    newData.VideoControllers.Add(newController);
                }
            }
            catch (Exception ex)
            {
                // Controllers added before the failure are kept; the error text goes into the
                // first entry's AdapterDACType.
                if (newData.VideoControllers.Count == 0)
                {
                    newData.VideoControllers.Add(new VideoControllerData());
                }
                newData.VideoControllers[0].AdapterDACType = $"Exception setting video controller info:  {ex}";
            }
        }

        private static bool haveVideoControllersChanged(MachineData previousData, MachineData newData)
        {
            // A differing count is a change without comparing entries. Entries are matched by
            // position, so a reordered query result also counts as a change.
            if (previousData.VideoControllers.Count != newData.VideoControllers.Count)
            {
                return true;
            }

            var changed = false;
            try
            {
                for (int i = 0; i < previousData.VideoControllers.Count; i++)
                {
                    var previousController = previousData.VideoControllers[i];
                    var newController = newData.VideoControllers[i];

                    if (previousController.AdapterDACType != newController.AdapterDACType ||
                        previousController.AdapterRAM != newController.AdapterRAM ||
                        previousController.Description != newController.Description ||
                        previousController.DriverDate != newController.DriverDate ||
                        previousController.DriverVersion != newController.DriverVersion)
                    {
                        changed = true;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception while comparing, such as a null entry, is treated as a change.
                changed = true;
            }
            return changed;
        }

        #endregion Populate Device Information

        #region Utility
        /// <summary>
        /// Uses binary units rounded to two decimals, with the decimal separator following the
        /// current culture. Example: 8,589,934,592 / 1,073,741,824 = 8 → "8 GB", and 1,610,612,736
        /// bytes gives "1.5 GB". Zero or negative input gives the unavailable text.
        /// </summary>
        private static string formatRAMString(double sizeInBytes)
        {
            if (sizeInBytes >= 1073741824)
            {
                return Math.Round((sizeInBytes / 1073741824.0), 2).ToString() + " GB";
            }
            else if (sizeInBytes >= 1048576)
            {
                return Math.Round((sizeInBytes / 1048576.0), 2).ToString() + " MB";
            }
            else if (sizeInBytes >= 1024)
            {
                return Math.Round((sizeInBytes / 1024.00), 2).ToString() + " KB";
            }
            else if (sizeInBytes > 0 && sizeInBytes < 1024)
            {
                // Below 1,024 the raw count is shown unrounded, e.g. 512 → "512 Bytes".
                return sizeInBytes.ToString() + " Bytes";
            }
            else
            {
                return "RAM Capacity not available";
            }
        }
        #endregion Utility
    }
}
