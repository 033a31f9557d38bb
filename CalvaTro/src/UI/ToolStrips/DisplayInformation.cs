/*
 * Picks a tool strip color table that matches the current Windows visual style. The static
 * constructor subscribes to user preference changes and runs SetScheme once, and every change runs
 * it again, so ColorTable and ColorScheme follow theme switches. SetScheme reads the theme file
 * path from uxtheme and matches its file name against known style files, and for Luna also against
 * the color scheme. A match loads a custom table from an embedded resource; anything else falls
 * back to the default table.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Text;
using Microsoft.Win32;

namespace CalvaTro.UI.ToolStrips
{
    public static class DisplayInformation
    {
        /// <summary>
        /// Fills the first buffer with the current theme file path; the color and size buffers are
        /// passed as null with zero length because only the file is used.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("uxtheme.dll",
           CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int GetCurrentThemeName(
           System.Text.StringBuilder pszThemeFileName, int dwMaxNameChars,
           System.Text.StringBuilder pszColorBuff, int dwMaxColorChars,
           System.Text.StringBuilder pszSizeBuff, int cchMaxSizeChars);

        /// <summary>
        /// Known theme file names and Luna color schemes; every comparison against them ignores
        /// case.
        /// </summary>
        private const string lunaFileName = "luna.msstyles";
        private const string lunaBlueColorScheme = "NormalColor";
        private const string lunaOliveColorScheme = "HomeStead";
        private const string lunaSilverColorScheme = "Metallic";

        private const string zuneFileName = "zune.msstyles";
        private const string royaleFileName = "royale.msstyles";
        private const string aeroFileName = "aero.msstyles";

        /// <summary>
        /// Both fields are per thread, so a value set by SetScheme is seen only on the thread that
        /// ran it; other threads read null.
        /// </summary>
        [ThreadStatic]
        private static string colorScheme;
        [ThreadStatic]
        private static IColorTable colorTable;

        public static string ColorScheme
        {
            get
            {
                return colorScheme;
            }
        }

        public static IColorTable ColorTable
        {
            get
            {
                return colorTable;
            }
        }

        static DisplayInformation()
        {
            SystemEvents.UserPreferenceChanged += new UserPreferenceChangedEventHandler(OnUserPreferenceChanged);
            SetScheme();
        }

        private static void OnUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            SetScheme();
        }

        private static void SetScheme()
        {
            if (VisualStyleRenderer.IsSupported)
            {
                colorScheme = VisualStyleInformation.ColorScheme;
                // Styles are supported but turned off by the user: the scheme is updated and the
                // method returns, leaving the previous table in place, which is null on a thread's
                // first run.
                if (!VisualStyleInformation.IsEnabledByUser)
                {
                    return;
                }
                StringBuilder fileName = new StringBuilder(512);
                // The return value is ignored; if the buffer stays empty, the name matches nothing
                // and the default table is used.
                GetCurrentThemeName(fileName, fileName.Capacity, null, 0, null, 0);
                string file = fileName.ToString();
                // Only the file name part is compared, so a path ending in Luna.msstyles matches
                // lunaFileName.
                if (String.Compare(lunaFileName, Path.GetFileName(file), true) == 0)
                {
                    // Luna's three known color schemes each have their own table; any other Luna
                    // scheme gets the default table.
                    if (String.Compare(colorScheme, lunaBlueColorScheme, true) == 0)
                    {
                        CustomColorTable cct = new CustomColorTable();
                        cct.Load(Properties.Resources.lunaBlueColorTable);
                        colorTable = cct;
                    }
                    else if (String.Compare(colorScheme, lunaOliveColorScheme, true) == 0)
                    {
                        CustomColorTable cct = new CustomColorTable();
                        cct.Load(Properties.Resources.lunaOliveColorTable);
                        colorTable = cct;
                    }
                    else if (String.Compare(colorScheme, lunaSilverColorScheme, true) == 0)
                    {
                        CustomColorTable cct = new CustomColorTable();
                        cct.Load(Properties.Resources.lunaSilverColorTable);
                        colorTable = cct;
                    }
                    else
                    {
                        colorTable = new DefaultColorTable();
                    }

                }
                else if (String.Compare(zuneFileName, Path.GetFileName(file), true) == 0)
                {
                    CustomColorTable cct = new CustomColorTable();
                    cct.Load(Properties.Resources.zuneColorTable);
                    colorTable = cct;
                }
                else if (String.Compare(royaleFileName, Path.GetFileName(file), true) == 0)
                {
                    CustomColorTable cct = new CustomColorTable();
                    cct.Load(Properties.Resources.royaleColorTable);
                    colorTable = cct;
                }
                else if (String.Compare(aeroFileName, Path.GetFileName(file), true) == 0)
                {
                    CustomColorTable cct = new CustomColorTable();
                    cct.Load(Properties.Resources.aeroColorTable);
                    colorTable = cct;
                }
                else
                {
                    colorTable = new DefaultColorTable();
                }
            }
            else
            {
                // Without visual style support, the default table is always used.
                colorTable = new DefaultColorTable();
            }
        }
    }
}
