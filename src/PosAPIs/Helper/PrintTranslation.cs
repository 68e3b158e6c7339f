
/*
 * Reads the current POS's first and second language names from the POS table and translates
 * English words through the LANGUAGE table, selecting the column named by that language. Every
 * property read runs a new query, and a word with no translation comes back unchanged.
 */
namespace POPsAPI.Helper
{
    public class PrintTranslation
    {
        public static string CurrentPOSLanguage => ZENMETOR.Util.clsDBProcess.DBSelect($"SELECT LANGUAGE FROM POS where POS_ID='{ZENMETOR.Util.clsUtil.getposid()}'", true);

        public static string Current2ndPOSLanguage => ZENMETOR.Util.clsDBProcess.DBSelect($"SELECT SECOUNDLANGUAGE FROM POS where POS_ID='{ZENMETOR.Util.clsUtil.getposid()}'", true);

        public static bool CanPrintInSecondLanguage
        {
            // True only when a second language is set and differs from the first; each comparison
            // queries again.
            get => Current2ndPOSLanguage != "" && Current2ndPOSLanguage != CurrentPOSLanguage;
        }

        public static string GetWordByPrimaryLanguage(string word)
        {
            string translation = ZENMETOR.Util.clsDBProcess.DBSelect($"select {CurrentPOSLanguage} From LANGUAGE where ENG = '{word?.Replace("'", "''")}'", true);
            return translation == "" ? word : translation;
        }

        public static string GetWordBySecondaryLanguage(string word)
        {
            // With no second language set, the primary translation is used instead.
            string translation = !string.IsNullOrEmpty(Current2ndPOSLanguage) ?
                   ZENMETOR.Util.clsDBProcess.DBSelect($"select {Current2ndPOSLanguage} From LANGUAGE where ENG = '{word?.Replace("'", "''")}'", true) :
                   GetWordByPrimaryLanguage(word);
            return translation == "" ? word : translation;
        }
    }
}
