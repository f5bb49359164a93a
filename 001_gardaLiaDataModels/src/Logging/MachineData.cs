/*
 * Hardware and OS snapshot of a machine as a data contract, covering processor, memory, render
 * tier and display details; screens and video controllers are held as lists of their own record
 * types.
 */
using Microsoft.Windows.SystemQueries;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace gardaLia.DataModels.Logging
{
    /// <summary>
    /// Wireless is an alias with the same value as WiFi (0), so the two compare equal and can't be
    /// told apart once stored.
    /// </summary>
    public enum NetworkType
    {
        WiFi,
        Wired,
        Wireless = WiFi
    }

    [DataContract]
    public class MachineData
    {
        [DataMember]
        public string MachineName { get; set; }

        [DataMember]
        public string OSVersion { get; set; }

        [DataMember]
        public string ServicePack { get; set; }

        [DataMember]
        public string ProcessorDescription { get; set; }

        [DataMember]
        public string ProcessorManufacturer { get; set; }

        [DataMember]
        public string ProcessorName { get; set; }

        [DataMember]
        public string ProcessorNumberOfCores { get; set; }

        [DataMember]
        public string ProcessorNumberOfLogicalProcessors { get; set; }

        [DataMember]
        public uint ProcessorMaxClockSpeed { get; set; }

        [DataMember]
        public string RAM { get; set; }

        [DataMember]
        public string PageFileSize { get; set; }

        [DataMember]
        public int RenderCapabilityTier { get; set; }

        /// <summary>
        /// ScreenCount is its own field and isn't derived from Screens here, so each is set
        /// independently.
        /// </summary>
        [DataMember]
        public int ScreenCount { get; set; }

        [DataMember]
        public List<MonitorInformation> Screens { get; set; }

        [DataMember]
        public List<VideoControllerData> VideoControllers { get; set; }
    }
}
