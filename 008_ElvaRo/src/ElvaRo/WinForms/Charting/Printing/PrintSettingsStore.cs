/*
 * Persists print options as JSON in a file under the local application data folder, named after
 * the current app domain. Each property getter loads and deserializes the whole file and returns
 * one field. Each setter loads the file, changes one field and writes the whole object back, so
 * every access does file I/O and nothing is cached in memory. OurSettings is the serialized shape,
 * and its constructor holds the defaults used when the file is created or can't be read. I/O
 * failures are swallowed: reads fall back to defaults and writes are dropped.
 */
using System;


using System.IO;
using System.Text.Json;
using System.Reflection;
using System.Drawing;
using System.Drawing.Printing;

namespace ElvaRo.WinForms.Charting.Printing
{
    class PrintSettingsStore
    {
        #region Print settings.
        /// <summary>
        /// Holds the empty default when nothing has been saved; PrintProvider draws a heading only
        /// when this text is non-empty.
        /// </summary>
        internal string Heading
        {
            get
            {
                var internalS = GetOurCurrentSettings();
                return internalS.HeadingText;
            }
            set
            {
                var internalS = GetOurCurrentSettings();
                internalS.HeadingText = value;
                SaveOurCurrentSettings(internalS);
            }
        }

        internal string Footer
        {
            get
            {
                var internalS = GetOurCurrentSettings();
                return internalS.FooterText;
            }
            set
            {
                var internalS = GetOurCurrentSettings();
                internalS.FooterText = value;
                SaveOurCurrentSettings(internalS);
            }
        }

        /// <summary>
        /// Item1 reports whether the file held a usable font. A missing name or a zero size gives
        /// false and a 14 pt Arial. Each get creates a new Font that the caller must dispose. The
        /// setter ignores Item1 and stores Item2's name, size and style.
        /// </summary>
        internal ValueTuple<bool, Font> HeadingFont_Empty_ExplicitFontProvided
        {
            get
            {
                var internalS = GetOurCurrentSettings();
                if (string.IsNullOrEmpty(internalS.HeadingFont) || internalS.HeadingFontSize == 0)
                {
                    return new ValueTuple<bool, Font>(false, new Font("Arial", 14));
                }
                else
                {
                    // The stored size is cast from double to float, and the style int is cast back
                    // to FontStyle flags; for example, 3 means Bold and Italic.
                    return new ValueTuple<bool, Font>(true, new Font(internalS.HeadingFont, (float)internalS.HeadingFontSize, (FontStyle)internalS.HeadingFontStyle));
                }
            }
            set
            {
                var internalS = GetOurCurrentSettings();
                internalS.HeadingFont = value.Item2.Name;
                internalS.HeadingFontSize = value.Item2.Size;
                internalS.HeadingFontStyle = (int)value.Item2.Style;
                SaveOurCurrentSettings(internalS);
            }
        }

        internal ValueTuple<bool, Font> FooterFont_Empty_ExplicitFontProvided
        {
            get
            {
                var internalS = GetOurCurrentSettings();
                if (string.IsNullOrEmpty(internalS.FooterFont) || internalS.FooterFontSize == 0)
                {
                    return new ValueTuple<bool, Font>(false, new Font("Arial", 14));
                }
                else
                {
                    // Same rules as the heading font.
                    return new ValueTuple<bool, Font>(true, new Font(internalS.FooterFont, (float)internalS.FooterFontSize, (FontStyle)internalS.FooterFontStyle));
                }
            }
            set
            {
                var internalS = GetOurCurrentSettings();
                internalS.FooterFont = value.Item2.Name;
                internalS.FooterFontSize = value.Item2.Size;
                internalS.FooterFontStyle = (int)value.Item2.Style;
                SaveOurCurrentSettings(internalS);
            }
        }

        /// <summary>
        /// The four margins default to 25 through the OurSettings constructor. PrintProvider uses
        /// them only until OnPrint replaces them with the page's margins.
        /// </summary>
        public int marginLeft
        {
            get
            {
                var internalS = GetOurCurrentSettings();
                return internalS.HeadingMarginLeft;
            }
            set
            {
                var internalS = GetOurCurrentSettings();
                internalS.HeadingMarginLeft = value;
                SaveOurCurrentSettings(internalS);
            }
        }

        public int marginTop
        {
            get
            {
                var internalS = GetOurCurrentSettings();
                return internalS.HeadingMarginRight;
            }
            set
            {
                var internalS = GetOurCurrentSettings();
                internalS.HeadingMarginRight = value;
                SaveOurCurrentSettings(internalS);
            }
        }
        public int marginRight
        {
            get
            {
                var internalS = GetOurCurrentSettings();
                return internalS.FooterMarginLeft;
            }
            set
            {
                var internalS = GetOurCurrentSettings();
                internalS.FooterMarginLeft = value;
                SaveOurCurrentSettings(internalS);
            }
        }
        public int marginBottom
        {
            get
            {
                var internalS = GetOurCurrentSettings();
                return internalS.FooterMarginRight;
            }
            set
            {
                var internalS = GetOurCurrentSettings();
                internalS.FooterMarginRight = value;
                SaveOurCurrentSettings(internalS);
            }
        }

        public bool PrintBackground
        {
            get
            {
                var internalS = GetOurCurrentSettings();
                return internalS.PrintBackground;
            }
            set
            {
                var internalS = GetOurCurrentSettings();
                internalS.PrintBackground = value;
                SaveOurCurrentSettings(internalS);
            }
        }

        public bool PrintGraph
        {
            get
            {
                var internalS = GetOurCurrentSettings();
                return internalS.PrintGraph;
            }
            set
            {
                var internalS = GetOurCurrentSettings();
                internalS.PrintGraph = value;
                SaveOurCurrentSettings(internalS);
            }
        }
        public bool KeepAspectRatio
        {
            get
            {
                var internalS = GetOurCurrentSettings();
                return internalS.KeepAspectRatio;
            }
            set
            {
                var internalS = GetOurCurrentSettings();
                internalS.KeepAspectRatio = value;
                SaveOurCurrentSettings(internalS);
            }
        }
        public bool HighResolution
        {
            get
            {
                var internalS = GetOurCurrentSettings();
                return internalS.HighResolution;
            }
            set
            {
                var internalS = GetOurCurrentSettings();
                internalS.HighResolution = value;
                SaveOurCurrentSettings(internalS);
            }
        }
        /// <summary>
        /// Persisted like the other flags, defaulting to false.
        /// </summary>
        public bool PrintBorderText
        {
            get
            {
                var internalS = GetOurCurrentSettings();
                return internalS.PrintBorderText;
            }
            set
            {
                var internalS = GetOurCurrentSettings();
                internalS.PrintBorderText = value;
                SaveOurCurrentSettings(internalS);
            }
        }
        public bool RasterExport
        {
            get
            {
                var internalS = GetOurCurrentSettings();
                return internalS.RasterExport;
            }
            set
            {
                var internalS = GetOurCurrentSettings();
                internalS.RasterExport = value;
                SaveOurCurrentSettings(internalS);
            }
        }

        // Page orientation chosen in the preview (Preview reads and writes it beside the other
        // options, stored like them).
        internal bool Landscape
        {
            get
            {
                var internalS = GetOurCurrentSettings();
                return internalS.Landscape;
            }
            set
            {
                var internalS = GetOurCurrentSettings();
                internalS.Landscape = value;
                SaveOurCurrentSettings(internalS);
            }
        }

        /// <summary>
        /// Holds no state; every value comes from the file at the moment it is accessed.
        /// </summary>
        public PrintSettingsStore()
        {
        }

        /// <summary>
        /// JSON-related class used for loading-saving current settings
        /// </summary>
        internal class OurSettings
        {
            public bool PrintBackground
            {
                get;
                set;
            }
            public bool PrintGraph
            {
                get;
                set;
            }
            public bool HighResolution
            {
                get;
                set;
            }
            public bool KeepAspectRatio
            {
                get;
                set;
            }
            public bool PrintBorderText
            {
                get;
                set;
            }
            public bool RasterExport
            {
                get;
                set;
            }
            public bool Landscape
            {
                get;
                set;
            }

            public int HeadingMarginLeft
            {
                get;
                set;
            }
            public int HeadingMarginRight
            {
                get;
                set;
            }
            public int FooterMarginLeft
            {
                get;
                set;
            }
            public int FooterMarginRight
            {
                get;
                set;
            }

            public string HeadingText
            {
                get;
                set;
            }
            public string FooterText
            {
                get;
                set;
            }

            public string HeadingFont
            {
                get;
                set;
            }
            public double HeadingFontSize
            {
                get;
                set;
            }
            public int HeadingFontStyle
            {
                get;
                set;
            }


            public string FooterFont
            {
                get;
                set;
            }
            public double FooterFontSize
            {
                get;
                set;
            }
            public int FooterFontStyle
            {
                get;
                set;
            }

            /// <summary>
            /// These values fill a newly created file and are returned whenever reading fails. A
            /// JSON file that lacks a property also keeps the value set here, because
            /// System.Text.Json sets properties on an object created by this constructor.
            /// </summary>
            public OurSettings()
            {
                PrintBackground = true;
                PrintGraph = true;
                HighResolution = false;
                KeepAspectRatio = true;
                PrintBorderText = false;
                RasterExport = true;

                HeadingMarginLeft = 25;
                HeadingMarginRight = 25;
                FooterMarginLeft = 25;
                FooterMarginRight = 25;

                HeadingText = FooterText = "";

                HeadingFont = FooterFont = "Arial";
                // A size of 14 is nonzero, so the font getters report an explicit 14 pt Arial with
                // Item1 true.
                HeadingFontSize = FooterFontSize = 14;
                HeadingFontStyle = FooterFontStyle = 0;
            }
        }

        /// <summary>
        /// When the file is missing, creates its directory and writes the serialized defaults. The
        /// deletion in the catch runs only if serialization or writing throws.
        /// </summary>
        private void VerifyFileExistence(string fileName)
        {
            if (System.IO.File.Exists(fileName) == false)
            {
                string dirPath = System.IO.Path.GetDirectoryName(fileName);
                if (System.IO.Directory.Exists(dirPath) == false)
                {
                    System.IO.Directory.CreateDirectory(dirPath);
                }
                using (StreamWriter fileWriter = System.IO.File.CreateText(fileName))
                {
                    try
                    {
                        var defaultSettings = new OurSettings();
                        string serializedResult = JsonSerializer.Serialize(defaultSettings);
                        fileWriter.Write(serializedResult);
                        return;
                    }
                    catch
                    {
                        System.IO.File.Delete(fileName);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Joins LocalApplicationData, a fixed subfolder, the "Preview" prefix, the app domain's
        /// friendly name and a suffix. No separator comes before the friendly name, so "Viewer.exe"
        /// gives PreviewViewer.exe-printsettings.json.
        /// </summary>
        string GetOurCurrentSettingsFile()
        {
            string assemblyName = Assembly.GetEntryAssembly().GetName().Name;
            string fileName = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\LightningChart\\Preview" + AppDomain.CurrentDomain.FriendlyName + "-printsettings.json";
            return fileName;
        }

        /// <summary>
        /// Creates the file first if needed, then deserializes it. Any exception, including one
        /// from a malformed file, falls through to a fresh default object.
        /// </summary>
        OurSettings GetOurCurrentSettings()
        {
            try
            {
                string fileName = GetOurCurrentSettingsFile();
                VerifyFileExistence(fileName);
                using (StreamReader r = new StreamReader(fileName))
                {
                    string json = r.ReadToEnd();

                    OurSettings ourExistingSettings = JsonSerializer.Deserialize<OurSettings>(json);
                    return ourExistingSettings;
                }
            }
            catch
            {
                //not significant.
            }
            OurSettings newEmptyPlaceholder = new OurSettings();
            return newEmptyPlaceholder;
        }

        /// <summary>
        /// Rewrites the entire file with the serialized object; the StreamWriter overwrites the
        /// existing content. Failures are ignored, so a change can be lost without notice.
        /// </summary>
        void SaveOurCurrentSettings(OurSettings ourSettingsToBeSaved)
        {
            try
            {
                string fileName = GetOurCurrentSettingsFile();
                VerifyFileExistence(fileName);
                string content = JsonSerializer.Serialize(ourSettingsToBeSaved);
                using (StreamWriter w = new StreamWriter(fileName))
                {
                    w.Write(content);
                }
            }
            catch
            {

            }
        }
        #endregion

    }
}
