using System.Configuration;
using System.Windows.Forms;
using System.Drawing;

namespace ImageProcessorModule.Properties
{
    [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed class Settings : ApplicationSettingsBase {

        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public Settings() {
        }

        public static Settings Default {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [SettingsProvider(typeof(IPMSettingsProvider))]
        [System.Diagnostics.DebuggerNonUserCode]
        [DefaultSettingValue("True")]
        public bool ApplyCropSettings {
            get { return (bool)this["ApplyCropSettings"]; }
            set { this["ApplyCropSettings"] = value; }
        }

        [UserScopedSetting]
        [SettingsProvider(typeof(IPMSettingsProvider))]
        [System.Diagnostics.DebuggerNonUserCode]
        [DefaultSettingValue("3")]
        public decimal WidthRatio {
            get { return (decimal)this["WidthRatio"]; }
            set { this["WidthRatio"] = value; }
        }

        [UserScopedSetting]
        [SettingsProvider(typeof(IPMSettingsProvider))]
        [System.Diagnostics.DebuggerNonUserCode]
        [DefaultSettingValue("4")]
        public decimal HeightRatio {
            get { return (decimal)this["HeightRatio"]; }
            set { this["HeightRatio"] = value; }
        }

        [UserScopedSetting]
        [SettingsProvider(typeof(IPMSettingsProvider))]
        [System.Diagnostics.DebuggerNonUserCode]
        [DefaultSettingValue("0")]
        public int Brightness {
            get { return (int)this["Brightness"]; }
            set { this["Brightness"] = value; }
        }

        [UserScopedSetting]
        [SettingsProvider(typeof(IPMSettingsProvider))]
        [System.Diagnostics.DebuggerNonUserCode]
        [DefaultSettingValue("0")]
        public int Contrast {
            get { return (int)this["Contrast"]; }
            set { this["Contrast"] = value; }
        }

        [UserScopedSetting]
        [SettingsProvider(typeof(IPMSettingsProvider))]
        [System.Diagnostics.DebuggerNonUserCode]
        [DefaultSettingValue("1")]
        public float Gamma {
            get { return (float)this["Gamma"]; }
            set { this["Gamma"] = value; }
        }

        [UserScopedSetting]
        [SettingsProvider(typeof(IPMSettingsProvider))]
        [System.Diagnostics.DebuggerNonUserCode]
        [DefaultSettingValue("0")]
        public int Sharpness {
            get { return (int)this["Sharpness"]; }
            set { this["Sharpness"] = value; }
        }

        [UserScopedSetting]
        [SettingsProvider(typeof(IPMSettingsProvider))]
        [System.Diagnostics.DebuggerNonUserCode]
        [DefaultSettingValue("0, 0")]
        public Point ProcessingWindowLocation {
            get { return (Point)this["ProcessingWindowLocation"]; }
            set { this["ProcessingWindowLocation"] = value; }
        }

        [UserScopedSetting]
        [SettingsProvider(typeof(IPMSettingsProvider))]
        [System.Diagnostics.DebuggerNonUserCode]
        [DefaultSettingValue("False")]
        public bool ResizingEnabled {
            get { return (bool)this["ResizingEnabled"]; }
            set { this["ResizingEnabled"] = value; }
        }

        [UserScopedSetting]
        [SettingsProvider(typeof(IPMSettingsProvider))]
        [System.Diagnostics.DebuggerNonUserCode]
        [DefaultSettingValue("0, 0")]
        public Size ResultSize {
            get { return (Size)this["ResultSize"]; }
            set { this["ResultSize"] = value; }
        }

        [UserScopedSetting]
        [SettingsProvider(typeof(IPMSettingsProvider))]
        [System.Diagnostics.DebuggerNonUserCode]
        [DefaultSettingValue("40")]
        public int ZoomV2 {
            get { return (int)this["ZoomV2"]; }
            set { this["ZoomV2"] = value; }
        }

        [UserScopedSetting]
        [SettingsProvider(typeof(IPMSettingsProvider))]
        [System.Diagnostics.DebuggerNonUserCode]
        [DefaultSettingValue("40")]
        public int VerticalOffsetV2 {
            get { return (int)this["VerticalOffsetV2"]; }
            set { this["VerticalOffsetV2"] = value; }
        }

        [UserScopedSetting]
        [SettingsProvider(typeof(IPMSettingsProvider))]
        [System.Diagnostics.DebuggerNonUserCode]
        [DefaultSettingValue("50")]
        public int HorizontalOffsetV2 {
            get { return (int)this["HorizontalOffsetV2"]; }
            set { this["HorizontalOffsetV2"] = value; }
        }

        [UserScopedSetting]
        [SettingsProvider(typeof(IPMSettingsProvider))]
        [System.Diagnostics.DebuggerNonUserCode]
        [DefaultSettingValue("0")]
        public int FrameEffect {
            get { return (int)this["FrameEffect"]; }
            set { this["FrameEffect"] = value; }
        }

        [UserScopedSetting]
        [SettingsProvider(typeof(IPMSettingsProvider))]
        [System.Diagnostics.DebuggerNonUserCode]
        [DefaultSettingValue("30")]
        public uint RoundedCornerRad {
            get { return (uint)this["RoundedCornerRad"]; }
            set { this["RoundedCornerRad"] = value; }
        }

        [UserScopedSetting]
        [SettingsProvider(typeof(IPMSettingsProvider))]
        [System.Diagnostics.DebuggerNonUserCode]
        [DefaultSettingValue("White")]
        public Color RoundedCornerBackground {
            get { return (Color)this["RoundedCornerBackground"]; }
            set { this["RoundedCornerBackground"] = value; }
        }

        [UserScopedSetting]
        [SettingsProvider(typeof(IPMSettingsProvider))]
        [System.Diagnostics.DebuggerNonUserCode]
        [DefaultSettingValue("False")]
        public bool EnlargeEnabled {
            get { return (bool)this["EnlargeEnabled"]; }
            set { this["EnlargeEnabled"] = value; }
        }
    }
}
