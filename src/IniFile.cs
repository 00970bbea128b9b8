using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace MineRia
{
    /// <summary>
    /// Wraps the Win32 profile API for one INI file; each call reads or writes the file directly,
    /// with nothing cached here.
    /// </summary>
    public class IniFile
    {
        public string path = string.Empty;

        /// <summary>
        /// A file name without a full path is looked up by the profile API in the Windows
        /// directory, not the working directory.
        /// </summary>
        public IniFile(string INIPath)
        {
            path = INIPath;
        }

        [DllImport("kernel32")]
        static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32")]
        static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        #region WriteValue()
        /// <summary>
        /// Write a section, key, value to the INI file
        /// </summary>
        public void WriteValue(string Section, string Key, string Value)
        {
            // In the profile API, a null Value deletes the key and a null Key deletes the whole
            // section.
            WritePrivateProfileString(Section, Key, Value, this.path);
        }

        /// <summary>
        /// Write a section, key, value to the INI file
        /// </summary>
        public void WriteValue(string Section, string Key, object Value)
        {
            // Value must not be null, since ToString is called on it.
            WritePrivateProfileString(Section, Key, Value.ToString(), this.path);
        }
        #endregion

        #region ReadValue()

        /// <summary>
        /// Read a settings value from the INI file
        /// </summary>
        private string readValueString(string Section, string Key, string Default)
        {
            // The buffer holds 255 characters, so the API returns a stored value longer than 254
            // characters cut short.
            StringBuilder retVal = new StringBuilder(255);
            GetPrivateProfileString(Section, Key, Default, retVal, 255, this.path);
            return retVal.ToString();
        }

        /// <summary>
        /// Passed as the default to the profile API, so getting it back means the key or section is
        /// absent. A key present with an empty value reads as an empty string, not as missing.
        /// </summary>
        static string ms_strNull = "_%NUL%_";

        /// <summary>
        /// Read a settings value from the INI file
        /// </summary>
        public DateTime ReadValue(string strSection, string strSetting, DateTime dtDefault)
        {
            DateTime dtReturn = DateTime.MinValue;
            string strValue = this.readValueString(strSection, strSetting, ms_strNull);
            if (strValue == ms_strNull)
            {
                return (dtDefault);
            }
            else
            {
                // A present but unparsable value yields DateTime.MinValue, not dtDefault; the same
                // holds for false, 0 and 0.0 in the other overloads.
                DateTime.TryParse(strValue, out dtReturn);
                return (dtReturn);
            }

        }

        /// <summary>
        /// Read a settings value from the INI file
        /// </summary>
        public string ReadValue(string strSection, string strSetting, string strDefault)
        {
            string strValue = this.readValueString(strSection, strSetting, ms_strNull);
            if (strValue == ms_strNull)
            {
                return strDefault;
            }
            else
            {
                return strValue;
            }
        }

        /// <summary>
        /// Read a settings value from the INI file
        /// </summary>
        public bool ReadValue(string strSection, string strSetting, bool bDefault)
        {
            bool bReturn = false;

            string strValue = this.readValueString(strSection, strSetting, ms_strNull);
            if (strValue == ms_strNull)
            {
                return (bDefault);
            }
            else
            {
                // bool.TryParse accepts only "True" or "False" in any case, so "1" or "yes" in the
                // file reads as false.
                bool.TryParse(strValue, out bReturn);
                return (bReturn);
            }
        }

        /// <summary>
        /// Read a settings value from the INI file
        /// </summary>
        public int ReadValue(string strSection, string strSetting, int nDefault)
        {
            int nReturn = 0;

            string strValue = this.readValueString(strSection, strSetting, ms_strNull);
            if (strValue == ms_strNull)
            {
                return (nDefault);
            }
            else
            {
                // For example, "12.5" or "abc" under an int key reads as 0.
                int.TryParse(strValue, out nReturn);
                return (nReturn);
            }
        }

        /// <summary>
        /// Read a settings value from the INI file
        /// </summary>
        public double ReadValue(string strSection, string strSetting, double rDefault)
        {
            double rReturn = 0;

            string strValue = this.readValueString(strSection, strSetting, ms_strNull);
            if (strValue == ms_strNull)
            {
                return (rDefault);
            }
            else
            {
                double.TryParse(strValue, out rReturn);
                return (rReturn);
            }
        }

        #endregion

        #region ReadValueSaveIfMissing

        /// <summary>
        /// Read a settings value from the INI file. 
        /// If the value has not been set yet, then also save it to the INI file
        /// </summary>
        public DateTime ReadValueSaveIfMissing(string strSection, string strSetting, DateTime dtDefault)
        {
            DateTime dtReturn = DateTime.MinValue;
            string strValue = this.readValueString(strSection, strSetting, ms_strNull);
            if (strValue == ms_strNull)
            {
                // The text is written and parsed in the current culture, so the round trip holds
                // only while that culture stays the same.
                string strWrite = dtDefault.ToString();
                this.WriteValue(strSection, strSetting, strWrite);
                return (dtDefault);
            }
            else
            {
                DateTime.TryParse(strValue, out dtReturn);
                return (dtReturn);
            }

        }

        /// <summary>
        /// Read a settings value from the INI file
        /// </summary>
        public string ReadValueSaveIfMissing(string strSection, string strSetting, string strDefault)
        {
            string strValue = this.readValueString(strSection, strSetting, ms_strNull);
            if (strValue == ms_strNull)
            {
                // The default is saved before it is returned, so the next read finds the key and
                // no longer uses the default.
                this.WriteValue(strSection, strSetting, strDefault);
                return strDefault;
            }
            else
            {
                return strValue;
            }
        }

        /// <summary>
        /// Read a settings value from the INI file
        /// </summary>
        public bool ReadValueSaveIfMissing(string strSection, string strSetting, bool bDefault)
        {
            bool bReturn = false;
            string strValue = this.readValueString(strSection, strSetting, ms_strNull);
            if (strValue == ms_strNull)
            {
                string strWrite = bDefault.ToString();
                this.WriteValue(strSection, strSetting, strWrite);
                return (bDefault);
            }
            else
            {
                bool.TryParse(strValue, out bReturn);
                return (bReturn);
            }
        }

        /// <summary>
        /// Read a settings value from the INI file
        /// </summary>
        public int ReadValueSaveIfMissing(string strSection, string strSetting, int nDefault)
        {
            int nReturn = 0;

            string strValue = this.readValueString(strSection, strSetting, ms_strNull);
            if (strValue == ms_strNull)
            {
                string strWrite = nDefault.ToString();
                this.WriteValue(strSection, strSetting, strWrite);
                return (nDefault);
            }
            else
            {
                int.TryParse(strValue, out nReturn);
                return (nReturn);
            }
        }

        /// <summary>
        /// Read a settings value from the INI file
        /// </summary>
        public double ReadValueSaveIfMissing(string strSection, string strSetting, double rDefault)
        {
            double rReturn = 0;

            string strValue = this.readValueString(strSection, strSetting, ms_strNull);
            if (strValue == ms_strNull)
            {
                // The culture's decimal separator is written, for example "1,5" rather than "1.5",
                // and the read parses with the same culture.
                string strWrite = rDefault.ToString();
                this.WriteValue(strSection, strSetting, strWrite);
                return (rDefault);
            }
            else
            {
                double.TryParse(strValue, out rReturn);
                return (rReturn);
            }
        }

        #endregion
    }
}
