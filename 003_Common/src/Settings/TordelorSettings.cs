/*
 * Keeps the user's window, panel and device settings in one static UserSettings object and
 * persists it as JSON in a file under the user's application-data folder. LoadSettings
 * deserializes the file, rebuilds the panel GridLength values and fills in missing window entries.
 * A file that cannot be read is replaced with defaults. When there is no JSON file at all,
 * ConvertOldSettings builds defaults, overlays whatever it can read from the highest-numbered
 * versioned user.config XML folder, saves the result and deletes the legacy folder. Saving always
 * converts GridLength values first and writes through a temporary file. Errors are not thrown to
 * callers; they go to TelemetryManagerLog. Settings must be loaded or created before SaveSettings
 * or ResetWindowSizes is called, because both dereference it.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml;
using gardaLia.DataModels.CallInformation;
using gardaLia.DataModels.Logging;

namespace Common.Settings
{
    /// <summary>
    /// Stores user settings as JSON under ApplicationData\Tordelor and migrates the older
    /// per-version user.config XML files.
    /// </summary>
    public class TordelorSettings
    {
        /// <summary>
        /// Name of the live JSON file, resolved under the application-data folder by
        /// GetSettingsPath.
        /// </summary>
        private const string FILE_NAME = "UserSettings.json";
        /// <summary>
        /// Scratch file that SaveSettings writes completely before copying it over the live file.
        /// </summary>
        private const string TEMP_FILE_NAME = "TempUserSettings.json";

        /// <summary>
        /// Has the same shape as double.TryParse, bool.TryParse, Version.TryParse and
        /// Enum.TryParse, so TryParseChildTo can take any of them as a method group.
        /// </summary>
        private delegate bool TryParseHandler<T>(string value, out T result);
        /// <summary>
        /// A single serializer for UserSettings, also used as the lock object, so loads and saves
        /// within the process never interleave.
        /// </summary>
        private static readonly DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(UserSettings));

        /// <summary>
        /// Shared by every caller; it stays null until LoadSettings, CreateDefaultSettings or
        /// ConvertOldSettings assigns it.
        /// </summary>
        public static UserSettings Settings { get; set; }
        /// <summary>
        /// Receives the message of every exception caught here; with no subscriber the
        /// null-conditional invoke does nothing.
        /// </summary>
        public static event Action<string> TelemetryManagerLog;

        /// <summary>
        /// Cached full paths, filled on first use through the ref parameter of GetSettingsPath.
        /// </summary>
        private static string userSettingsFilePath;
        private static string tempUserSettingsFilePath;

        #region Public Methods

        /// <summary>
        /// Entry point at startup: a readable JSON file wins, an unreadable one is replaced by
        /// defaults, and a missing one triggers migration from the legacy XML.
        /// </summary>
        public static void LoadSettings()
        {
            string path = GetUserSettingsPath();

            if (File.Exists(path))
            {
                try
                {
                    lock (serializer)
                    {
                        using (FileStream fs = new FileStream(path, FileMode.Open))
                        {
                            // A file that deserializes to something other than UserSettings gives
                            // null here; the next line then throws, and the catch installs
                            // defaults.
                            var loaded = serializer.ReadObject(fs) as TordelorSettings.UserSettings;
                            // Must run before Sanitize and before publishing, because the
                            // GridLength properties are not data members and come only from the
                            // stored GridLengthClass values.
                            loaded.ConvertToGridLength();
                            loaded.Sanitize();

                            // Assigned only after conversion succeeds, so a failed load never
                            // leaves a half-built object in Settings.
                            Settings = loaded;
                        }
                    }
                }
                catch (Exception ex)
                {
                    TelemetryManagerLog?.Invoke("Exception when trying to load JSON settings file: " + ex.Message);

                    // Also saves, so the unreadable file is overwritten by the defaults.
                    CreateDefaultSettings();
                }
            }
            else
            {
                // No JSON file yet means a first run of the JSON format, so the legacy XML is
                // migrated.
                ConvertOldSettings();
            }
        }

        public static void SaveSettings()
        {
            try
            {
                lock (serializer)
                {
                    // Copies the GridLength values into their serializable GridLengthClass
                    // mirrors; skipping this would write stale or missing panel widths.
                    Settings.ConvertFromGridLength();

                    var tempPath = GetTempUserSettingsPath();

                    // FileMode.Create truncates any leftover temp file, so old bytes never trail
                    // the new JSON.
                    using (FileStream fs = new FileStream(tempPath, FileMode.Create))
                    {
                        serializer.WriteObject(fs, Settings);
                    }

                    // The live file is replaced only after the temp file has been fully written
                    // and closed, so a failed write leaves the previous settings intact.
                    File.Copy(tempPath, GetUserSettingsPath(), true);
                    File.Delete(tempPath);
                }
            }
            catch (Exception ex)
            {
                TelemetryManagerLog?.Invoke("Exception when trying to save JSON settings file: " + ex.Message);
            }
        }

        /// <summary>
        /// Zeroes the position and size of all eight windows, sets both panels back to one star
        /// each and persists the result at once.
        /// </summary>
        public static void ResetWindowSizes()
        {
            ResetWindowSettings(Settings.MainWindow);
            ResetWindowSettings(Settings.PhotoEditWindow);
            ResetWindowSettings(Settings.SettingsWindow);
            ResetWindowSettings(Settings.SignMailGreetingRecordWindow);
            ResetWindowSettings(Settings.SignMailPlayerWindow);
            ResetWindowSettings(Settings.SignMailWindow);
            ResetWindowSettings(Settings.VideoCallWindow);
            ResetWindowSettings(Settings.VideoPlayerWindow);

            Settings.MainPanel0Width = new GridLength(1, GridUnitType.Star);
            Settings.MainPanel1Width = new GridLength(1, GridUnitType.Star);

            SaveSettings();
        }

        /// <summary>
        /// call this to setup default values to prevent issues from null settings
        /// </summary>
        public static void CreateDefaultSettings()
        {
            // Every window and VideoCapabilities entry is non-null and both panels split the space
            // 1:1, so later code can dereference them without checks.
            Settings = new UserSettings
            {
                MainWindow = new WindowSettings(),
                PhotoEditWindow = new WindowSettings(),
                SignMailGreetingRecordWindow = new WindowSettings(),
                SignMailPlayerWindow = new WindowSettings(),
                SignMailWindow = new WindowSettings(),
                SettingsWindow = new WindowSettings(),
                VideoCallWindow = new WindowSettings(),
                VideoPlayerWindow = new WindowSettings(),

                VideoCapabilities = new VideoCapabilities(),

                SettingsVersion = new Version(0, 0),
                MainPanel0Width = new GridLength(1, GridUnitType.Star),
                MainPanel1Width = new GridLength(1, GridUnitType.Star),
            };

            // Writes the defaults immediately, so a JSON file exists afterwards unless the save
            // itself fails.
            SaveSettings();
        }

        #endregion

        #region XML Parsing Helpers

        /// <summary>
        /// Legacy window sections store values as positional child elements: 0 width, 1 height, 2
        /// left, 3 full-screen flag, 4 top, 5 window state. A missing section yields a
        /// WindowSettings with zero sizes and Normal state.
        /// </summary>
        private static WindowSettings TryParseXmlToWindowsSettings(XmlDocument xmlDoc, string name)
        {
            WindowSettings setting = new WindowSettings();
            XmlNode node = xmlDoc.SelectSingleNode("/configuration/userSettings/gardaLia.Views.Windows.WindowSize." + name);
            if (node != null)
            {
                setting.Width = TryParseChildToDouble(node, 0);
                setting.Height = TryParseChildToDouble(node, 1);
                setting.Left = TryParseChildToDouble(node, 2);
                setting.IsFullScreen = TryParseChildToBool(node, 3);
                setting.Top = TryParseChildToDouble(node, 4);
                setting.WindowState = TryParseChildToWindowState(node, 5);
            }
            return setting;
        }

        /// <summary>
        /// The XmlNodeList indexer returns null for an index past the end, so both a missing child
        /// and unparseable text fall back to defaultValue.
        /// </summary>
        private static T TryParseChildTo<T>(XmlNode node, int index, T defaultValue, TryParseHandler<T> handler)
        {
            var child = node.ChildNodes[index];

            if (child == null)
            {
                return defaultValue;
            }

            T result;
            if (handler(child.InnerText, out result))
            {
                return result;
            }

            return defaultValue;
        }

        private static double TryParseChildToDouble(XmlNode node, int index)
        {
            // A missing or non-numeric child becomes 0.0.
            return TryParseChildTo(node, index, 0.0, double.TryParse);
        }

        private static bool TryParseChildToBool(XmlNode node, int index)
        {
            return TryParseChildTo(node, index, false, bool.TryParse);
        }

        private static Version TryParseChildToVersion(XmlNode node, int index)
        {
            // A missing or malformed version becomes 0.0, the same value CreateDefaultSettings
            // uses.
            return TryParseChildTo(node, index, new Version(0, 0), Version.TryParse);
        }

        private static WindowState TryParseChildToWindowState(XmlNode node, int index)
        {
            // The generic Enum.TryParse is inferred as WindowState; it accepts names such as
            // "Maximized", and anything it rejects becomes Normal.
            return TryParseChildTo(node, index, WindowState.Normal, Enum.TryParse);
        }

        /// <summary>
        /// Maps legacy column text to a GridLength. "*" gives one star, "Auto" gives Auto, and a
        /// number such as "250" gives 250 pixels. Anything else, for example "2*", which
        /// double.TryParse rejects, falls back to one star.
        /// </summary>
        private static GridLength TryParseChildToGridLength(XmlNode node, int index)
        {
            var child = node.ChildNodes[index];
            var defaultGridLength = new GridLength(1, GridUnitType.Star);

            if (child == null)
            {
                return defaultGridLength;
            }

            var value = child.InnerText;

            if (value == "*")
            {
                return new GridLength(1, GridUnitType.Star);
            }
            else if (value == "Auto")
            {
                return new GridLength(1, GridUnitType.Auto);
            }
            else
            {
                double result;
                if (double.TryParse(value, out result))
                {
                    return new GridLength(result);
                }
            }

            return defaultGridLength;
        }

        #endregion

        #region Deprecated Settings Retain for Backwards Compatibility

        /// <summary>
        /// Runs once, when no JSON file exists. Values are assigned one by one, so an exception
        /// part way through keeps the ones already read and defaults for the rest.
        /// </summary>
        public static void ConvertOldSettings()
        {
            try
            {
                // Defaults come first, so every member is populated even when the XML lacks a
                // section or the legacy file does not exist.
                CreateDefaultSettings();

                // If the legacy base folder does not exist, directory enumeration throws, the
                // catch logs it, and the defaults are kept.
                string path = GetUserConfigFilePath();

                if (File.Exists(path))
                {
                    byte[] bytes = File.ReadAllBytes(path);
                    string fileString = Encoding.UTF8.GetString(bytes);
                    XmlDocument xmlDoc = new XmlDocument();
                    // The bytes are decoded as UTF-8 before parsing, so the XML is always read
                    // with that encoding.
                    xmlDoc.LoadXml(fileString);

                    // The application section also uses positional children: 1 holds the settings
                    // version, 3 and 4 hold the two panel widths in reverse order, and 5 holds the
                    // maximized flag; children 0 and 2 are not read.
                    XmlNode node1 = xmlDoc.SelectSingleNode("/configuration/userSettings/gardaLia.Properties.Settings");
                    if (node1 != null)
                    {
                        Settings.SettingsVersion = TryParseChildToVersion(node1, 1);
                        Settings.MainPanel1Width = TryParseChildToGridLength(node1, 3);
                        Settings.MainPanel0Width = TryParseChildToGridLength(node1, 4);
                        Settings.MainWindowMaximized = TryParseChildToBool(node1, 5);
                    }

                    Settings.MainWindow = TryParseXmlToWindowsSettings(xmlDoc, "MainWindow");
                    Settings.PhotoEditWindow = TryParseXmlToWindowsSettings(xmlDoc, "PhotoEditWindow");
                    // The legacy section is named "SignMailGreetingRecord", without the "Window"
                    // suffix the property carries.
                    Settings.SignMailGreetingRecordWindow = TryParseXmlToWindowsSettings(xmlDoc, "SignMailGreetingRecord");
                    Settings.SignMailPlayerWindow = TryParseXmlToWindowsSettings(xmlDoc, "SignMailPlayerWindow");
                    Settings.SignMailWindow = TryParseXmlToWindowsSettings(xmlDoc, "SignMailWindow");
                    Settings.SettingsWindow = TryParseXmlToWindowsSettings(xmlDoc, "SettingsWindow");
                    Settings.VideoCallWindow = TryParseXmlToWindowsSettings(xmlDoc, "VideoCallWindow");
                    Settings.VideoPlayerWindow = TryParseXmlToWindowsSettings(xmlDoc, "VideoPlayerWindow");

                    //I don't have test data so this is best effort
                    {
                        XmlNode machineDataNode = xmlDoc.SelectSingleNode("/configuration/userSettings/gardaLia.Logic.Properties.Settings/setting/value/MachineData");
                        var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(MachineData));
                        // MachineData is read from XML nested inside the setting value, using
                        // XmlSerializer over an XmlNodeReader positioned on that node.
                        Settings.MachineData = (MachineData)xmlSerializer.Deserialize(new XmlNodeReader(machineDataNode));
                    }

                    {
                        var nodeList = xmlDoc.SelectNodes("/configuration/userSettings/gardaLia.Logic.Properties.Settings/setting");
                        // The second setting element of the logic section carries
                        // VideoCapabilities; with fewer than two, the default VideoCapabilities
                        // stays.
                        if (nodeList.Count > 1)
                        {
                            var node = nodeList.Item(1);
                            XmlNode videoCapNode = node.SelectSingleNode("value/VideoCapabilities");
                            var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(VideoCapabilities));
                            Settings.VideoCapabilities = (VideoCapabilities)xmlSerializer.Deserialize(new XmlNodeReader(videoCapNode));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                TelemetryManagerLog?.Invoke("Exception when trying to convert to JSON settings file: " + ex.Message);
            }

            // Runs whether or not migration threw, so the JSON file is written and the legacy
            // folder is deleted either way, and the next start takes the JSON path.
            SaveSettings();
            RemoveOldSettings();
        }

        private static string GetUserConfigFilePath()
        {
            string userConfigFilePath = null;

            //get the directory infos of all of the tordelor user settings directories
            var baseSettingsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Tordelor\UserSettings");
            var userConfigFolderPaths = Directory.EnumerateDirectories(baseSettingsPath);

            var verRegex = new Regex(@"^(\d+.\d+.\d+.\d+)$");
            var highestSeenVersion = new Version(0, 0);
            var highestVersionPath = "";

            foreach (var userConfigFolderPath in userConfigFolderPaths)
            {
                var dir = new DirectoryInfo(userConfigFolderPath);
                var name = dir.Name;

                //make sure the directory name is a valid version
                if (verRegex.IsMatch(name))
                {
                    var currentVersion = new Version(name);

                    //if the directory being checked is higher than the highest seen
                    if (currentVersion > highestSeenVersion)
                    {
                        highestSeenVersion = currentVersion;
                        highestVersionPath = userConfigFolderPath;
                    }
                }
            }

            userConfigFilePath = Path.Combine(highestVersionPath, "user.config");

            return userConfigFilePath;
        }
        #endregion

        /// <summary>
        /// Zero width, height and position with Normal state; the object is changed in place, so
        /// Settings sees it without reassignment.
        /// </summary>
        private static void ResetWindowSettings(WindowSettings windowSettings)
        {
            windowSettings.Height = 0;
            windowSettings.IsFullScreen = false;
            windowSettings.Left = 0;
            windowSettings.Top = 0;
            windowSettings.Width = 0;
            windowSettings.WindowState = WindowState.Normal;
        }

        /// <summary>
        /// Builds the path only when the cached field is null or empty and stores it there, so
        /// later calls reuse the same string.
        /// </summary>
        private static string GetSettingsPath(string fileName, ref string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Tordelor", fileName);
            }

            return filePath;
        }

        private static string GetUserSettingsPath()
        {
            return GetSettingsPath(FILE_NAME, ref userSettingsFilePath);
        }

        private static string GetTempUserSettingsPath()
        {
            return GetSettingsPath(TEMP_FILE_NAME, ref tempUserSettingsFilePath);
        }

        /// <summary>
        /// Deletes the whole legacy folder recursively; a failure is only logged, and the migrated
        /// JSON is unaffected.
        /// </summary>
        private static void RemoveOldSettings()
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Tordelor\UserSettings");

            if (Directory.Exists(path))
            {
                try
                {
                    Directory.Delete(path, true);
                }
                catch (Exception ex)
                {
                    TelemetryManagerLog?.Invoke("Exception when trying to remove old settings folder: " + ex.Message);
                }
            }
        }

        #region Properties

        /// <summary>
        /// DataContractJsonSerializer does not run constructors or property initializers when
        /// deserializing, so members absent from the JSON come back null or default. Sanitize and
        /// ConvertToGridLength repair that after loading.
        /// </summary>
        [DataContract]
        public class UserSettings
        {
            /// <summary>
            /// EmitDefaultValue = false leaves null references, and false or zero values, out of
            /// the JSON.
            /// </summary>
            [DataMember(EmitDefaultValue = false)]
            public WindowSettings MainWindow { get; set; } = new WindowSettings();
            [DataMember(EmitDefaultValue = false)]
            public WindowSettings PhotoEditWindow { get; set; } = new WindowSettings();
            [DataMember(EmitDefaultValue = false)]
            public WindowSettings SettingsWindow { get; set; } = new WindowSettings();
            [DataMember(EmitDefaultValue = false)]
            public WindowSettings SignMailGreetingRecordWindow { get; set; } = new WindowSettings();
            [DataMember(EmitDefaultValue = false)]
            public WindowSettings SignMailPlayerWindow { get; set; } = new WindowSettings();
            [DataMember(EmitDefaultValue = false)]
            public WindowSettings SignMailWindow { get; set; } = new WindowSettings();
            [DataMember(EmitDefaultValue = false)]
            public WindowSettings VideoCallWindow { get; set; } = new WindowSettings();
            [DataMember(EmitDefaultValue = false)]
            public VideoCapabilities VideoCapabilities { get; set; } = new VideoCapabilities();
            [DataMember(EmitDefaultValue = false)]
            public WindowSettings VideoPlayerWindow { get; set; } = new WindowSettings();

            /// <summary>
            /// Has no initializer, so it is null unless migration or a loaded file supplies it.
            /// </summary>
            [DataMember(EmitDefaultValue = false)]
            public MachineData MachineData { get; set; }
            /// <summary>
            /// Non-public, but marked as a data member, so it is serialized; it is the only
            /// persisted form of MainPanel0Width.
            /// </summary>
            [DataMember(EmitDefaultValue = false)]
            GridLengthClass MainPanel0WidthClass { get; set; }
            [DataMember(EmitDefaultValue = false)]
            GridLengthClass MainPanel1WidthClass { get; set; }
            /// <summary>
            /// False is omitted from the JSON and reads back as false.
            /// </summary>
            [DataMember(EmitDefaultValue = false)]
            public bool MainWindowMaximized { get; set; }
            [DataMember(EmitDefaultValue = false)]
            public Version SettingsVersion { get; set; }

            //GridLengths are structs and cannot be serialized
            //since intanciating a new gird length sets value to 1 * (star), it needs be created all values are assigned to the respective list of each grid length
            public GridLength MainPanel0Width { get; set; }
            /// <summary>
            /// Not a data member; persisted only through MainPanel1WidthClass via
            /// ConvertFromGridLength and ConvertToGridLength.
            /// </summary>
            public GridLength MainPanel1Width { get; set; }

            /// <summary>
            /// Called after deserialization; a null class value turns into Auto.
            /// </summary>
            public void ConvertToGridLength()
            {
                MainPanel0Width = GetGridLength(MainPanel0WidthClass);
                MainPanel1Width = GetGridLength(MainPanel1WidthClass);
            }

            /// <summary>
            /// Called before every serialization, so the class mirrors always match the current
            /// widths.
            /// </summary>
            public void ConvertFromGridLength()
            {
                MainPanel0WidthClass = GetGridLengthClass(MainPanel0Width);
                MainPanel1WidthClass = GetGridLengthClass(MainPanel1Width);
            }

            static GridLengthClass GetGridLengthClass(GridLength gridLength)
            {
                return new GridLengthClass(gridLength.Value, gridLength.GridUnitType);
            }

            /// <summary>
            /// A null mirror yields Auto with value 0, unlike the one-star default used at creation
            /// and in migration.
            /// </summary>
            static GridLength GetGridLength(GridLengthClass gridLengthClass)
            {
                if (gridLengthClass != null)
                {
                    return new GridLength(gridLengthClass.Value, gridLengthClass.Type);
                }

                return new GridLength(0, GridUnitType.Auto);
            }

            /// <summary>
            /// Replaces each null window entry with a fresh one; VideoCapabilities, MachineData and
            /// SettingsVersion are left as loaded.
            /// </summary>
            internal void Sanitize()
            {
                //it is possible that older settings json files do not have these
                PhotoEditWindow = PhotoEditWindow ?? new WindowSettings { };
                SettingsWindow = SettingsWindow ?? new WindowSettings { };
                MainWindow = MainWindow ?? new WindowSettings { };
                SignMailGreetingRecordWindow = SignMailGreetingRecordWindow ?? new WindowSettings { };
                SignMailPlayerWindow = SignMailPlayerWindow ?? new WindowSettings { };
                SignMailWindow = SignMailWindow ?? new WindowSettings { };
                VideoCallWindow = VideoCallWindow ?? new WindowSettings { };
                VideoPlayerWindow = VideoPlayerWindow ?? new WindowSettings { };
            }
        }

        /// <summary>
        /// Position, size, full-screen flag and state of one window; each is a data member written
        /// even when zero.
        /// </summary>
        [DataContract]
        public class WindowSettings
        {
            public WindowSettings()
            {
                this.WindowState = WindowState.Normal;
            }

            [DataMember]
            public double Width { get; set; }
            [DataMember]
            public double Height { get; set; }
            [DataMember]
            public double Left { get; set; }
            [DataMember]
            public bool IsFullScreen { get; set; }
            [DataMember]
            public double Top { get; set; }
            [DataMember]
            public WindowState WindowState { get; set; }
        }

        /// <summary>
        /// Serializable mirror of the GridLength struct: Value is the number and Type is the unit,
        /// star, Auto or pixel.
        /// </summary>
        [DataContract]
        public class GridLengthClass
        {
            public GridLengthClass(double value, GridUnitType type)
            {
                Value = value;
                Type = type;
            }

            [DataMember]
            public double Value { get; set; }
            [DataMember]
            public GridUnitType Type { get; set; }
        }

        #endregion
    }
}
