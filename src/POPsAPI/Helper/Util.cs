/*
 * Static helpers used across the API. Most of them build SQL text by concatenating values passed
 * through EscapeSqlValue and read results through clsDBProcess.DBSelect, either as one scalar
 * string or into a DataTable, DataSet or ArrayList. The message and wait helpers share one static
 * wait form: ShowPleaseWait creates it, HidePleaseWait closes and clears it, and ShowMessageDialog
 * hides it before showing a modal dialog. Other members read configuration through clsConfig,
 * parse the product version, turn bitmaps into per-pixel bytes and map stored pay-type codes to
 * names.
 */
using ZENMETOR.Util;
using Models;
using Models.Enum;
using static Models.Order;
using POPsAPI.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace POPsAPI.Helper
{
    public static class Util
    {
        #region MESSAGE & WAIT
        /// <summary>
        /// Holds the form opened by ShowPleaseWait. HidePleaseWait closes, disposes and nulls it,
        /// so a later hide call does nothing.
        /// </summary>
        private static F_BAS_WAIT _waitForm;

        /// <summary>
        /// Each regex match is one character because the class has no quantifier, so the input
        /// passes only when every character matches. Inside the class, ",-=" is a range from comma
        /// to equals sign, so characters such as / : ; &lt; also pass. An empty string gives 0
        /// matches against length 0 and returns true.
        /// </summary>
        public static bool IsEnglish(string inputstring)
        {
            Regex regex = new Regex(@"[A-Za-z0-9 .,-=+(){}\[\]\\]");
            MatchCollection matchedAtiveStr = regex.Matches(inputstring);
            if (matchedAtiveStr.Count.Equals(inputstring.Length))
                return true;

            return false;
        }
        /// <summary>
        /// Any open wait form is closed first. The dialog is then shown modally, and the using
        /// block disposes it once the user dismisses it.
        /// </summary>
        public static void ShowMessageDialog(string message)
        {
            HidePleaseWait();
            using (F_BAS_MESSAGE msg = new F_BAS_MESSAGE("", message))
            {
                msg.ShowDialog();
            }
        }
        public static void ShowPleaseWait()
        {
            _waitForm = new F_BAS_WAIT();
            _waitForm.FN_Show();
        }
        public static void HidePleaseWait()
        {
            if (null != _waitForm)
            {
                _waitForm.FN_Close();
                _waitForm.Dispose();
                _waitForm = null;
            }
        }
        #endregion

        #region DB PROCESS
        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil. Null stays null, and the concatenation and interpolation below then
        /// render it as nothing between the quotes.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Reads SOURCE_TYPE of the matching ORDER_H row as a scalar and casts its integer to the
        /// enum. A null or empty result returns the enum default (0), and a non-numeric result
        /// makes int.Parse throw.
        /// </summary>
        public static SourceTypeEnum GetPlaceType(string _saledate, string _check_no)
        {
            string sql = "SELECT SOURCE_TYPE FROM ORDER_H WHERE SALEDATE = '" + EscapeSqlValue(_saledate) + "' AND CHECK_NO = '" + EscapeSqlValue(_check_no) + "'";
            string sourcetype = clsDBProcess.DBSelect(sql, true);
            if (!string.IsNullOrEmpty(sourcetype))
                return (SourceTypeEnum)int.Parse(sourcetype);

            return default(SourceTypeEnum);
        }

        /// <summary>
        /// Joins EMPLOYEE to EMPLOYEE_SECURITY and matches on the login password. It returns
        /// (EMPLOYEE_CODE, LASTNAME) from the first row, or null when no row matches.
        /// </summary>
        public static Tuple<string, string> GetEmployeeCodeByPassword(string loginPWD)
        {
            StringBuilder stbSql = new StringBuilder();
            stbSql.AppendLine("SELECT E.EMPLOYEE_CODE, LASTNAME FROM EMPLOYEE E");
            stbSql.AppendLine("INNER JOIN EMPLOYEE_SECURITY S ON E.EMPLOYEE_CODE = S.EMPLOYEE_CODE");
            stbSql.AppendLine(string.Format("WHERE S.LOGINPW = '{0}'", EscapeSqlValue(loginPWD)));

            DataTable dtb = new DataTable();
            clsDBProcess.DBSelect(stbSql.ToString(), dtb, true, true);

            if (dtb.Rows.Count > 0)
                return new Tuple<string, string>(dtb.Rows[0]["EMPLOYEE_CODE"].ToString(), dtb.Rows[0]["LASTNAME"].ToString());

            return null;
        }

        /// <summary>
        /// Sends four SELECTs in one batch, each filtered by the same ORDER_H join and conditions.
        /// The table names are assigned by result position, so the order of the appends here must
        /// match the naming below.
        /// </summary>
        public static DataSet GetOrdersDetails(string[] busiType, string tableCode, string saledate, string checkNo)
        {
            DataSet dataOrders = new DataSet();
            StringBuilder stbSql = new StringBuilder();

            stbSql.AppendLine("SELECT * FROM ORDER_D T1 ");
            AppendOrderQueryCondition(stbSql, busiType, tableCode, saledate, checkNo);

            stbSql.AppendLine("SELECT * FROM ORDER_M T1 ");
            AppendOrderQueryCondition(stbSql, busiType, tableCode, saledate, checkNo);

            stbSql.AppendLine("SELECT * FROM ORDER_K T1 ");
            AppendOrderQueryCondition(stbSql, busiType, tableCode, saledate, checkNo);

            // The left join keeps headers that have no ORDER_RECEIVED row, with RECEIVED_STATUS
            // null for them.
            stbSql.AppendLine("SELECT T1.*, R.STATUS AS RECEIVED_STATUS FROM ORDER_H T1 ");
            stbSql.AppendLine("LEFT JOIN ORDER_RECEIVED R on R.TAB_CODE = T1.TAB_CODE AND R.SALEDATE = T1.SALEDATE AND R.CHECK_NO = T1.CHECK_NO");
            AppendOrderQueryCondition(stbSql, busiType, tableCode, saledate, checkNo);

            clsDBProcess.DBSelect(stbSql.ToString(), dataOrders, false);

            dataOrders.Tables[0].TableName = "ORDER_D";
            dataOrders.Tables[1].TableName = "ORDER_M";
            dataOrders.Tables[2].TableName = "ORDER_K";
            dataOrders.Tables[3].TableName = "ORDER_H";

            return dataOrders;
        }
        /// <summary>
        /// Joins T1 to ORDER_H on tab code, sale date and check number, then writes WHERE 1 = 1 so
        /// that each optional filter can start with AND. A null or whitespace filter, or a null or
        /// empty busiType, is skipped, so with no filters every joined row matches. For example,
        /// busiType {"A","B"} adds AND H.BUSI_TYPE IN ('A','B'). The return value is the whole
        /// builder text, and GetOrdersDetails uses only the builder.
        /// </summary>
        private static string AppendOrderQueryCondition(StringBuilder sbBuilder, string[] busiType = null, string tabcode = null, string saledate = null, string checkNo = null)
        {
            sbBuilder.AppendLine("INNER JOIN ORDER_H H on H.TAB_CODE = T1.TAB_CODE AND H.SALEDATE = T1.SALEDATE AND H.CHECK_NO = T1.CHECK_NO");
            sbBuilder.AppendLine("WHERE 1 = 1");

            if (!string.IsNullOrWhiteSpace(tabcode))
            {
                sbBuilder.AppendLine(string.Format(" AND H.TAB_CODE = '{0}'", EscapeSqlValue(tabcode)));
            }
            if (!string.IsNullOrWhiteSpace(saledate))
            {
                sbBuilder.AppendLine(string.Format(" AND H.SALEDATE = '{0}'", EscapeSqlValue(saledate)));
            }
            if (!string.IsNullOrWhiteSpace(checkNo))
            {
                sbBuilder.AppendLine(string.Format(" AND H.CHECK_NO = '{0}'", EscapeSqlValue(checkNo)));
            }
            if (null != busiType && busiType.Length > 0)
            {
                var busibuilder = string.Join(",", busiType.Select(o => "'" + EscapeSqlValue(o) + "'"));
                sbBuilder.AppendLine(string.Format(" AND H.BUSI_TYPE IN ({0})", busibuilder));
            }
            return sbBuilder.ToString();
        }

        /// <summary>
        /// Takes field 2 of config code CF110 and inserts a colon after its first two characters,
        /// e.g. 0930 becomes 09:30. A value shorter than four characters makes Substring throw.
        /// </summary>
        public static string GetOpenningTime()
        {
            string openTime = clsConfig.codevals("CF110", 2);
            return openTime.Substring(0, 2) + ":" + openTime.Substring(2, 2);
        }
        /// <summary>
        /// Returns the raw scalar PRICE of one ORDER_D line, identified by sale date, check number,
        /// SNO and LNO.
        /// </summary>
        public static string GetItemPrice(string saleDate, string check_no, string sno, string lno)
        {
            string result = clsDBProcess.DBSelect($"select PRICE from ORDER_D where SALEDATE='{EscapeSqlValue(saleDate)}' and CHECK_NO='{EscapeSqlValue(check_no)}' and SNO='{EscapeSqlValue(sno)}' and LNO='{EscapeSqlValue(lno)}'", true);

            return result;
        }

        /// <summary>
        /// Calls F_GET_PRICE with a one-character price kind and the item code. D, T and R are used
        /// for the disposable, takeaway and delivery prices, and a dot is used for SALES_PRICE or
        /// any other value.
        /// </summary>
        public static string GetItemPrice(string item_code, ITEM_PRICE priceType = ITEM_PRICE.SALES_PRICE)
        {
            string result = string.Empty;

            switch (priceType)
            {
                case ITEM_PRICE.DISPOSEABLE_PRICE:
                    result = clsDBProcess.DBSelect(string.Format("select dbo.F_GET_PRICE('{0}','{1}')", "D", EscapeSqlValue(item_code)), true);
                    break;
                case ITEM_PRICE.TAKEAWAY_PRICE:
                    result = clsDBProcess.DBSelect(string.Format("select dbo.F_GET_PRICE('{0}','{1}')", "T", EscapeSqlValue(item_code)), true);
                    break;
                case ITEM_PRICE.DELIVERY_PRICE:
                    result = clsDBProcess.DBSelect(string.Format("select dbo.F_GET_PRICE('{0}','{1}')", "R", EscapeSqlValue(item_code)), true);
                    break;
                default:
                    result = clsDBProcess.DBSelect(string.Format("select dbo.F_GET_PRICE('{0}','{1}')", ".", EscapeSqlValue(item_code)), true);
                    break;
            }
            return result;
        }
        #endregion

        #region CheckLock

        /// <summary>
        /// A null table code becomes 1000 before the check. The -100 argument is passed unchanged,
        /// and FN_LockCheck's string is returned as is.
        /// </summary>
        internal static string IsLock(string tabCode, string saledate, string checkNo, OrdCommon.TableCheckLockType checkTableLock)
        {
            if (tabCode == null)
                tabCode = "1000";

            var clsCommon = new CLS_COMMON();
            return clsCommon.FN_LockCheck(tabCode, saledate, checkNo, -100,
                checkTableLock);
        }
        #endregion

        /// <summary>
        /// Looks up the POS type for a device through POS_LICENSE joined to POS. It returns null
        /// when the result is blank or not an integer, and otherwise casts the integer to
        /// PosTypeEnum.
        /// </summary>
        internal static PosTypeEnum? GetPosTypeByDeviceNumber(string deviceNumber)
        {
            StringBuilder stbSql = new StringBuilder();
            stbSql.AppendLine("SELECT P.POSTYPE FROM POS_LICENSE PL ");
            stbSql.AppendLine("INNER JOIN POS P ON PL.POS_ID = P.POS_ID ");
            stbSql.AppendLine(string.Format("WHERE PL.DEVICE_NUMBER = '{0}'  ", EscapeSqlValue(deviceNumber)));

            string result = clsDBProcess.DBSelect(stbSql.ToString(), true);

            int posTypeNumber;
            if (!string.IsNullOrWhiteSpace(result) && int.TryParse(result, out posTypeNumber))
            {
                return (PosTypeEnum)posTypeNumber;
            }
            else
                return null;
        }

        /// <summary>
        /// Returns PAGER_NO of the ORDER_H row for this sale date and check number as an unparsed
        /// string.
        /// </summary>
        public static string GetPagerNumber(string saleDate, string checkNo)
        {
            string pager = clsDBProcess.DBSelect(string.Format("SELECT PAGER_NO FROM ORDER_H WHERE SALEDATE = '{0}' AND CHECK_NO = '{1}'", EscapeSqlValue(saleDate), EscapeSqlValue(checkNo)), true);

            return pager;
        }

        /// <summary>
        /// Parses the scalar from F_NEXTOPENTIME; DateTime.Parse throws if the result is empty or
        /// not a date.
        /// </summary>
        public static DateTime GetNextClosingTime()
        {
            DateTime datetime = DateTime.Parse(clsDBProcess.DBSelect("SELECT dbo.F_NEXTOPENTIME()", true));
            return datetime;
        }
        /// <summary>
        /// Runs the same query as GetNextClosingTime and steps its result back one day.
        /// </summary>
        public static DateTime GetPreviousClosingTime()
        {
            return Util.GetNextClosingTime().AddDays(-1);
        }

        /// <summary>
        /// Joins the parts with a pipe, e.g. A and B give A|B; a null part becomes empty, as in |B.
        /// </summary>
        public static string Str2Content(string _str1, string _str2)
        {
            return $"{_str1}|{_str2}";
        }

        /// <summary>
        /// Three-part form of Str2Content, e.g. A, B and C give A|B|C.
        /// </summary>
        public static string Str3Content(string _str1, string _str2, string _str3)
        {
            return $"{_str1}|{_str2}|{_str3}";
        }

        /// <summary>
        /// Looks up the format through GetPriceFormat on every call, so each formatting reads the
        /// configuration again.
        /// </summary>
        public static string GetNumberByCurrentPrecision(double value)
        {
            return value.ToString(Util.GetPriceFormat());
        }

        public static string GetTableNameByCode(string tableCode)
        {
            string name = clsDBProcess.DBSelect($"SELECT NAME FROM TAB WHERE TAB_CODE = '{EscapeSqlValue(tableCode)}'", true);
            return name;
        }

        /// <summary>
        /// clsConfig.getformat fills the local through the ref parameter using key 110, and the
        /// method returns it as left.
        /// </summary>
        public static string GetPriceFormat()
        {
            string format = "";
            clsConfig.getformat("110", ref format);
            return format;
        }

        /// <summary>
        /// Builds a SQL literal: null gives the bare keyword NULL, and any other value is escaped
        /// and quoted, with an N prefix when isNVarChar is set. For example, O'Neil with isNVarChar
        /// gives N'O''Neil'.
        /// </summary>
        public static string GetValueOrNULL(string value, bool isNVarChar = false)
        {
            if (value == null)
                return "NULL";

            if (!isNVarChar)
                return string.Format("'{0}'", EscapeSqlValue(value));
            else
                return string.Format("N'{0}'", EscapeSqlValue(value));
        }

        /// <summary>
        /// Removes the dots from the executable's product version and parses the rest as one
        /// integer, e.g. 1.2.3 becomes 123. Any other non-digit character, or a number too large
        /// for int, makes int.Parse throw.
        /// </summary>
        public static int GetPOPsVersion()
        {
            string version = FileVersionInfo.GetVersionInfo(Initializer.ExePath).ProductVersion.Replace(".", "");
            return int.Parse(version);
        }

        /// <summary>
        /// Produces one byte per pixel in row-major order, finishing row 0 before starting row 1. A
        /// pixel gives 0 when red, green and blue all exceed 160, and 1 otherwise; alpha is
        /// ignored. A 10×2 image therefore yields 20 bytes.
        /// </summary>
        public static Byte[] ImageToBlackWhite(Bitmap imageIn)
        {
            List<byte> bytes = new List<byte>();

            for (int y = 0; y < imageIn.Height; ++y)
            {
                for (int x = 0; x < imageIn.Width; ++x)
                {
                    Color pixel = imageIn.GetPixel(x, y);
                    if (pixel.R > 160 && pixel.G > 160 && pixel.B > 160)
                        bytes.Add(0);
                    else
                        bytes.Add(1);
                }
            }

            return bytes.ToArray();
        }

        /// <summary>
        /// Uses ImageConverter to serialize the image into its byte form.
        /// </summary>
        public static Byte[] ImageToByte(Image img)
        {
            ImageConverter converter = new ImageConverter();
            return (byte[])converter.ConvertTo(img, typeof(byte[]));
        }


        /// <summary>
        /// Runs two queries in one batch: the tax names for BAS_D codes 101 to 103, then the three
        /// tax ids from code 109. Rows are read by position, so names map to tax 1 to 3 in the
        /// order the first query returns them. Fewer than three name rows, or no id row, makes the
        /// indexing throw.
        /// </summary>
        public static TaxInfo GetTaxesInfo()
        {
            DataSet dsTax = new DataSet();

            StringBuilder stbSql = new StringBuilder();
            stbSql.AppendLine("SELECT FILED1 AS TAXNAME");
            stbSql.AppendLine("FROM BAS_D WHERE BASH_CODE = 'CF' AND BASD_CODE IN ('101', '102', '103')");
            stbSql.AppendLine("");
            stbSql.AppendLine("SELECT FILED9 TAX1ID, FILED11 TAX2ID, FILED12 TAX3ID");
            stbSql.AppendLine("FROM BAS_D WHERE BASH_CODE = 'CF' AND BASD_CODE = '109'");
            stbSql.AppendLine("");

            clsDBProcess.DBSelect(stbSql.ToString(), dsTax, true);

            string tax1Name = dsTax.Tables[0].Rows[0]["TAXNAME"].ToString();
            string tax2Name = dsTax.Tables[0].Rows[1]["TAXNAME"].ToString();
            string tax3Name = dsTax.Tables[0].Rows[2]["TAXNAME"].ToString();
            string tax1ID = dsTax.Tables[1].Rows[0]["TAX1ID"].ToString();
            string tax2ID = dsTax.Tables[1].Rows[0]["TAX2ID"].ToString();
            string tax3ID = dsTax.Tables[1].Rows[0]["TAX3ID"].ToString();

            return new TaxInfo(tax1Name, tax2Name, tax3Name, tax1ID, tax2ID, tax3ID);
        }
        /// <summary>
        /// Loads the CF/100 row of BAS_D into the list and returns its first element. The as cast
        /// gives null if that element is not a string array, and an empty list makes alist[0]
        /// throw.
        /// </summary>
        internal static string[] GetResturantInfo()
        {
            ArrayList alist = new ArrayList();

            clsDBProcess.DBSelect("SELECT * FROM BAS_D WHERE BASH_CODE = 'CF' AND BASD_CODE = '100'", alist, true);

            return alist[0] as string[];
        }

        /// <summary>
        /// Converts the order type with OrderHelper.FromProcType, then passes its string form to
        /// convprocess on the shared Initializer.clsOrdCommon instance.
        /// </summary>
        internal static string GetStrProcess(OrderTypeEnum order)
        {
            return Initializer.clsOrdCommon.convprocess(Helper.OrderHelper.FromProcType(order).ToString());
        }
        /// <summary>
        /// Produces one entry per ORDER_AC row for the order, each mapped through
        /// PayTypeToStringType. Duplicates are kept, and no rows gives an empty array.
        /// </summary>
        public static string[] GetTypesOfPaid(string saledate, string check_num)
        {
            DataTable dt = new DataTable();
            clsDBProcess.DBSelect($"SELECT PAY_TYPE FROM ORDER_AC WHERE SALEDATE = '{EscapeSqlValue(saledate)}' AND CHECK_NO = '{EscapeSqlValue(check_num)}'", dt, true, true);

            List<string> payTypeList = new List<string>();
            foreach (DataRow row in dt.Rows)
            {
                payTypeList.Add(PayTypeToStringType(row["PAY_TYPE"].ToString()));
            }
            return payTypeList.ToArray();
        }

        /// <summary>
        /// Known PY codes map to names, e.g. PY105 gives POINT; any other code, such as PY999, is
        /// returned unchanged.
        /// </summary>
        public static string PayTypeToStringType(string payType)
        {
            switch (payType)
            {
                case "PY100": return "CASH";
                case "PY101": return "CARD";
                case "PY102": return "CHECK";
                case "PY103": return "GIFTCARD";
                case "PY104": return "INHOUSE";
                case "PY105": return "POINT";
                case "PY106": return "COUPON";
                default: return payType;
            }
        }
    }
}
