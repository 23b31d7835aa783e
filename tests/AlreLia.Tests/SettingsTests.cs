using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Xml;
using OpenTK;
using Xunit;

namespace AlreLia.Tests
{
    // ViewerSettings' constructor, SaveSettings and SceneStateStore.SaveState reach hidden strings
    // (element and attribute names) before any work is done, so the settings object is made without
    // its constructor and only the reading rules of the load paths are run.
    [Collection("Session")]
    public class SettingsTests
    {
        private sealed class RelabelCounter : DialogScreen
        {
            public int Relabelled;

            public RelabelCounter() : base(PanelId.None, new Size(10, 10), MessageBoxButtons.OK, DockMode.Floating)
            {
            }

            public override void OnTranslationApplied()
            {
                this.Relabelled++;
            }
        }

        private static XmlElement Element(string attribute, string value)
        {
            XmlElement element = new XmlDocument().CreateElement("node");
            if (attribute != null)
            {
                element.SetAttribute(attribute, value);
            }
            return element;
        }

        [Fact]
        public void LocalizedTextFollowsTheLanguageSetting()
        {
            ViewerSettings previous = AppContext.GetInstance().GetState();
            ViewerSettings settings = (ViewerSettings)FormatterServices.GetUninitializedObject(typeof(ViewerSettings));
            AppContext.GetInstance().SetState(settings);
            try
            {
                Localization localization = new Localization();
                localization.Entries["s208"] = new Localization.CacheEntry(new Dictionary<string, string> { { "ja", "低" }, { "ko", "낮음" } });

                settings.DeviceType = "ja";
                Assert.Equal("低", localization.Entries["s208"].GetText());
                // The options form only changes DeviceType and reads the same entry again.
                settings.DeviceType = "ko";
                Assert.Equal("낮음", localization.Entries["s208"].GetText());
                settings.DeviceType = "zh";
                Assert.Equal(string.Empty, localization.Entries["s208"].GetText());
            }
            finally
            {
                AppContext.GetInstance().SetState(previous);
            }
        }

        [Fact]
        public void ApplyingTheLanguageRelabelsEveryRegisteredPanel()
        {
            RelabelCounter panel = new RelabelCounter();
            AppContext.Panels.Add(PanelId.None, panel);
            try
            {
                new Localization().cav();
                Assert.Equal(1, panel.Relabelled);
            }
            finally
            {
                AppContext.Panels.Remove(PanelId.None);
            }
        }

        [Fact]
        public void CameraPositionIsReadBackFromItsSavedText()
        {
            // LoadState stops at the hidden file name and swallows it; the readers stay usable.
            SceneStateStore store = new SceneStateStore(string.Empty);
            Vector3 position = new Vector3(1250.5f, 0f, -640.25f);

            Assert.Equal(position, store.ReadVector3(Element("p", position.ToString()), "p", Vector3.Zero));
            Assert.Equal(Vector3.One, store.ReadVector3(Element(null, null), "p", Vector3.One));
            Assert.Equal(Vector3.One, store.ReadVector3(Element("p", "(1, x, 3)"), "p", Vector3.One));
            // A missing map id falls back to the default; text that is not a number reads as 0.
            Assert.Equal(313, store.ReadInt(Element(null, null), "m", 313));
            Assert.Equal(0, store.ReadInt(Element("m", "abc"), "m", 313));
        }
    }
}
