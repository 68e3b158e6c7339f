/*
 * Builds a declined-payment slip as a list of printer commands and sends it to the printer
 * configured as R00; a private helper can also add a configured TIN line in two languages.
 * DeclinedPrint fills the list from top to bottom. Each entry is a command triple from
 * DocumentPrinter.GetContent, and a FONT or FORMAT entry stays in effect for the STR entries after
 * it, so the order of entries decides how each line looks. All content comes from clsConfig
 * lookups and from the PAYINFO passed in, and nothing is kept between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PRINTHILL;
using Models;
using ZENMETOR.Util;
using PrintXP.POSPrinter;

namespace POPsAPI.Common
{
    public partial class OrdCommon
    {
        /// <summary>
        /// Returns true only when the query gives a non-empty value, after passing arr to two line
        /// helpers: first the label with an empty value, then the label with the value after a
        /// colon. When the value is null or empty, arr is not touched and false is returned.
        /// </summary>
        private bool PrintTIN(IList arr)
        {
            // Reads FILED9 of the BAS_D row keyed by header code CF and detail code 109; that text
            // is what gets printed as the TIN value.
            string tin = clsDBProcess.DBSelect("SELECT FILED9 FROM BAS_D WHERE BASH_CODE = 'CF' AND BASD_CODE = '109'", true); 
            if(!String.IsNullOrEmpty(tin))
            {
                PrintDoubleLineInSecoundLanguage(arr, clsConfig.getprintmsg("6158"), "");
                PrintDoubleLineInPrimaryLanguage(arr, clsConfig.getprintmsg("6158"), ":" + tin);
                return true;
            }
            else
                return false;
        }

        public void DeclinedPrint(PAYINFO _payinfo, string prnType)
        {
            List<string[]> list = new List<string[]>();
            list.Clear();
            // The header starts centered in FONT2, so the line tagged STORENAME (CF100 index 1)
            // prints in that font before FONT1 is set for the lines below it.
            list.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
            list.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
            list.Add(DocumentPrinter.GetContent("STR", "STORENAME", clsConfig.codevals("CF100", 1)));
            list.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
            if (clsConfig.codevals("CF100", 4).Length > 0)
            {
                list.Add(DocumentPrinter.GetContent("STR", "", clsConfig.codevals("CF100", 4)));
            }
            // The line prints if any one of indexes 11, 12 or 5 is set, and all three are joined
            // with single spaces, so empty parts leave spaces behind: with only index 5 set to X,
            // the text is two spaces followed by X.
            if (clsConfig.codevals("CF100", 11).Length > 0 || clsConfig.codevals("CF100", 12).Length > 0 || clsConfig.codevals("CF100", 5).Length > 0)
            {
                list.Add(DocumentPrinter.GetContent("STR", "", clsConfig.codevals("CF100", 11) + " " + clsConfig.codevals("CF100", 12) + " " + clsConfig.codevals("CF100", 5)));
            }
            if (clsConfig.codevals("CF100", 6).Length > 0)
            {
                list.Add(DocumentPrinter.GetContent("STR", "", clsConfig.codevals("CF100", 6)));
            }
            // Demo activations get a reversed bold notice followed by a blank line, and FONT1 is
            // set again so the lines after the notice are not bold.
            if (POPsMiddleEast_Certify.Helper.ActiviationHelper.GetInfo().Type == POPsMiddleEast_Certify.Helper.RegType.Demo)
            {
                list.Add(DocumentPrinter.GetContent("FONT", "BOLD5", ""));
                list.Add(DocumentPrinter.GetContent("STR", "REVR", "This is demo version.   "));
                list.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                list.Add(DocumentPrinter.GetContent("STR", "", ""));
            }
            list.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
            list.Add(DocumentPrinter.GetContent("STR", "", _payinfo.TranType));
            // This block needs vncode VN103 and a non-empty strappdate. It switches to left
            // alignment (NEAR), which stays in effect through the amount and entry-method lines;
            // without it those lines stay centered from the header.
            if (_payinfo.vncode == "VN103" && !string.IsNullOrEmpty(_payinfo.strappdate))
            {
                list.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                list.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                list.Add(DocumentPrinter.GetContent("STR", "", ""));
                list.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6255") + " : " + _payinfo.MerchantID));
                list.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                // Each ALIGNDOUBLE line gets two texts from Str2Content; here the first is the
                // current local date and time from DateTime.Now in the default format.
                list.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(DateTime.Now.ToString(), clsConfig.getprintmsg("6256") + " : " + clsUtil.getposid())));
                list.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6225") + " #: " + _payinfo.strTroutID, clsConfig.getprintmsg("6257") + " #: " + _payinfo.strappno)));
            }
            list.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
            list.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(_payinfo.TenderType + clsConfig.getprintmsg("5198") + " : ", _payinfo.ApprovedAmount)));
            list.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
            // The entry method is chosen in this order: VN102 prints the raw EntryMethod, then
            // Swiped, then Chip, then the case with neither flag set and boolTerminal true, and
            // otherwise the fallback message 5249.
            if (_payinfo.vncode == "VN102")
            {
                list.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6235") + " : ", _payinfo.EntryMethod)));
            }
            else if (_payinfo.Swiped)
            {
                // For VN103 swipes, the raw EntryMethod is printed only when it is exactly CHIP
                // FALLBACK/SWIPED; any other swipe prints the generic message 6236.
                if (_payinfo.vncode == "VN103" && _payinfo.EntryMethod == "CHIP FALLBACK/SWIPED")
                {
                    list.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6235") + " : ", _payinfo.EntryMethod)));
                }
                else
                {
                    list.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6235") + " : ", clsConfig.getprintmsg("6236"))));
                }
            }
            else if (_payinfo.Chip)
            {
                list.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6235") + " : ", clsConfig.getprintmsg("6237"))));
            }
            else if (!_payinfo.Swiped && !_payinfo.Chip && boolTerminal)
            {
                list.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6235") + " : ", clsConfig.getprintmsg("6238"))));
            }
            else
            {
                list.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6235") + " : ", clsConfig.getprintmsg("5249"))));
            }
            if (!string.IsNullOrEmpty(_payinfo.strcardno))
            {
                // The card number is masked as twelve asterisks plus the result of
                // creditlast4digit; the whole line is skipped when strcardno is null or empty.
                list.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6239") + " : ", "************" + CreditInfo.creditlast4digit(_payinfo.strcardno))));
            }
            list.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6241") + " : ", _payinfo.strcpname)));
            list.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6243") + " : ", _payinfo.AuthCode)));
            // The decline message is centered in BOLD5 after a blank line. The font and alignment
            // are then set back to FONT1 and NEAR for the chip lines below.
            list.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
            list.Add(DocumentPrinter.GetContent("FONT", "BOLD5", ""));
            list.Add(DocumentPrinter.GetContent("STR", "", ""));
            list.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6258")));
            list.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
            list.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
            if (_payinfo.vncode == "VN103")
            {
                // Chip detail lines print only for VN103 chip transactions. Each line is a fixed
                // label followed by the PAYINFO field as it is stored.
                if (_payinfo.Chip)
                {
                    list.Add(DocumentPrinter.GetContent("STR", "", ""));
                    list.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6250") + " :" + _payinfo.ApplicationLabel));
                    list.Add(DocumentPrinter.GetContent("STR", "", "AID :" + _payinfo.AID));
                    list.Add(DocumentPrinter.GetContent("STR", "", "TVR :" + _payinfo.TVR));
                    list.Add(DocumentPrinter.GetContent("STR", "", "IAD :" + _payinfo.IAD));
                    list.Add(DocumentPrinter.GetContent("STR", "", "TSI :" + _payinfo.TSI));
                    list.Add(DocumentPrinter.GetContent("STR", "", "ARC :" + _payinfo.ARC));
                    list.Add(DocumentPrinter.GetContent("STR", "", "CVM :" + _payinfo.CVM));

                }
            }
            list.Add(DocumentPrinter.GetContent("STR", "", ""));
            list.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
            // A prnType of exactly M selects message 6252 for the closing line; any other value,
            // including null, selects 6251.
            if (prnType == "M")
            {
                list.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6252")));
            }
            else
            {
                list.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6251")));
            }
            // The port comes from the R00 setting, and the print type is left at the enum's
            // default value. The list is printed once with copy index 1, and the printer is then
            // disposed.
            DocumentPrinter documentPrinter = new DocumentPrinter(string.Format("{0}", clsConfig.GetPORT("R00")), default(clsPOSPrint.PRINTTYPE), "R00");
            int CopyIndex = 1;
            documentPrinter.PrintData(list, CopyIndex);
            documentPrinter.Dispose();
            list.Clear();
        }
    }
}
