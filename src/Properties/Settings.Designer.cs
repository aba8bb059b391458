using System.Configuration;
using System.Drawing;

namespace OnlyOne.Properties
{
    // The board settings that SetProperties reads and Form1_FormClosing stores, kept per user.
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("False")]
        public bool SaveParameter
        {
            get { return (bool)this["SaveParameter"]; }
            set { this["SaveParameter"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("7, 7")]
        public Point GridDimension
        {
            get { return (Point)this["GridDimension"]; }
            set { this["GridDimension"] = value; }
        }

        // The colour defaults are Form1's backColor0, lineColor0 and highlightColor0.
        [UserScopedSetting()]
        [DefaultSettingValue("0, 0, 128")]
        public Color BackColor
        {
            get { return (Color)this["BackColor"]; }
            set { this["BackColor"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("219, 34, 86")]
        public Color LineColor
        {
            get { return (Color)this["LineColor"]; }
            set { this["LineColor"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("128, 51, 153, 255")]
        public Color HighlightColor
        {
            get { return (Color)this["HighlightColor"]; }
            set { this["HighlightColor"] = value; }
        }
    }
}
