/*
 * Reads the Views project's XAML string and icon dictionaries from its source tree with LINQ to
 * XML and checks them against the LocalizationNames and IconTypes enums: names and texts match in
 * both directions, the enum numbering holds, every text formats with two values, and every icon
 * type has a template.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using gardaLia.Views.Enumerations;
using gardaLia.Views.Localization;
using Xunit;

namespace gardaLia.Tests
{
    /// <summary>
    /// The string and icon dictionaries of gardaLia.Views, read as XML (WPF does not run here).
    /// </summary>
    public class ViewsTests
    {
        /// <summary>
        /// The XAML language namespace, where the x:Key and x:Name attributes live.
        /// </summary>
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        private static XDocument LoadViewsXaml(string relativePath)
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            // Climbs from the test output folder until a folder holding 006_gardaLiaViews is
            // found; if the root is passed, dir ends null.
            while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "006_gardaLiaViews")))
                dir = dir.Parent;
            // Fails with a plain assertion rather than a file error when the folder is not found.
            Assert.NotNull(dir);
            return XDocument.Load(Path.Combine(dir.FullName, "006_gardaLiaViews", "src", relativePath));
        }

        private static string[] Keys(XDocument doc) =>
            doc.Root.Elements().Select(e => (string)e.Attribute(X + "Key")).ToArray();

        [Fact]
        public void EveryLocalizationNameHasATextAndNoTextLacksAName()
        {
            var texts = LoadViewsXaml("Localization/Strings.xaml").Root.Elements()
                .ToDictionary(e => (string)e.Attribute(X + "Key"), e => e.Value);

            var names = Enum.GetNames(typeof(LocalizationNames));
            // Each name needs a text that is not blank.
            Assert.Empty(names.Where(n => !texts.ContainsKey(n) || string.IsNullOrWhiteSpace(texts[n])));
            // No text may lack a name.
            Assert.Empty(texts.Keys.Except(names));
        }

        [Fact]
        public void AddedNamesKeepTheNumbersOfTheFirstList()
        {
            Assert.Equal(0, (int)LocalizationNames.AddCallWindowStatus);
            Assert.Equal(739, (int)LocalizationNames.YelpClientSerializationError);
            // Names added later are numbered after 739, so stored numbers keep their meaning.
            Assert.True((int)LocalizationNames.Tab_SignMailInfo > 739);
        }

        [Fact]
        public void EveryTextSurvivesStringFormat()
        {
            // The program formats many texts with up to two values; a stray brace would throw.
            var doc = LoadViewsXaml("Localization/Strings.xaml");
            foreach (var e in doc.Root.Elements())
                Assert.NotNull(string.Format(e.Value, "a", "b"));
            // The delete message's one placeholder takes the contact's name.
            Assert.Equal("Delete b?", string.Format(doc.Root.Elements()
                .Single(e => (string)e.Attribute(X + "Key") == nameof(LocalizationNames.LC_140_SINGLE_CONTACT_DELETE_MSG)).Value, "b"));
        }

        [Fact]
        public void EveryIconTypeHasItsTemplateAndAdaptivePanelHasSubRow()
        {
            var doc = LoadViewsXaml("Icons/IconTemplates.xaml");
            var keys = Keys(doc);

            // Each icon type needs a template keyed by its name plus "IconCT".
            Assert.Empty(Enum.GetNames(typeof(IconTypes)).Where(n => !keys.Contains(n + "IconCT")));
            var panel = doc.Root.Elements().Single(e => (string)e.Attribute(X + "Key") == "AdaptivePanelCT");
            // AdaptivePanelCT must declare a RowDefinition named SubRow.
            Assert.Contains(panel.Descendants(), e => e.Name.LocalName == "RowDefinition" && (string)e.Attribute(X + "Name") == "SubRow");
        }
    }
}
