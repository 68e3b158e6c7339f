/*
 * Prints or renders a final check for a sale, choosing between the Direct_MakeFinalCheck path and
 * another MakeFinalCheck overload based on how port R00 is configured. The first overload resolves
 * a check link to a sale date and number first; the second takes them directly.
 */
using System.Collections;
using ZENMETOR.Util;
using PrintXP.POSPrinter;
using Models;
using Models.Enum;
using System.Drawing;

namespace POPsAPI.Common
{
    public partial class OrdCommon
    {
        public Bitmap MakeFinalCheck(string _saledate_checkno, ArrayList _al,string _type, PAYINFO _pay, PrintTypeEnum _enmPrintType, double remBalance, string vncode, bool getReceiptImage, string posID=null)
        {
            // Single quotes are doubled and null becomes empty; the result concatenates hdate and
            // hno, so the substrings below need at least 12 characters.
            string sqlhead = "select hdate+hno from sale_h where check_link = '" + (_saledate_checkno ?? "").Replace("'", "''") + "'";
            string str = clsDBProcess.DBSelect(sqlhead, true);
            // The port check for "email" ignores case.
            if (getReceiptImage || DocumentPrinter.CheckPrintDriver(clsConfig.GetPORT("R00")) || clsConfig.GetPORT("R00").ToLower() == "email")
            {

                // When posID is null, clsUtil.getposid() is used instead.
                return Direct_MakeFinalCheck(str.Substring(0,8), str.Substring(8,4), _type, _pay, false, _enmPrintType, false, true, remBalance, vncode, m_tinfo, posID??clsUtil.getposid(), getReceiptImage);

            }
            // This path returns no image, so callers get null.
            MakeFinalCheck(str.Substring(0, 8), str.Substring(8, 4), _al,_type,_pay, false, _enmPrintType, false, true, remBalance, vncode, false);
            return null;
        }
        /// <summary>
        /// Passes an empty type, zero balance and empty vncode, and never requests a receipt image.
        /// </summary>
        public void MakeFinalCheck(string _hdate, string _hno, ArrayList _al, PAYINFO _pay, bool _reprint, PrintTypeEnum _enmPrintType, bool Customer)
        {
            if (DocumentPrinter.CheckPrintDriver(clsConfig.GetPORT("R00")) || clsConfig.GetPORT("R00").ToLower() == "email")
            {
                Direct_MakeFinalCheck(_hdate, _hno, "",_pay, _reprint, _enmPrintType, false, Customer, 0, "", m_tinfo, clsUtil.getposid(), false);
                return;
            }
            
            MakeFinalCheck(_hdate, _hno, _al,"", _pay, _reprint, _enmPrintType, false, Customer, 0, "",false);
        }

    }
}
