/*
 * Declares print type values; DocumentPrinter accepts this enum but ignores the chosen value.
 */
namespace PRINTHILL
{
    public class clsPOSPrint
    {
        public enum PRINTTYPE { DEFAULT, NOVIEW, PRT_POS80, RECEIPT, RawData, image }
    }
}
