/*
 * Writes receipt lines into a caller-supplied row list through ReceiptBuilder, translating a label
 * into the primary and/or secondary POS language via PrintTranslation. Text containing a colon is
 * split into a label, which is translated, and a value, which is appended untranslated after " :
 * ". Secondary-language lines are added only when PrintTranslation.CanPrintInSecondLanguage is
 * set, and a numeric value is blanked on them so amounts show only on the primary line. The class
 * also counts rows sharing a serial number and holds card-slip wording and enums for charges, form
 * state, print target and table/check locking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZENMETOR.Util;
using PrintXP.POSPrinter;
using POPsAPI.Helper;

namespace POPsAPI.Common {
    public partial class OrdCommon {

        public void PrintLineInPrimaryLanguage(IList arr, string word, int? font = null, int? bold = null
        , Alignment ailgnmet = Alignment.Left) {
            // The builder wraps arr, so each Add call appends its rows to the list the caller
            // passed in.
            ReceiptBuilder<DocumentPrinter> builder = new ReceiptBuilder<DocumentPrinter>(arr);
            string temp = "";
            string first = word;
            string second = "";
            // Only the text between the first and second colon becomes the value; anything after a
            // second colon is dropped. For example, "Table: 12" gives label "Table" and value "
            // 12", printed as the translated label, " : " and " 12".
            if (word.Trim().Contains(":")) {
                temp = " : ";
                first = word.Split(':')[0].Trim();
                second = word.Split(':')[1];
            }
            builder.AddRichString(PrintTranslation.GetWordByPrimaryLanguage(first) + temp + second, font, bold, ailgnmet, "");
        }

        public void PrintLineInSecondaryLanguage(IList arr, string word, int? font = null, int? bold = null, Alignment ailgnmet = Alignment.Left) {
            ReceiptBuilder<DocumentPrinter> builder = new ReceiptBuilder<DocumentPrinter>(arr);
            // When the second language is off, nothing is added and arr is left unchanged.
            if (PrintTranslation.CanPrintInSecondLanguage) {
                string temp = "";
                string first = word;
                string second = "";
                if (word.Trim().Contains(":")) {
                    temp = " : ";
                    first = word.Split(':')[0].Trim();
                    second = word.Split(':')[1];
                }
                string tempSec = second;
                double tempVal = 0;
                // A value that parses as a number is dropped, so "Total: 12.50" prints only the
                // translated label and " : " in the second language.
                if (Double.TryParse(second, out tempVal)) {
                    tempSec = "";
                }
                builder.AddRichString(PrintTranslation.GetWordBySecondaryLanguage(first) + temp + tempSec, font, bold, ailgnmet, "");
            }
        }

        /// <summary>
        /// Here the label and value arrive separately, and the value is only split when it starts
        /// with a colon after trimming: ": 5.00" becomes " 5.00" with " : " appended to the label.
        /// </summary>
        public void PrintDoubleLineInTwoLanguages(List<string[]> arr, string word, string second, int? font = null, int? bold = null) {
            ReceiptBuilder<DocumentPrinter> builder = new ReceiptBuilder<DocumentPrinter>(arr);
            string temp = "";
            if (second.Trim().StartsWith(":")) {
                temp = " : ";
                second = second.Split(':')[1];
            }
            // The secondary-language line is added before the primary one, so it prints above it.
            if (PrintTranslation.CanPrintInSecondLanguage) {
                string strTemSecond = second;
                double tempVal = 0;
                if (Double.TryParse(second, out tempVal)) {
                    strTemSecond = "";
                }
                // The label and value are passed as two separate arguments rather than joined into
                // one string.
                builder.AddDoubleAlignmentRichString(PrintTranslation.GetWordBySecondaryLanguage(word) + temp, strTemSecond, font, bold);
            }
            // The primary line always receives the value, even when it is numeric.
            builder.AddDoubleAlignmentRichString(PrintTranslation.GetWordByPrimaryLanguage(word) + temp, second, font, bold);
        }

        public void PrintDoubleLineInPrimaryLanguage(IList arr, string word, string second, int? font = null, int? bold = null) {
            ReceiptBuilder<DocumentPrinter> builder = new ReceiptBuilder<DocumentPrinter>(arr);
            string temp = "";
            if (second.Trim().StartsWith(":")) {
                temp = " : ";
                second = second.Split(':')[1];
            }
            builder.AddDoubleAlignmentRichString(PrintTranslation.GetWordByPrimaryLanguage(word) + temp, second, font, bold);
        }

        public void PrintDoubleLineInSecoundLanguage(IList arr, string word, string second, int? font = null, int? bold = null) {
            if (PrintTranslation.CanPrintInSecondLanguage) {
                // The builder is only created when a second-language line will actually be
                // written.
                ReceiptBuilder<DocumentPrinter> builder = new ReceiptBuilder<DocumentPrinter>(arr);
                string temp = "";
                if (second.Trim().StartsWith(":")) {
                    temp = " : ";
                    second = second.Split(':')[1];
                }
                builder.AddDoubleAlignmentRichString(PrintTranslation.GetWordBySecondaryLanguage(word) + temp, second, font, bold);
            }
        }

        public void PrintSecondNameOfItem(List<string[]> arr, string item) {
            ReceiptBuilder<DocumentPrinter> builder = new ReceiptBuilder<DocumentPrinter>(arr);
            // Second names are looked up only when either POS language is "ARA".
            if (PrintTranslation.Current2ndPOSLanguage == "ARA" || PrintTranslation.CurrentPOSLanguage == "ARA") {
                // Looks up NAME2 by exact NAME1 match. Single quotes are doubled to keep the SQL
                // literal intact, and a null item is searched as an empty name.
                string itemSecondName = clsDBProcess.DBSelect("select NAME2 from ITEM where NAME1='" + (item ?? "").Replace("'", "''") + "'", true);
                if (!String.IsNullOrEmpty(itemSecondName.Trim())) {
                    // Printed with a four-space indent, an empty right column, font 2 and bold 3.
                    builder.AddDoubleAlignmentRichString("    " + itemSecondName, "", 2, 3);
                }
            }
        }

        /// <summary>
        /// Counts the rows whose element 3 equals sno, then subtracts one so the item's own row is
        /// not counted. For example, three matching rows return 2, and no matching row returns -1.
        /// Every element of lists must be a string[].
        /// </summary>
        public int HasModifier(ArrayList lists, string itemName, string sno) {
            int res = 0;
            foreach (string[] orgArr in lists) {
                if (orgArr[3] == sno) {
                    res++;
                }
            }
            return res - 1;
        }

        /// <summary>
        /// The trailing newlines add blank lines after the text on the slip.
        /// </summary>
        static string strAgreementMsg = "The Issuer of the Card identified on this item is authorized to pay the amount shown as 'total' upon proper presentation. I promise to pay such total (together with any other charges due thereon) subject to and in accordance with the agreement governing the use of such Card.\n\n\n\n\n\n";
        static string strRefundMsg = "I request that the above Cardholder account be credited with the amount shown as „total‟ because of the return of, or adjustments on, the goods, services, or other items of value described, and authorize the bank to which this credit slip is delivered to charge my account in accordance with my agreement with such bank.\n\n\n\n\n\n";

        static string strAgreementMsg_NETePay = "I AGREE TO PAY THE ABOVE TOTAL AMOUNT ACCORDING TO CARD ISSUER AGREEMENT (MERCHANT AGREEMENT IF CREDIT VOUCHER) \n\n";
        static string strRefundMsg_NETePay = "I AGREE TO PAY THE ABOVE TOTAL AMOUNT ACCORDING TO CARD ISSUER AGREEMENT (MERCHANT AGREEMENT IF CREDIT VOUCHER) \n\n";

        static string strAgreementMsg_NETePay_PIN = "BY ENTERING A VERIFIED PIN, CARDHOLDER AGREES TO PAY ISSUER SUCH TOTAL IN ACCORDANCE WITH ISSUER'S AGREEMENT WITH CARDHOLDER \n\n";
        static string strRefundMsg_NETePay_PIN = "BY ENTERING A VERIFIED PIN, CARDHOLDER AGREES TO PAY ISSUER SUCH TOTAL IN ACCORDANCE WITH ISSUER'S AGREEMENT WITH CARDHOLDER \n\n";

        static string strRefundPolicytMsg = "If your order is incorrect, we will replace or refund your purchase the same day.\nRetain this copy for statement validation\n.";
        static string strSignExempt = "*** No Signature Required ***";

        /// <summary>
        /// Each value is a distinct power of two, so values combine with |; for example
        /// PERCENT_CHARGE | AUTO is 10. NONE_CHARGE is 1, so a value of 0 matches no member.
        /// </summary>
        [Flags]
        private enum APPLY_CHARGE {
            NONE_CHARGE = 1,
            PERCENT_CHARGE = 2,
            AMOUNT_CHARGE = 4,
            AUTO = 8,
            MANUAL = 16,
            EXCEPT = 32
        }

        private enum CHARGE_TYPE {
            SURCHARGE,
            DELIVERY_CHARGE
        }

        public enum OrderFormState {
            LOADING,
            LOADED,
            CLOSED
        }

        public enum PrintTarget {
            EMPTY,
            MERCHANT,
            CUSTOMER
        }

        public enum TableCheckLockType {
            Table,
            CheckNO,
            Both
        }
    }
}
