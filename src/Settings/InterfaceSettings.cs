/*
 * Every property is static and maps to one or more named string values under a per-user registry
 * subkey of Software. Each access creates a new StringSettings, which opens or creates that
 * subkey, so nothing is cached and a written value is seen by the next read. The grid sizes also
 * fall back to their defaults when parsing fails, while Position, the integer getters and Autosave
 * parse without a guard. Flags are written with bool.ToString, giving "True" or "False".
 */
using System;
using System.Collections;
using System.Drawing;
using Quaratia.Legacy.Version3_1.DocumentModel;
using Microsoft.Win32;

namespace Quaratia.Legacy.Version3_1.Settings
{
	/// <summary>
	/// Static access to the interface preferences kept under the per-user "Software\Quaratia RP"
	/// registry key. Every value is stored as a string, and each getter falls back to a built-in
	/// default when its value is absent.
	/// </summary>
	internal class InterfaceSettings
	{
        /// <summary>
        /// Private constructor: the class is used only through its static members.
        /// </summary>
        private InterfaceSettings()
        {
        }

        /// <summary>
        /// A new wrapper on every call, so a getter that reads several values reopens the subkey
        /// each time.
        /// </summary>
        private static StringSettings InterfaceStringSettings
        {
            get { return new StringSettings(); }
        }

        /// <summary>
        /// Defaults to 0.125 by 0.125 inches.
        /// </summary>
        public static SizeF GridSizeInches
        {
            get
            {
                float width = .125f;
                float height = .125f;
                try
                {
                    // Only the width value is tested; when it exists the height is parsed too. A
                    // failed parse is swallowed, but width keeps a value already parsed: a width
                    // that parses to 0.5 with an unparsable height yields 0.5 by 0.125.
                    if (InterfaceStringSettings["gridwidth-inches"] != null)
                    {
                        width = float.Parse(InterfaceStringSettings["gridwidth-inches"]);
                        height = float.Parse(InterfaceStringSettings["gridheight-inches"]);
                    }
                }
                catch
                {
                }
                return new SizeF(width, height);
            }
            set
            {
                // float.ToString and float.Parse both use the current culture, so values
                // round-trip as long as that culture stays the same.
                InterfaceStringSettings["gridwidth-inches"] = value.Width.ToString();
                InterfaceStringSettings["gridheight-inches"] = value.Height.ToString();
            }
        }

        /// <summary>
        /// Defaults to 10 by 10 pixels, with the same partial-parse behaviour as GridSizeInches.
        /// </summary>
        public static SizeF GridSizePixels
        {
            get
            {
                float width = 10;
                float height = 10;
                try
                {
                    if (InterfaceStringSettings["gridwidth-pixels"] != null)
                    {
                        width = float.Parse(InterfaceStringSettings["gridwidth-pixels"]);
                        height = float.Parse(InterfaceStringSettings["gridheight-pixels"]);
                    }
                }
                catch
                {
                }
                return new SizeF(width, height);
            }
            set
            {
                InterfaceStringSettings["gridwidth-pixels"] = value.Width.ToString();
                InterfaceStringSettings["gridheight-pixels"] = value.Height.ToString();
            }
        }
        /// <summary>
        /// Defaults to 0.25 by 0.25 centimetres, with the same partial-parse behaviour.
        /// </summary>
        public static SizeF GridSizeCentimeters
        {
            get
            {
                float width = .25f;
                float height = .25f;
                try
                {
                    if (InterfaceStringSettings["gridwidth-centimeters"] != null)
                    {
                        width = float.Parse(InterfaceStringSettings["gridwidth-centimeters"]);
                        height = float.Parse(InterfaceStringSettings["gridheight-centimeters"]);
                    }
                }
                catch
                {
                }
                return new SizeF(width, height);
            }
            set
            {
                InterfaceStringSettings["gridwidth-centimeters"] = value.Width.ToString();
                InterfaceStringSettings["gridheight-centimeters"] = value.Height.ToString();
            }
        }


        /// <summary>
        /// Reads slots RecentFile1 through RecentFile{numFiles} and skips empty ones: with slots 1
        /// and 3 set and numFiles 3, the result has two entries. A numFiles of zero or less yields
        /// an empty array.
        /// </summary>
        public static string[] GetRecentlyUsedFiles(int numFiles)
        {
            ArrayList files = new ArrayList();
            for (int i = 1; i <= numFiles; i++)
            {
                string key = string.Format("RecentFile{0}", i);
                object val = InterfaceStringSettings[key];
                if (val != null)
                {
                    files.Add(val.ToString());
                }
            }
            return (string[])files.ToArray(typeof (string));
        }

        /// <summary>
        /// Writes the first numFiles names to slots 1..numFiles and deletes slots beyond
        /// fileNames.Length. For example, two names with numFiles 4 fill slots 1 and 2 and clear
        /// slots 3 and 4; names past numFiles are not stored.
        /// </summary>
        public static void SetRecentlyUsedFiles(string[] fileNames, int numFiles)
        {
            for (int i = 1; i <= numFiles; i++)
            {
                string key = string.Format("RecentFile{0}", i);
                if (i > fileNames.Length)
                {
                    if (InterfaceStringSettings[key] != null)
                        InterfaceStringSettings.Remove(key);
                }
                else
                {
                    InterfaceStringSettings[key] = fileNames[i - 1];
                }
            }
        }

       

        /// <summary>
        /// Any stored text other than exactly "False" reads as true, and a missing value also gives
        /// true.
        /// </summary>
        public static bool SnapToGrid
        {
            get
            {
                if (InterfaceStringSettings["snaptogrid"] != null)
                {
                    if (InterfaceStringSettings["snaptogrid"].Equals("False"))
                        return false;
                    else
                        return true;
                }
                else
                {
                    return true;
                }
            }

            set
            {
                InterfaceStringSettings["snaptogrid"] = value.ToString();
            }
        }

        /// <summary>
        /// A missing value gives GridStyle.Dots; otherwise GridStyleFunctions converts the stored
        /// text, and the setter uses its counterpart to produce it.
        /// </summary>
        public static GridStyle GridStyle
        {
            get
            {
                if (InterfaceStringSettings["gridstyle"] != null)
                {
                    return GridStyleFunctions.GetGridStyle(InterfaceStringSettings["gridstyle"]);
                }
                else
                    return GridStyle.Dots;
            }
            set
            {
                InterfaceStringSettings["gridstyle"] = GridStyleFunctions.GetString(value);
            }
        }


        /// <summary>
        /// Same text rule as SnapToGrid, but a missing value gives false.
        /// </summary>
        public static bool Maximized
        {
            get
            {
                if (InterfaceStringSettings["max"] != null)
                {
                    if (InterfaceStringSettings["max"].Equals("False"))
                        return false;
                    else
                        return true;
                }
                else
                {
                    return false;
                }
            }

            set
            {
                InterfaceStringSettings["max"] = value.ToString();
            }
        }

        /// <summary>
        /// Only the x value is tested; when present, y, width and height are parsed as well.
        /// Negative x or y are raised to 0 while width and height stay, so a stored (-8, 20, 1024,
        /// 768) becomes (0, 20, 1024, 768). Defaults are 0, 0, 800 by 600.
        /// </summary>
        public static Rectangle Position
        {
            get
            {
                int x = 0, y = 0, width = 800, height = 600;
                if (InterfaceStringSettings["x"] != null)
                {
                    x = int.Parse(InterfaceStringSettings["x"]);
                    y = int.Parse(InterfaceStringSettings["y"]);
                    width = int.Parse(InterfaceStringSettings["width"]);
                    height = int.Parse(InterfaceStringSettings["height"]);
                }
                if (x < 0)
                    x = 0;
                if (y < 0)
                    y = 0;
                return new Rectangle(x, y, width, height);
            }

            set
            {
                InterfaceStringSettings["x"] = value.X.ToString();
                InterfaceStringSettings["y"] = value.Y.ToString();
                InterfaceStringSettings["width"] = value.Width.ToString();
                InterfaceStringSettings["height"] = value.Height.ToString();
            }
        }

        /// <summary>
        /// Only exactly "False" gives false; a missing value gives true.
        /// </summary>
        public static bool ShowHelpOnLaunch
        {
            get
            {
                if (InterfaceStringSettings["showhelp"] != null)
                {
                    if (InterfaceStringSettings["showhelp"].Equals("False"))
                        return false;
                    else
                        return true;
                }
                else
                {
                    return true;
                }
            }

            set
            {
                InterfaceStringSettings["showhelp"] = value.ToString();
            }
        }

        /// <summary>
        /// Same rule: only "False" gives false, and a missing value gives true.
        /// </summary>
        public static bool MaskReferences
        {
            get
            {
                if (InterfaceStringSettings["maskref"] != null)
                {
                    if (InterfaceStringSettings["maskref"].Equals("False"))
                        return false;
                    else
                        return true;
                }
                else
                {
                    return true;
                }
            }

            set
            {
                InterfaceStringSettings["maskref"] = value.ToString();
            }
        }

        public static bool MaskTemplates
        {
            get
            {
                if (InterfaceStringSettings["masktemp"] != null)
                {
                    if (InterfaceStringSettings["masktemp"].Equals("False"))
                        return false;
                    else
                        return true;
                }
                else
                {
                    return true;
                }
            }

            set
            {
                InterfaceStringSettings["masktemp"] = value.ToString();
            }
        }

        public static bool MaskHyperlinks
        {
            get
            {
                if (InterfaceStringSettings["masklinks"] != null)
                {
                    if (InterfaceStringSettings["masklinks"].Equals("False"))
                        return false;
                    else
                        return true;
                }
                else
                {
                    return true;
                }
            }

            set
            {
                InterfaceStringSettings["masklinks"] = value.ToString();
            }
        }

        /// <summary>
        /// Same rule as the other flags, defaulting to true.
        /// </summary>
        public static bool ShowFootnotes
        {
            get
            {
                if (InterfaceStringSettings["showfoot"] != null)
                {
                    if (InterfaceStringSettings["showfoot"].Equals("False"))
                        return false;
                    else
                        return true;
                }
                else
                {
                    return true;
                }
            }

            set
            {
                InterfaceStringSettings["showfoot"] = value.ToString();
            }
        }

        /// <summary>
        /// Defaults to 200; a stored value goes through int.Parse.
        /// </summary>
        public static int LeftSidebarWidth
        {
            get
            {
                if (InterfaceStringSettings["leftbarwidth"] != null)
                {
                    return int.Parse(InterfaceStringSettings["leftbarwidth"]);
                }
                else
                {
                    return 200;
                }
            }

            set
            {
                InterfaceStringSettings["leftbarwidth"] = value.ToString();
            }

        }
        /// <summary>
        /// Defaults to 250; a stored value goes through int.Parse.
        /// </summary>
        public static int RightSidebarWidth
        {
            get
            {
                if (InterfaceStringSettings["rightbarwidth"] != null)
                {
                    return int.Parse(InterfaceStringSettings["rightbarwidth"]);
                }
                else
                {
                    return 250;
                }
            }

            set
            {
                InterfaceStringSettings["rightbarwidth"] = value.ToString();
            }
        }

        /// <summary>
        /// Defaults to 100; a stored value goes through int.Parse.
        /// </summary>
        public static int PageNotesHeight
        {
            get
            {
                if (InterfaceStringSettings["pagenotesheight"] != null)
                {
                    return int.Parse(InterfaceStringSettings["pagenotesheight"]);
                }
                else
                {
                    return 100;
                }
            }

            set
            {
                InterfaceStringSettings["pagenotesheight"] = value.ToString();
            }

        }

        /// <summary>
        /// Unlike the other flags, this uses bool.Parse, which accepts "True" or "False" in any
        /// letter case and throws FormatException on other text. A missing value gives true.
        /// </summary>
        public static bool Autosave
        {
            get
            {
                if (InterfaceStringSettings["autosave"] != null)
                    return bool.Parse(InterfaceStringSettings["autosave"]);
                else
                    return true;
            }
            set
            {
                InterfaceStringSettings["autosave"] = value.ToString();
            }
        }

        /// <summary>
        /// Defaults to 15 when no value is stored.
        /// </summary>
        public static int AutosaveInterval
        {
            get
            {
                if (InterfaceStringSettings["autosaveinterval"] != null)
                    return int.Parse(InterfaceStringSettings["autosaveinterval"]);
                else
                    return 15;
            }
            set
            {
                InterfaceStringSettings["autosaveinterval"] = value.ToString();
            }
        }

        /// <summary>
        /// Returns the stored text, or an empty string when no value is stored.
        /// </summary>
        public static string LicenseKey
        {
            get
            {
                if (InterfaceStringSettings["licensekey"] != null)
                    return InterfaceStringSettings["licensekey"];
                else
                    return "";
            }
            set
            {
                InterfaceStringSettings["licensekey"] = value;
            }
        }

        public static string LastExtensionKey
        {
            get
            {
                // Same fallback as LicenseKey, written with the null-coalescing operator.
                return InterfaceStringSettings["xk"] ?? "";
            }

            set
            {
                InterfaceStringSettings["xk"] = value;
            }
        }

        /// <summary>
        /// Thin string view over the registry subkey opened in its constructor.
        /// </summary>
        private class StringSettings
        {
            private RegistryKey _QuaratiaRpKey;
            public StringSettings()
            {
                // CreateSubKey opens the key or creates it when missing, so the constructor also
                // creates "Software\Quaratia RP" on first use.
                RegistryKey swkey = Registry.CurrentUser.CreateSubKey("Software");
                _QuaratiaRpKey = swkey.CreateSubKey("Quaratia RP");
            }

            /// <summary>
            /// The getter returns null for a missing value, which the callers above test for; the
            /// setter stores the string and replaces any existing value.
            /// </summary>
            public string this[string key]
            {
                get
                {
                    return (string) _QuaratiaRpKey.GetValue(key);
                }

                set
                {
                    _QuaratiaRpKey.SetValue(key, value);
                }
            }

            /// <summary>
            /// Checks for the value first and deletes with throwOnMissingValue false, so removing
            /// an absent name does nothing.
            /// </summary>
            public void Remove(string key)
            {
                if (_QuaratiaRpKey.GetValue(key) != null)
                    _QuaratiaRpKey.DeleteValue(key, false);
            }
        }

	}
}
