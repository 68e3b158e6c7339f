/*
 * Appends receipt print commands to a list the caller owns, picking the format from the type
 * argument T. With DocumentPrinter, each entry comes from DocumentPrinter.GetContent; with any
 * other type, plain strings and PRTF(...) control strings are added. The list is only ever
 * appended to, so the caller prints it afterwards in call order. AddDobuleLine and AddHeader add
 * DocumentPrinter content whatever T is, and CutPrint adds entries only for WinRawPrinter.
 */
using PrintXP.POSPrinter;
using System.Collections;
using ZENMETOR.Util;

namespace POPsAPI.Helper
{
    public class ReceiptBuilder<T>
    {
        private IList list;

        public ReceiptBuilder(IList list)
        {
            this.list = list;
        }

        /// <summary>
        /// For DocumentPrinter, FONT1 is set first and the bold and font settings then override it;
        /// a null boldSize or fontType keeps the earlier setting. strModifier goes as the STR
        /// entry's second argument.
        /// </summary>
        public void AddRichString(string text, int? fontType = 1, int? boldSize = 1, Alignment alignment = Alignment.Left, string strModifier = "")
        {
            if (typeof(T) == typeof(DocumentPrinter))
            {
                list.Add(DocumentPrinter.GetContent("FONT", "FONT1"));

                switch (alignment)
                {
                    case Alignment.Left:
                        list.Add(DocumentPrinter.GetContent("FORMAT", "LEFT"));

                        break;
                    case Alignment.Middle:
                        list.Add(DocumentPrinter.GetContent("FORMAT", "CENTER"));
                        break;
                    case Alignment.Right:
                        list.Add(DocumentPrinter.GetContent("FORMAT", "RIGHT"));
                        break;
                }

                if (boldSize != null)
                    list.Add(DocumentPrinter.GetContent("FONT", $"BOLD{boldSize.Value.ToString()}"));
                if (fontType != null)
                    list.Add(DocumentPrinter.GetContent("FONT", $"FONT{fontType.ToString()}"));

                list.Add(DocumentPrinter.GetContent("STR", $"{strModifier}", $"{text}"));
            }
            else
            {
                // The raw branch wraps the text between two PRTF(@) entries; a null fontType still
                // writes PRTF(FONT,) because the value is interpolated as is.
                list.Add("PRTF(@)");

                switch (alignment)
                {
                    case Alignment.Left:
                        list.Add("PRTF(ALIGN,L)");
                        break;
                    case Alignment.Middle:
                        list.Add("PRTF(ALIGN,C)");
                        break;
                    case Alignment.Right:
                        list.Add("PRTF(ALIGN,R)");
                        break;
                }

                if (boldSize != null)
                    list.Add($"PRTF(BOLD1,{boldSize})");
                list.Add($"PRTF(FONT,{fontType})");

                list.Add(text);
                list.Add("PRTF(@)");
            }
        }

        /// <summary>
        /// Joins both texts into one STR entry with '|', for example "Total|12.50"; for any T other
        /// than DocumentPrinter, nothing is added.
        /// </summary>
        public void AddDoubleAlignmentRichString(string text1, string text2, int? fontType = 1, int? boldSize = 1)
        {
            if (typeof(T) == typeof(DocumentPrinter))
            {
                list.Add(DocumentPrinter.GetContent("FONT", "FONT1"));

                if (boldSize != null)
                    list.Add(DocumentPrinter.GetContent("FONT", $"BOLD{boldSize.Value.ToString()}"));
                if (fontType != null)
                    list.Add(DocumentPrinter.GetContent("FONT", $"FONT{fontType.ToString()}"));

                list.Add(DocumentPrinter.GetContent("STR", $"ALIGNDOUBLE", $"{text1}|{text2}"));
            }
        }

        /// <summary>
        /// Each count adds one separator entry: a dash string for raw output or a LINE1 STR entry
        /// for DocumentPrinter; a count of 0 adds nothing.
        /// </summary>
        public void AddLine(int count = 1)
        {
            for (int i = 0; i < count; i++)
                if (typeof(T) != typeof(DocumentPrinter))
                    list.Add("------------------------------------------");
                else
                    list.Add(DocumentPrinter.GetContent("STR", "LINE1"));
        }

        public void AddDobuleLine()
        {
            list.Add(DocumentPrinter.GetContent("STR", "LINE2"));
        }

        /// <summary>
        /// For DocumentPrinter, each blank line takes three entries: a FONT2 switch, a NEAR format
        /// and an empty STR.
        /// </summary>
        public void AddEmptyLine(int count = 1)
        {
            for (int i = 0; i < count; i++)
                if (typeof(T) != typeof(DocumentPrinter))
                    list.Add("");
                else
                {
                    list.Add(DocumentPrinter.GetContent("FONT", "FONT2"));
                    list.Add(DocumentPrinter.GetContent("FORMAT", "NEAR"));
                    list.Add(DocumentPrinter.GetContent("STR", "", ""));
                }
        }

        public void CutPrint()
        {
            if (typeof(T) == typeof(WinRawPrinter))
            {
                // Feeds paper before the full cut so the last lines clear the cutter.
                list.Add("PRTF(LINEFEED,6)");
                list.Add("PRTF(CUT,F)");
            }
        }

        /// <summary>
        /// Prints the store name centered in FONT2 and the lines after it in FONT1. Each optional
        /// line is added only when its config value is non-empty; the phone and fax line joins
        /// three values with spaces, so an empty one leaves an extra space.
        /// </summary>
        public void AddHeader()
        {
            // logo
            if (clsConfig.codevals("CF120", 1) == "1")
                list.Add(DocumentPrinter.GetContent("IMAGE", ""));

            list.Add(DocumentPrinter.GetContent("FORMAT", "CENTER"));
            list.Add(DocumentPrinter.GetContent("FONT", "FONT2"));

            // store name
            list.Add(DocumentPrinter.GetContent("STR", "", clsConfig.codevals("CF100", 1)));
            list.Add(DocumentPrinter.GetContent("FONT", "FONT1"));

            // address
            if (clsConfig.codevals("CF100", 4).Length > 0)
                list.Add(DocumentPrinter.GetContent("STR", "", clsConfig.codevals("CF100", 4)));

            // phone, fax
            if (clsConfig.codevals("CF100", 11).Length > 0 ||
                clsConfig.codevals("CF100", 12).Length > 0 ||
                clsConfig.codevals("CF100", 5).Length > 0)
                list.Add(DocumentPrinter.GetContent("STR", "", $"{clsConfig.codevals("CF100", 11)} {clsConfig.codevals("CF100", 12)} {clsConfig.codevals("CF100", 5)}"));

            // region info
            if (clsConfig.codevals("SR102", 1).Length > 0)
                list.Add(DocumentPrinter.GetContent("STR", "", clsConfig.codevals("SR102", 1)));
        }
    }
}
