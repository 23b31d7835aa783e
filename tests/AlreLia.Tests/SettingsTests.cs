using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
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

        // Settings whose language is "ko" and an empty text table, restored on Dispose.
        private sealed class TextScope : IDisposable
        {
            private readonly ViewerSettings savedState = AppContext.GetInstance().GetState();
            private readonly Localization savedTexts = AppContext.GetInstance().Localization;
            public readonly ViewerSettings Settings = (ViewerSettings)FormatterServices.GetUninitializedObject(typeof(ViewerSettings));
            public readonly Localization Texts = new Localization();

            public TextScope()
            {
                this.Settings.Language = "ko";
                AppContext.GetInstance().SetState(this.Settings);
                AppContext.GetInstance().Localization = this.Texts;
            }

            public void Dispose()
            {
                AppContext.GetInstance().SetState(this.savedState);
                AppContext.GetInstance().Localization = this.savedTexts;
            }
        }

        // The forms' constructors reach hidden strings, so a form is made without one and gets
        // fresh check boxes, combo boxes and buttons (with no handlers) in its fields.
        private static T NewForm<T>() where T : Form
        {
            T form = (T)FormatterServices.GetUninitializedObject(typeof(T));
            // The form was never constructed, so its finalizer must not run.
            GC.SuppressFinalize(form);
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance))
            {
                if (field.FieldType == typeof(CheckBox) || field.FieldType == typeof(ComboBox) || field.FieldType == typeof(Button))
                {
                    field.SetValue(form, Activator.CreateInstance(field.FieldType));
                }
            }
            return form;
        }

        private static FieldInfo Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
        }

        private static void Call(object target, string method, EventArgs e)
        {
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { null, e });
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

                settings.Language = "ja";
                Assert.Equal("低", localization.Entries["s208"].GetText());
                // The options form only changes Language and reads the same entry again.
                settings.Language = "ko";
                Assert.Equal("낮음", localization.Entries["s208"].GetText());
                settings.Language = "zh";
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
                new Localization().ApplyTranslation();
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
            // The saved text does not depend on the locale, so a comma-decimal locale reads it too.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(position, store.ReadVector3(Element("p", "(1250.5, 0, -640.25)"), "p", Vector3.Zero));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            // A missing map id falls back to the default; text that is not a number reads as 0.
            Assert.Equal(313, store.ReadInt(Element(null, null), "m", 313));
            Assert.Equal(0, store.ReadInt(Element("m", "abc"), "m", 313));
        }

        // The rate combo shows x0..x4 for the stored sample counts 0, 2, 4, 8 and 16.
        [Fact]
        public void LoadedSampleCountShowsItsRateItem()
        {
            ViewerOptionsForm form = NewForm<ViewerOptionsForm>();
            ComboBox rates = (ComboBox)Field(form, "attackRateCombo").GetValue(form);
            rates.Items.AddRange(new object[] { "x0", "x1", "x2", "x3", "x4" });
            using (TextScope scope = new TextScope())
            {
                scope.Texts.Entries["s208"] = new Localization.CacheEntry(new Dictionary<string, string>());
                scope.Settings.FsaaSamples = 8;
                form.LoadSettings(new ViewerState());
                Assert.Equal("x3", rates.SelectedItem);
            }
        }

        // Enter on a bare code in the model box selects the listed item with the code's name.
        [Fact]
        public void EnterOnABareEntryCodeSelectsItsListedItem()
        {
            ViewerOptionsForm form = NewForm<ViewerOptionsForm>();
            ComboBox models = (ComboBox)Field(form, "modelComboBox").GetValue(form);
            models.Items.Add("52001\t(검)");
            models.Text = "52001";
            int id = ((int)EntryCategory.Bomb << 8) + 1;
            Field(form, "pieceIdsByModel").SetValue(form, new Dictionary<int, int> { { 52001, id } });
            Dictionary<int, PlacedPiece> savedEntries = ResourceCache.Entries;
            ResourceCache.Entries = new Dictionary<int, PlacedPiece> { { id, new PlacedPiece(id, "piece", null, null, null, EntryFlags.Both) } };
            try
            {
                using (TextScope scope = new TextScope())
                {
                    scope.Texts.ItemNames[id] = new Localization.CacheEntry(new Dictionary<string, string> { { "ko", "검" } });
                    Call(form, "OnModelComboKeyDown", new KeyEventArgs(Keys.Return));
                    Assert.Equal("52001\t(검)", models.SelectedItem);
                }
            }
            finally
            {
                ResourceCache.Entries = savedEntries;
            }
        }

        // A unit model offers only "peace_stand_1", which names no sprite motion: selecting it
        // keeps the unit's own animation.
        [Fact]
        public void SelectingTheUnitMotionNameKeepsTheModel()
        {
            ViewerOptionsForm form = NewForm<ViewerOptionsForm>();
            ComboBox motions = (ComboBox)Field(form, "animationCombo").GetValue(form);
            motions.Items.Add("peace_stand_1");
            motions.SelectedIndex = 0;
            AppContext.ItemGroup shown = AppContext.Map.Registry.Owner;

            Call(form, "OnAnimationSelected", EventArgs.Empty);
            Assert.Same(shown, AppContext.Map.Registry.Owner);
        }

        // The type items are numbered "01" to "14" in list order; the third is the axe list.
        [Fact]
        public void WeaponTypeShowsTheItemListAtItsPosition()
        {
            EntryEditorForm form = NewForm<EntryEditorForm>();
            ComboBox items = (ComboBox)Field(form, "itemComboBox").GetValue(form);
            List<string> axes = new List<string>();
            Field(form, "axeList").SetValue(form, axes);
            ((ComboBox)Field(form, "typeComboBox").GetValue(form)).Text = "03";

            // The sprite load that follows stops at the empty item text.
            Record.Exception(() => Call(form, "TypeComboBox_SelectedIndexChanged", EventArgs.Empty));
            Assert.Same(axes, items.DataSource);
        }
    }
}
