using System;
using Autodesk.AutoCAD.ApplicationServices;

namespace TORTERIO.CBox {

    /// <summary>
    /// Base of the script objects that the command-script GUI lists, shows in its property grid,
    /// loads and runs on the active drawing.
    /// </summary>
    [global::System.Serializable]
    public abstract class CBoxBase {
        #region --------------------------------------------------------------------------Class Properties-Public Static
        /// <summary>
        /// Two-letter code of the current UI language, e.g. "de"; read on every call, so a change
        /// of culture takes effect at once.
        /// </summary>
        public static string LanguageCodeShort {
            get { return System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName; }
        }

        /// <summary>
        /// Index of the current language into per-language arrays: 1 for German, 0 for English
        /// and any other.
        /// </summary>
        public static int LanguageCodeAsInt {
            get {
                int nRet = 0;
                if (LanguageCodeShort.ToUpper().StartsWith("DE")) {
                    nRet = 1;
                }
                return nRet;
            }
        }
        #endregion --------------------------------------------------------------------------Class Properties-Public Static
        #region --------------------------------------------------------------------------Class Properties-Public
        public abstract string AcScriptItemName { get; }
        public abstract string AcScriptItemDescription { get; }
        public abstract string AcScriptItemGroupName { get; }
        public abstract bool AcScriptItemEnabled { get; }
        public abstract string AcScriptItemName_DISPLAY { get; }
        public abstract string AcScriptItemDescriptionsLong();
        public abstract string ModuleLimitedToCompanies { get; }
        public abstract bool initAssembly(string Path);
        public abstract string DateFunctionIntroduction { get; }
        public abstract string DateFunctionLastUpdate { get; }
        #endregion --------------------------------------------------------------------------Class Properties-Public
        #region --------------------------------------------------------------------------Class Events-Public
        public abstract bool executeFunction(Document AcadDoc);
        #endregion --------------------------------------------------------------------------Class Events-Public
    }
}
