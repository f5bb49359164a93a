/*
 * Persists each camera's control and video-quality properties, storing a value and an auto flag
 * for each, as one JSON list under ApplicationData\Tordelor. Save reads the whole list and finds
 * or appends the entry whose name equals the camera's name. It then overwrites that entry with
 * every property the camera's controller reports and writes the whole list back. Load applies
 * stored values only to properties that both the controller exposes and the entry holds. Read and
 * write errors are swallowed: a failed read acts as an empty list and a failed write saves
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using gardaLia;
using gardaLia.Devices;

namespace Common.AppAudioVideo
{
	public class SavedCameraSettings
	{
        const string FileName = "camera_settings.json";
        /// <summary>
        /// A single serializer is shared by LoadSettings and SaveSettings; SavedCameraValue is
        /// passed as a known type for the dictionary values.
        /// </summary>
        DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(List<SavedCamera>), new Type[] { typeof(SavedCameraValue) });
        
        internal void Load(Camera camera)
        {
            var allSettings = LoadSettings();
            // Entries are matched by name only, so cameras with the same name share one entry;
            // with no match the camera is left unchanged.
            var settings = allSettings.Where(x => x.Name == camera.Name).FirstOrDefault();
            if (settings != null)
            {
                var controller = camera.GetCameraController();
                foreach (var prop in controller.CameraControlProperties)
                {
                    // Properties absent from the saved entry keep their current values.
                    if (settings.CameraControlSettings.ContainsKey(prop.PropertyType))
                    {
                        var propValue = settings.CameraControlSettings[prop.PropertyType];
                        (prop).Value = propValue.Value;
                        (prop).Auto = propValue.Auto;
                    }
                }

                foreach (var prop in controller.VideoControlProperties)
                {
                    if (settings.VideoControlProperties.ContainsKey(prop.PropertyType))
                    {
                        var propValue = settings.VideoControlProperties[prop.PropertyType];
                        (prop).Value = propValue.Value;
                        (prop).Auto = propValue.Auto;
                    }
                }
            }
        }
        public void Save(Camera camera)
        {
            var allSettings = LoadSettings();
            var settings = allSettings.Where(x => x.Name == camera.Name).FirstOrDefault();
            // A new entry is appended to the loaded list, so writing the list back keeps the other
            // cameras' entries.
            if (settings == null)
            {
                settings = new SavedCamera();
                settings.Name = camera.Name;
                allSettings.Add(settings);
            }

            var controller = camera.GetCameraController();
            foreach (var prop in controller.CameraControlProperties)
            {
                // The indexer replaces an existing key, so repeated saves overwrite values rather
                // than adding duplicates.
                settings.CameraControlSettings[prop.PropertyType] = new SavedCameraValue() { Value = ((CameraProperty)prop).Value, Auto = ((CameraProperty)prop).Auto };
            }
            foreach (var prop in controller.VideoControlProperties)
            {
                settings.VideoControlProperties[prop.PropertyType] = new SavedCameraValue() { Value = ((CameraProperty)prop).Value, Auto = ((CameraProperty)prop).Auto };
            }
            SaveSettings(allSettings);
        }
        private List<SavedCamera> LoadSettings()
        {
            try
            {
                // With no file, control falls through to return an empty list.
                if (File.Exists(GetPath()))
                {
                    using (var reader = new FileStream(GetPath(), FileMode.Open))
                    {
                        return serializer.ReadObject(reader) as List<SavedCamera>;
                    }
                }
            }
            catch { }
            // Reached when the file is missing or opening or parsing it throws; Save then starts
            // from an empty list.
            return new List<SavedCamera>();
        }
        private void SaveSettings(List<SavedCamera> allCameraSettings)
        {
            try
            {
                // FileMode.Create truncates any existing file; errors such as a missing Tordelor
                // folder are ignored and nothing is saved.
                using (var writer = new FileStream(GetPath(), FileMode.Create))
                {
                    serializer.WriteObject(writer, allCameraSettings);
                }
            }
            catch { }
        }
        private static string GetPath()
        {
            // The name is combined under the roaming application-data folder, for example
            // ...\AppData\Roaming\Tordelor\camera_settings.json on Windows.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Tordelor", FileName);
        }
		/// <summary>
		/// One saved entry per camera name, with one dictionary for camera-control properties and
		/// one for video-quality properties, each keyed by property type.
		/// </summary>
		[DataContract]
		private class SavedCamera
		{
			[DataMember]
			public String Name { get; set; }
			[DataMember]
			public Dictionary<CameraControlType, SavedCameraValue> CameraControlSettings { get; set; } = new Dictionary<CameraControlType,SavedCameraValue>();
			[DataMember]
			public Dictionary<VideoQualityType, SavedCameraValue> VideoControlProperties { get; set; } = new Dictionary<VideoQualityType,SavedCameraValue>();
		}
		/// <summary>
		/// The stored state of one property: its numeric value and whether it is in automatic mode.
		/// </summary>
		[DataContract]
		private class SavedCameraValue
		{
			[DataMember]
			public int Value { get; set; }
			[DataMember]
			public bool Auto { get; set; }
		}
	}
}
