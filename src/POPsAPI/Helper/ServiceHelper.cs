/*
 * Static helpers behind the POS API's commands, each building a T-SQL batch as text and running it
 * through clsDBProcess.DBSelect or DBExec. They cover device license checks, screen permissions,
 * menu and category editing, price and discount updates, table and check locks, sales statistics
 * and reports, inventory transfers, order status lookup, log packaging and starting the updater.
 * String arguments quoted into the SQL go through SqlText first. The class keeps no state between
 * calls. IsLock, Lock and UnLock share the rule that a null table code becomes "1000", so a lock
 * taken under that default is checked and released under the same code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using C1.C1Zip;
using ZENMETOR.Util;
using Models;
using Models.Enum;
using POPsAPI.Common;
using POPsAPI.Repositories;
using POPsAuthService.Models;
using POPsMiddleEast_Certify.Helper;
using RegistrationHelpers;

namespace POPsAPI.Helper
{
    /// <summary>
    /// Stateless collection of static command handlers; each method runs its own query or batch,
    /// and callers need no set-up order between them.
    /// </summary>
    public class CommandReceiverUtil
    {
        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' SQL literal, e.g. O'Neil
        /// becomes O''Neil. A null input stays null through the ?. operator, and both concatenation
        /// and string.Format then write it as empty text.
        /// </summary>
        private static string SqlText(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Finds the license row for this device number and POS type and grades it. The checks run
        /// in order: expired, then a blank product key, then either the online or the offline key
        /// check. Only the first returned row is used. posID is filled from that row whenever a row
        /// exists, even when the result is Expired or Inactive, and it is null only when no row
        /// matches.
        /// </summary>
        public static ClientActiveEnum IsPOSDeviceNumberActive(string deviceNumber, PosTypeEnum posType, bool onlineVaildate, out string posID)
        {
            ArrayList dataList = new ArrayList();
            StringBuilder stbSQL = new StringBuilder();
            stbSQL.AppendLine("SELECT PL.PRODUCT_KEY, PL.DEVICE_NUMBER, PL.CERTIFY_NUMBER, P.POSTYPE, PL.VALID_DUE, P.POS_ID FROM POS_LICENSE PL");
            stbSQL.AppendLine("INNER JOIN POS P ON P.POS_ID = PL.POS_ID");
            // The enum is written as its integer value inside quotes, so it compares as text
            // against P.POSTYPE.
            stbSQL.AppendLine(string.Format("WHERE PL.DEVICE_NUMBER = '{0}' AND P.POSTYPE = '{1}' ", SqlText(deviceNumber), (int)posType));

            // With an ArrayList target, each row comes back as a string[] in SELECT column order,
            // which the keys[0..5] indexes below rely on.
            clsDBProcess.DBSelect(stbSQL.ToString(), dataList, true);
            if (dataList.Count > 0)
            {
                string[] keys = dataList[0] as string[];
                string productKey = keys[0];
                string certityNumber = keys[2];
                // POSTYPE is parsed back to the enum and mapped to the license kind; that value is
                // used only by the offline certify check.
                POPsGenerateKeyData.LicenseForEnum licenseFor = ActiviationHelper.ConvertPOSTypeToLicenseFor((PosTypeEnum?)int.Parse(keys[3]));
                // DateTime.Parse throws on an empty or unreadable VALID_DUE, so a row without a
                // due date never gets past this point.
                DateTime validDue = DateTime.Parse(keys[4]);
                posID = keys[5];

                // Compared with local time: a due date of yesterday 23:59 reports Expired today.
                // This runs before the key check, so an expired license reports Expired even when
                // its product key is blank.
                if (DateTime.Now > validDue)
                {
                    return ClientActiveEnum.Expired;
                }

                if (string.IsNullOrWhiteSpace(productKey))
                {
                    return ClientActiveEnum.Inactive;
                }

                // Online mode asks the remote service which device the product key belongs to;
                // only a case-insensitive match with this device counts as Active. A mismatch
                // falls through to the Inactive return below.
                if (onlineVaildate)
                {
                    POPsData popsData = REST_Helper.GetInfoByKey(productKey);
                    if (string.Compare(deviceNumber, popsData.deviceNumber, true) == 0)
                    {
                        return ClientActiveEnum.Active;
                    }
                }
                else
                {
                    // Offline mode needs a stored certify number that validates against the
                    // upper-cased device and product keys plus the license kind; the two other key
                    // fields are passed as empty strings.
                    if (!string.IsNullOrWhiteSpace(certityNumber) &&
                        CertifyKeyHelper.IsCertifyKeyValid(certityNumber, string.Empty, string.Empty, deviceNumber.ToUpper(), productKey.ToUpper(), licenseFor))
                    {
                        return ClientActiveEnum.Active;
                    }
                    else
                    {
                        return ClientActiveEnum.Inactive;
                    }
                }

                // Reached only when the online check returns a different device number.
                return ClientActiveEnum.Inactive;
            }

            // No license row for this device and type: posID is cleared and the device is
            // Inactive.
            posID = null;
            return ClientActiveEnum.Inactive;
        }

        /// <summary>
        /// Maps the POS type to a security screen ID and returns FN_Security's answer for that
        /// employee. Kitchen and Waitlist share screen 632. Every other type keeps -1, which is
        /// still passed to FN_Security rather than being rejected here.
        /// </summary>
        public static bool CheckMobileAccess(string empCode, PosTypeEnum posType)
        {
            int screenID = -1;
            switch (posType)
            {
                case PosTypeEnum.Mobile:
                    screenID = 631;
                    break;
                case PosTypeEnum.Kitchen:
                    screenID = 632;
                    break;
                case PosTypeEnum.Waitlist:
                    screenID = 632;
                    break;
                default:
                    break;
            }
            if (!CLS_COMMON.FN_Security(screenID, empCode, false))
            {
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Returns two tables in one DataSet, in statement order: menu groups (as CATEGORY_CODE and
        /// CATEGORY_NAME), then items with their cost and the four price columns, keyed by the same
        /// group code.
        /// </summary>
        public static DataSet GetChangePriceCommand()
        {
            DataSet dataList = new DataSet();
            StringBuilder dataItems = new StringBuilder();
            dataItems.AppendLine("select GROUP_CODE AS [CATEGORY_CODE], NAME1 AS [CATEGORY_NAME] from MENU_GROUP");
            dataItems.AppendLine("select I.ITEM_CODE, M.GROUP_CODE AS [CATEGORY_CODE], I.NAME1, I.PRICE, I.COST, I.USECHK, I.DINEINPRICE, I.QSERVEPRICE, I.DELIVERYPRICE FROM MENU_ITEM M JOIN ITEM I ON I.ITEM_CODE = M.ITEM_CODE");
            clsDBProcess.DBSelect(dataItems.ToString(), dataList);
            return dataList;
        }

        /// <summary>
        /// parameter is placed verbatim as the SET clause, so the caller must supply finished SQL
        /// assignments such as PRICE='5.00'. Only itemCode is escaped. Success means DBExec
        /// returned 0, and any exception is reported as false.
        /// </summary>
        public static bool SetChangePriceCommand(string parameter, string itemCode)
        {
            try
            {
                return clsDBProcess.DBExec("update ITEM set " + parameter + " where ITEM_CODE='" + SqlText(itemCode) + "'", true) == 0;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// state "1" updates an existing item; any other value inserts a new item together with its
        /// menu button and printer row. The update uses only menuName, menuPrice and ItemCode. It
        /// writes the one price into PRICE and into the dine-in, quick-serve and delivery prices
        /// alike.
        /// </summary>
        public static bool SetOrderScreenMenu(string state, string menuName, string menuPrice, string Printer, string Tax, string Discount, string ItemCode, string CategoryCode, string GroupCode, string x, string y, string z)
        {
            StringBuilder sql = new StringBuilder();
            try
            {
                // 1: Update
                if (state == "1")
                {
                    sql.AppendLine("UPDATE ITEM SET ");
                    sql.AppendLine("NAME1=N'" + SqlText(menuName) + "' ");
                    sql.AppendLine(",PRICE='" + SqlText(menuPrice) + "' ");
                    sql.AppendLine(", DINEINPRICE='" + SqlText(menuPrice) + "' ");
                    sql.AppendLine(", QSERVEPRICE='" + SqlText(menuPrice) + "' ");
                    sql.AppendLine(", DELIVERYPRICE='" + SqlText(menuPrice) + "' ");
                    sql.AppendLine("WHERE ITEM_CODE='" + SqlText(ItemCode) + "'");
                }//2: Insert
                else
                {
                    // The new code is one more than the highest existing ITEM_CODE, skipping
                    // '999999', and starts at 100001 on an empty table; e.g. a maximum of 100245
                    // gives 100246. Keeping it in @ITEM_CODE ties the ITEM, MENU_ITEM and
                    // ITEM_PRINT rows in this batch to the same code.
                    sql.AppendLine("DECLARE @ITEM_CODE VARCHAR(6)");
                    sql.AppendLine("SELECT @ITEM_CODE = ISNULL(MAX(ITEM_CODE), 100000) + 1 FROM ITEM WHERE ITEM_CODE != '999999'; ");
                    // Values are positional against this column list: Tax fills TAX1CHK, Discount
                    // fills DISCOUNTCHK, SUBPROCESS is set to 'M', REG_DATE is the server time,
                    // and menuPrice is repeated into the last three price columns. Adding a column
                    // means adding a value at the same position.
                    sql.Append("INSERT INTO ITEM(ITEM_CODE,CATEGORY_CODE,NAME1,ITEMTYPE,PRICE,COST,TAX1CHK,");
                    sql.Append("TAX2CHK,TAX3CHK,USECHK,DISCOUNTCHK,POINTCHK,WEIGHTCHK,TIMEPRICECHK,SUBPROCESS,IVCONVERT,SAFEIV,REG_DATE,OPENCHK,HIDE, DINEINPRICE, QSERVEPRICE, DELIVERYPRICE) ");
                    sql.Append("VALUES (@ITEM_CODE ");
                    sql.Append(",'" + SqlText(CategoryCode) + "'");
                    sql.Append(",N'" + SqlText(menuName) + "'");
                    sql.Append(",'0'");
                    sql.Append(",'" + SqlText(menuPrice) + "'");
                    sql.Append(",'0'");
                    sql.Append(",'" + SqlText(Tax) + "'");
                    sql.Append(",'0'");
                    sql.Append(",'0'");
                    sql.Append(",'0'");
                    sql.Append(",'" + SqlText(Discount) + "'");
                    sql.Append(",'0'");
                    sql.Append(",'0'");
                    sql.Append(",'0'");
                    sql.Append(",'M'");
                    sql.Append(",'0'");
                    sql.Append(",'0'");
                    sql.Append(",GETDATE()");
                    sql.Append(",'0'");
                    sql.Append(",'0' ");
                    sql.Append(",'" + SqlText(menuPrice) + "'");
                    sql.Append(",'" + SqlText(menuPrice) + "'");
                    sql.Append(",'" + SqlText(menuPrice) + "'); ");
                    // Places the new item's button in GroupCode at position x, y, z, with fixed
                    // colours, name and price shown, and REG_EMPCODE set to '100000'.
                    sql.AppendLine("INSERT INTO MENU_ITEM(GROUP_CODE,ITEM_CODE,LOCX,LOCY,LOCZ,BUTTONCOLOR,NAMEFONTCOLOR,NAMEHIDE,HIDEPRICE,REG_EMPCODE,REG_DATE) ");
                    sql.Append("VALUES ('" + SqlText(GroupCode) + "' ");
                    sql.Append(",@ITEM_CODE");
                    sql.Append(",'" + SqlText(x) + "'");
                    sql.Append(",'" + SqlText(y) + "'");
                    sql.Append(",'" + SqlText(z) + "'");
                    sql.Append(",'F4F4F4'");
                    sql.Append(",'00000000'");
                    sql.Append(",'0'");
                    sql.Append(",'0'");
                    sql.Append(",'100000'");
                    sql.Append(", GETDATE()); ");
                    sql.AppendLine("IF NOT EXISTS (SELECT ITEM_CODE FROM ITEM_PRINT WHERE ITEM_CODE='" + SqlText(ItemCode) + "') ");
                    sql.AppendLine("BEGIN ");
                    sql.AppendLine("INSERT INTO ITEM_PRINT(ITEM_CODE,BAS_PT) ");
                    sql.Append("VALUES (@ITEM_CODE,'" + SqlText(Printer) + "'); ");
                    sql.AppendLine("END ");
                }
                // All statements go to the database as one DBExec call, and success is a return
                // value of 0. An exception while building or running the batch is reported as
                // false.
                return clsDBProcess.DBExec(sql.ToString(), true) == 0;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Applies a rate and a fixed discount to one open order. For each value it looks up a
        /// matching 'DC' entry in BAS_D: FILED1 for the rate, FILED2 for the amount. It then stores
        /// both numbers and the combined total DC_ALL = dc_amt + dc_rate/100 * AMT. For example,
        /// rate 10, amount 2 and AMT 50 give 2 + 0.1 * 50 = 7.
        /// </summary>
        internal static void ApplyDiscount(string date, string checkNo, double dc_rate, double dc_amt)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("DECLARE @dcRateBas char(5)");
            // The code stored is 'DC' followed by BASD_CODE. The entry '999' is excluded from both
            // lookups.
            sql.AppendLine(string.Format("SELECT @dcRateBas = bash_code + cast(basd_code as varchar) from bas_d where bash_code = 'DC' AND BASD_CODE <> '999' AND cast(FILED1 as decimal(18, 3)) = {0}", dc_rate));

            sql.AppendLine("DECLARE @dcAmtBas  char(5)");
            sql.AppendLine(string.Format("SELECT @dcAmtBas = bash_code + cast(basd_code as varchar) from bas_d where bash_code = 'DC' AND BASD_CODE <> '999' AND cast(FILED2 as decimal(18, 3)) = {0}", dc_amt));
            sql.AppendLine();
            sql.AppendLine("  UPDATE ORDER_H");
            sql.AppendLine(string.Format("  SET DC_RATE = {0}", dc_rate));
            sql.AppendLine(string.Format("	  ,DC_AMT = {0}", dc_amt));
            sql.AppendLine(string.Format("	  ,DC_ALL = {0} + ({1} * AMT)", dc_amt, dc_rate / 100));
            // A matching rate code wins: DC_RATE_BAS gets it, or '' when none matched. DC_AMT_BAS
            // is filled only when no rate code matched, and is NULL otherwise.
            sql.AppendLine("	  ,DC_RATE_BAS = ISNULL(@dcRateBas, '')");
            sql.AppendLine("	  ,DC_AMT_BAS = CASE WHEN @dcRateBas IS NULL THEN @dcAmtBas ELSE NULL END");
            // Only the header row for this sale date and check number is changed.
            sql.AppendLine(string.Format("  WHERE SALEDATE = '{0}' AND CHECK_NO = '{1}'", SqlText(date), SqlText(checkNo)));

            // DBExec's result is not checked, so the caller is not told whether a row was updated.
            clsDBProcess.DBExec(sql.ToString(), true);
        }

        /// <summary>
        /// Returns a three-element array: the date's bills as [CHECK_NO, AMT, TAMT], the rate
        /// discounts, and the amount discounts, each discount as name and value pairs. TAMT adds
        /// tip, surcharge, tax, surcharge tax, delivery charge and delivery tax to AMT.
        /// </summary>
        internal static object[] GetBillsAndDiscountTypes(string date)
        {
            var bills = new List<object[]>();
            var rateDiscounts = new List<KeyValuePair<string, double>>();
            var amtDiscounts = new List<KeyValuePair<string, double>>();
            var re1 = new ArrayList();
            var re2 = new ArrayList();
            // Get Bills
            clsDBProcess.DBSelect($"SELECT CHECK_NO, AMT, AMT+TIP_AMT+SURCHARGE+TAX+SURCHARGE_TAX+DEL_CHARGE+DEL_CHARGE_TAX AS TAMT FROM ORDER_H WHERE SALEDATE = '{SqlText(date)}'", re1, true);
            // An entry is typed 'A' (amount, value from FILED2) when FILED1 is NULL, and 'R'
            // (rate, value FILED1) otherwise. Hidden entries and code '999' are left out.
            clsDBProcess.DBSelect(@"SELECT NAME, ISNULL(FILED1, FILED2) as Value, CASE WHEN FILED1 IS NULL THEN 'A' ELSE 'R' END AS Type 
                                    FROM BAS_D WHERE BASH_CODE = 'DC' AND BASD_CODE <> '999' AND HIDE = 0", re2, true);
            foreach (string[] ob in re1)
            {
                bills.Add(new object[] { ob[0], ob[1], ob[2] });
            }
            // The same BAS_D result is split twice by type, so one query serves both discount
            // lists.
            rateDiscounts.AddRange(GetDiscount(re2, "R"));
            amtDiscounts.AddRange(GetDiscount(re2, "A"));
            return new object[] { bills, rateDiscounts, amtDiscounts };
        }
        /// <summary>
        /// Returns the lock message, where "" means not locked. For Both, the table lock is checked
        /// first. If the table is free, each open check on that table in ORDER_H is checked in
        /// turn, and the first non-empty message is returned. saledate and checkNo are ignored in
        /// that case. Every other lock type is passed straight to FN_LockCheck.
        /// </summary>
        internal static string IsLock(string tabCode, string saledate, string checkNo, OrdCommon.TableCheckLockType checkTableLock)
        {
            if (tabCode == null)
                tabCode = "1000";
            CLS_COMMON cls = new CLS_COMMON();
            if (checkTableLock == OrdCommon.TableCheckLockType.Both)
            {
                var lockMessage = cls.FN_LockCheck(tabCode, null, null, 0, OrdCommon.TableCheckLockType.Table);
                if (lockMessage == "")
                {
                    DataTable checks = new DataTable();
                    clsDBProcess.DBSelect($"SELECT SALEDATE, CHECK_NO FROM ORDER_H WHERE TAB_CODE = '{SqlText(tabCode)}'", checks, true, isOrder: true);
                    foreach (DataRow da in checks.Rows)
                    {
                        lockMessage = cls.FN_LockCheck(tabCode, da["SALEDATE"].ToString(), da["CHECK_NO"].ToString(), 0, OrdCommon.TableCheckLockType.CheckNO);
                        if (lockMessage != "")
                            break;
                    }
                }
                return lockMessage;
            }
            else
                return cls.FN_LockCheck(tabCode, saledate, checkNo, 0, checkTableLock);
        }

        /// <summary>
        /// Keeps string[] rows whose third column equals type and maps the name to its parsed
        /// value. ToDictionary throws on two rows with the same name, and double.Parse throws on a
        /// value it cannot read.
        /// </summary>
        private static Dictionary<string, double> GetDiscount(IList list, string type)
        {
            return list.OfType<string[]>().Where(o => o[2] == type).ToDictionary(o => o[0], o => double.Parse(o[1]));
        }
        /// <summary>
        /// Types 0, 1 and 2 each pick a message template and replace {0} with text. Any other type
        /// leaves the message empty, and nothing is posted. The announcement runs from the start of
        /// today until one hour from now.
        /// </summary>
        internal static void NotifyClients(string text, int type)
        {
            string message = "";
            switch (type)
			{
                case 0:
                    message = clsConfig.getmsg("6358").Replace("{0}", text);
                    break;
                case 1:
                    message = clsConfig.getmsg("6359").Replace("{0}", text);
                    break;
                case 2:
                    message = clsConfig.getmsg("6597").Replace("{0}", text);
                    break;
                default:
                    break;
			}
            if (!string.IsNullOrWhiteSpace(message))
                AnnouncementRepository.InsertAnnouncement("NT103", message, message, DateTime.Now.Date.ToString(), DateTime.Now.AddHours(1).ToString(), true);
        }

        /// <summary>
        /// state "1" renames the group in both MENU_GROUP and ITEM_CATEGORY. Keeping the two names
        /// equal matters because GetOrderScreen joins them on name. Any other state inserts a
        /// category of type 'S' and a visible menu group enabled for all four service types at LOCX
        /// 0, LOCY y and LOCZ z. Failures return false.
        /// </summary>
        public static bool SetOrderScreenCategory(string state, string catName, string groupCode, string categoryCode, string y, string z)
        {
            try
            {
                StringBuilder sql = new StringBuilder();
                // 1: Update
                if (state == "1")
                {
                    sql.AppendLine("UPDATE MENU_GROUP SET NAME1=N'" + SqlText(catName) + "' WHERE GROUP_CODE='" + SqlText(groupCode) + "'; ");
                    sql.AppendLine("UPDATE ITEM_CATEGORY SET CATEGORY_NAME=N'" + SqlText(catName) + "' WHERE CATEGORY_CODE='" + SqlText(categoryCode) + "'; ");
                }//2: Insert
                else
                {
                    sql.Append("INSERT INTO ITEM_CATEGORY (CATEGORY_CODE,CATEGORY_NAME,HIDE,CATEGORY_TYPE,REG_DATE) ");
                    sql.Append("VALUES ('" + SqlText(categoryCode) + "'");
                    sql.Append(",N'" + SqlText(catName) + "'");
                    sql.Append(",'0'");
                    sql.Append(",'S'");
                    sql.AppendLine(",GETDATE()); ");
                    sql.Append("INSERT INTO MENU_GROUP (GROUP_CODE,NAME1,DINEIN,TAKEOUT,DRIVETHRU,DELIVERY,HIDE,LOCX,LOCY,LOCZ,NAMEFONTCOLOR,NAMEHIDE,REG_DATE) ");
                    sql.Append("VALUES ('" + SqlText(groupCode) + "'");
                    sql.Append(",N'" + SqlText(catName) + "'");
                    sql.Append(",'1'");
                    sql.Append(",'1'");
                    sql.Append(",'1'");
                    sql.Append(",'1'");
                    sql.Append(",'0'");
                    sql.Append(",'0'");
                    sql.Append(",'" + SqlText(y) + "'");
                    sql.Append(",'" + SqlText(z) + "'");
                    sql.Append(",'000000'");
                    sql.Append(",'0'");
                    sql.AppendLine(",GETDATE()); ");
                }
                return clsDBProcess.DBExec(sql.ToString(), true) == 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns six tables in statement order: 'MA' entries of BAS_D, then the modifier header,
        /// entity, entity-additional, item-modifier header and item-modifier-additional tables.
        /// </summary>
        public static DataSet GetModifierCommand()
        {
            DataSet dataList = new DataSet();
            StringBuilder dataItems = new StringBuilder();
            dataItems.AppendLine("select * from BAS_D WHERE BASH_CODE='MA'");
            dataItems.AppendLine("select * from MODIFIER_H");
            dataItems.AppendLine("select * from MODIFIER_ENTITY");
            dataItems.AppendLine("select * from MODIFIER_ENTITY_ADDITIONAL");
            dataItems.AppendLine("select * from ITEM_MODIFIER_H");
            dataItems.AppendLine("select * from ITEM_MODIFIER_ADDITIONAL");
            clsDBProcess.DBSelect(dataItems.ToString(), dataList);
            return dataList;
        }

        /// <summary>
        /// Three tables: visible menu groups ordered by LOCZ then LOCY, each with the category code
        /// whose name matches; visible menu items with name, price and category, ordered by row
        /// then column; and the printer list. Printer codes are built as 'PT' plus BASD_CODE, the
        /// same form stored in ITEM_PRINT.BAS_PT.
        /// </summary>
        public static DataSet GetOrderScreen()
        {
            DataSet dataList = new DataSet();
            StringBuilder dataItems = new StringBuilder();
            dataItems.AppendLine("SELECT M.*,IC.CATEGORY_CODE FROM MENU_GROUP M LEFT JOIN ITEM_CATEGORY IC ON IC.CATEGORY_NAME=M.NAME1 WHERE M.HIDE=0 ORDER BY LOCZ,LOCY; ");
            dataItems.AppendLine("SELECT MI.*,I.NAME1,I.PRICE,I.CATEGORY_CODE FROM MENU_ITEM MI INNER JOIN ITEM I ON I.ITEM_CODE = MI.ITEM_CODE WHERE HIDE=0 ORDER BY LOCY,LOCX;");
            dataItems.AppendLine("SELECT 'PT' + CONVERT(varchar,BASD_CODE) BAS_PT,NAME FROM BAS_D WHERE BASH_CODE='PT';");
            clsDBProcess.DBSelect(dataItems.ToString(), dataList);
            return dataList;
        }

        /// <summary>
        /// Builds today's dashboard figures in one batch. Each SELECT INTO fills a one-row temp
        /// table, and the final CROSS JOIN merges them into a single row read by column name.
        /// "Today" is CONVERT(..., 112), the yyyymmdd form HDATE is compared with. Any failure,
        /// including an empty result, returns null.
        /// </summary>
        public static string[][] GetStatistcs()
        {
            try
            {
                DataTable dataList = new DataTable();
                StringBuilder dataItems = new StringBuilder();
                dataItems.AppendLine(" SELECT COUNT(*) AS TotalOrders ");
                dataItems.AppendLine(" INTO #T1 FROM SALE_H H ");
                dataItems.AppendLine(" WHERE HDATE=CONVERT(VARCHAR,GETDATE(),112) ");
                dataItems.AppendLine(" SELECT COUNT(*) AS TotalTakeOut ");
                dataItems.AppendLine(" INTO #T2 FROM SALE_H ");
                dataItems.AppendLine(" WHERE BUSI_TYPE='E' AND HDATE=CONVERT(VARCHAR,GETDATE(),112) ");
                dataItems.AppendLine(" SELECT COUNT(*) AS TotalDineIn ");
                dataItems.AppendLine(" INTO #T3 FROM SALE_H ");
                dataItems.AppendLine(" WHERE BUSI_TYPE='D' AND HDATE=CONVERT(VARCHAR,GETDATE(),112) ");
                dataItems.AppendLine(" SELECT COUNT(*) AS TotalDelivery ");
                dataItems.AppendLine(" INTO #T4 FROM SALE_H ");
                dataItems.AppendLine(" WHERE BUSI_TYPE='R' AND HDATE=CONVERT(VARCHAR,GETDATE(),112) ");
                // Payment counts are counts of SALE_AC rows per PAY_TYPE, where PY100, PY101 and
                // PY102 are labelled cash, credit card and check in the result.
                dataItems.AppendLine(" SELECT COUNT(*) AS TotalCash");
                dataItems.AppendLine(" INTO #T5 FROM SALE_AC ");
                dataItems.AppendLine(" WHERE HDATE=CONVERT(VARCHAR,GETDATE(),112) AND PAY_TYPE='PY100' ");
                dataItems.AppendLine(" SELECT COUNT(*) AS TotalCard");
                dataItems.AppendLine(" INTO #T6 FROM SALE_AC ");
                dataItems.AppendLine(" WHERE HDATE=CONVERT(VARCHAR,GETDATE(),112) AND PAY_TYPE='PY101' ");
                dataItems.AppendLine(" SELECT COUNT(*) AS TotalCheck");
                dataItems.AppendLine(" INTO #T7 FROM SALE_AC ");
                dataItems.AppendLine(" WHERE HDATE=CONVERT(VARCHAR,GETDATE(),112) AND PAY_TYPE='PY102' ");
                dataItems.AppendLine(" SELECT Isnull(SUM(AMT),0) AS TotalSales ");
                dataItems.AppendLine(" INTO #T8 FROM SALE_AC WHERE HDATE=CONVERT(VARCHAR,GETDATE(),112) ");
                // Month totals match the yyyymm prefix of HDATE, for last month and the current
                // month.
                dataItems.AppendLine(" SELECT isnull(sum(TAMT), 0) LastMonth INTO #T9 from SALE_H where LEFT(HDATE,6)=CONVERT(VARCHAR(6),DATEADD(MONTH,-1,GETDATE()),112) ");
                dataItems.AppendLine(" SELECT isnull(sum(TAMT), 0) CurrMonth INTO #T10 from SALE_H where LEFT(HDATE,6)=CONVERT(VARCHAR(6),GETDATE(),112) ");
                dataItems.AppendLine(" SELECT * FROM #T1");
                dataItems.AppendLine(" CROSS JOIN #T2");
                dataItems.AppendLine(" CROSS JOIN #T3");
                dataItems.AppendLine(" CROSS JOIN #T4");
                dataItems.AppendLine(" CROSS JOIN #T5");
                dataItems.AppendLine(" CROSS JOIN #T6");
                dataItems.AppendLine(" CROSS JOIN #T7");
                dataItems.AppendLine(" CROSS JOIN #T8");
                dataItems.AppendLine(" CROSS JOIN #T9");
                dataItems.AppendLine(" CROSS JOIN #T10");
                clsDBProcess.DBSelect(dataItems.ToString(), dataList, false, true);
                string totalSales = dataList.Rows[0]["TotalSales"].ToString();
                string totalOrders = dataList.Rows[0]["TotalOrders"].ToString();
                string TotalDineIn = dataList.Rows[0]["TotalDineIn"].ToString();
                string TotalTakeOut = dataList.Rows[0]["TotalTakeOut"].ToString();
                string TotalDelivery = dataList.Rows[0]["TotalDelivery"].ToString();
                string TotalCash = dataList.Rows[0]["TotalCash"].ToString();
                string TotalCard = dataList.Rows[0]["TotalCard"].ToString();
                string TotalCheck = dataList.Rows[0]["TotalCheck"].ToString();
                var lastMonthAmount = double.Parse(dataList.Rows[0]["LastMonth"].ToString());
                var currMonthAmount = double.Parse(dataList.Rows[0]["CurrMonth"].ToString());
                // The percentage is the change relative to the average of the two months. For
                // example, last month 800 and this month 1200 give 400 / 1000 * 100 = 40. With
                // both months at 0 the double division yields NaN, which is returned as its
                // string.
                var amtDiff = currMonthAmount - lastMonthAmount;
                var avgAmount = (currMonthAmount + lastMonthAmount) / 2;
                var percentPrev = amtDiff / avgAmount * 100;
                // Nine fixed English label and value pairs, in this order, form the response.
                var resultArray = new string[][] {
                new string[]{"Total Sales", totalSales},
                new string[]{"Total Orders", totalOrders},
                new string[]{"Total Dine In", TotalDineIn},
                new string[]{"Total TakeOut", TotalTakeOut},
                new string[]{"Total Delivery", TotalDelivery},
                new string[]{"Total Cash", TotalCash},
                new string[]{"Total Credit Card", TotalCard},
                new string[]{"Total Check", TotalCheck},
                new string[]{ "Percentage sales", percentPrev.ToString() }};
                return resultArray;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns [today's sales total, today's bill count, sales total] as strings. The third
        /// covers HDATE from the same day last month through today, compared as yyyymmdd text.
        /// Values are read by column name, so the temp-table order in the SELECT does not matter.
        /// No exception is caught here.
        /// </summary>
        public static string[] GetStatistcsMobile()
        {
            DataTable dataList = new DataTable();
            StringBuilder dataItems = new StringBuilder();
            dataItems.AppendLine("  SELECT ISNULL(SUM(TAMT),0) as TodaySales INTO #T2 FROM SALE_H WHERE HDATE=CONVERT(VARCHAR,GETDATE(),112) ");
            dataItems.AppendLine("  ");
            dataItems.AppendLine(" SELECT COUNT(*) as TodayBills  INTO #T1 FROM SALE_H  WHERE HDATE=CONVERT(VARCHAR,GETDATE(),112) ");
            dataItems.AppendLine(" ");
            dataItems.AppendLine("  SELECT ISNULL(SUM(TAMT),0) AS MonthSales INTO #T3 FROM SALE_H WHERE");
            dataItems.AppendLine("   HDATE between");
            dataItems.AppendLine("   CONVERT(VARCHAR, DATEADD(month, -1, GETDATE()) ,112) ");
            dataItems.AppendLine("   and ");
            dataItems.AppendLine("   CONVERT(VARCHAR,GETDATE(),112)");
            dataItems.AppendLine(" ");
            dataItems.AppendLine("   SELECT * FROM #T1 CROSS JOIN #T2 CROSS JOIN #T3");
            dataItems.AppendLine(" ");
            clsDBProcess.DBSelect(dataItems.ToString(), dataList, false, true);
            string todaySales = dataList.Rows[0]["TodaySales"].ToString();
            string todayBills = dataList.Rows[0]["TodayBills"].ToString();
            string monthSales = dataList.Rows[0]["MonthSales"].ToString();
            return new string[] { todaySales, todayBills, monthSales };
        }

        /// <summary>
        /// Totals per server employee over the date range, excluding BUSI_TYPE 'R'. Each sale
        /// header is joined to its payment rows and any discount rows. CNT is COUNT(*) minus
        /// COUNT(SALETYPE), which counts the joined rows whose SALETYPE is NULL. TOTAL_AMOUNT sums
        /// TAPPAMT over the same joined rows.
        /// </summary>
        public static DataTable GetEmpSales(string datefrom, string dateto)
        {
            StringBuilder dataItems = new StringBuilder();
            dataItems.AppendLine("SELECT SH.SERVER_EMPCODE AS EMPCODE, EMP.EMPLOYEE_NAME AS EMPNAME ");
            dataItems.AppendLine(", 'TOTAL' AS PAY_TYPE ");
            dataItems.AppendLine(", COUNT(*) - COUNT(SH.SALETYPE) AS CNT ");
            dataItems.AppendLine(", SUM(SA.TAPPAMT) AS TOTAL_AMOUNT ");
            dataItems.AppendLine("FROM SALE_H SH ");
            dataItems.AppendLine("JOIN VIEW_SALE_AC SA ON SH.HDATE = SA.HDATE AND SH.HNO = SA.HNO ");
            dataItems.AppendLine("LEFT JOIN SALE_DC SD ON SH.HDATE = SD.HDATE AND SH.HNO = SD.HNO AND SA.SNO = SD.SNO ");
            dataItems.AppendLine("JOIN VIEW_EMPLOYEE EMP ON  SH.SERVER_EMPCODE= EMP.EMPLOYEE_CODE ");
            dataItems.AppendLine("WHERE SH.HDATE BETWEEN '" + SqlText(datefrom) + "' AND '" + SqlText(dateto) + "' AND BUSI_TYPE!='R' ");
            dataItems.AppendLine("GROUP BY SH.SERVER_EMPCODE, EMP.EMPLOYEE_NAME ");
            dataItems.AppendLine("ORDER BY EMPNAME ");
            DataTable dataList = new DataTable();
            clsDBProcess.DBSelect(dataItems.ToString(), dataList, false, true);
            return dataList;
        }

        /// <summary>
        /// Share of line value (QTY * SPRICE) per category over the date range, counting only LNO =
        /// 0 lines. For example, a category worth 300 out of 1200 gives 25. A zero grand total
        /// becomes NULL in the divisor, so Percentage is NULL instead of raising a divide-by-zero
        /// error.
        /// </summary>
        public static DataTable GetTopCategories(string datefrom, string dateto)
        {
            StringBuilder dataItems = new StringBuilder();
            dataItems.AppendLine("SELECT C.CATEGORY_NAME AS CATEGORY , B.CATEGORY_CODE,");
            dataItems.AppendLine("       ( SUM(A.QTY * A.SPRICE) /");
            dataItems.AppendLine("	    (SELECT CASE WHEN SUM(QTY * SPRICE) <> 0 THEN SUM(QTY * SPRICE) ELSE NULL END");
            dataItems.AppendLine("         FROM SALE_D WHERE HDATE BETWEEN '" + SqlText(datefrom) + "' AND '" + SqlText(dateto) + "' AND LNO=0)");
            dataItems.AppendLine("        * 100) AS Percentage");
            dataItems.AppendLine("FROM SALE_D A");
            dataItems.AppendLine("LEFT JOIN ITEM B ON  A.ITEM_CODE = B.ITEM_CODE");
            dataItems.AppendLine("LEFT JOIN ITEM_CATEGORY C ON  B.CATEGORY_CODE = C.CATEGORY_CODE");
            dataItems.AppendLine("WHERE A.HDATE BETWEEN '" + SqlText(datefrom) + "' AND '" + SqlText(dateto) + "' AND A.LNO = 0");
            dataItems.AppendLine("GROUP BY B.CATEGORY_CODE, C.CATEGORY_NAME");
            dataItems.AppendLine("ORDER BY Percentage DESC");
            DataTable dataList = new DataTable();
            clsDBProcess.DBSelect(dataItems.ToString(), dataList, false, true);
            return dataList;
        }
        /// <summary>
        /// Returns everything a client needs to rebuild its menu, as 26 result sets. Table names
        /// are assigned by position below, so the statements and the TableName list must stay in
        /// the same order. Adding or removing a SELECT without updating both shifts every later
        /// name.
        /// </summary>
        public static DataSet GetSyncMenu()
        {
            DataSet dataList = new DataSet();
            StringBuilder dataItems = new StringBuilder();
            dataItems.AppendLine("SELECT * FROM BAS_D WHERE (BASH_CODE = 'MA' AND BASD_CODE <> 999) OR (BASH_CODE = 'CN') OR (BASH_CODE = 'CU') OR (BASH_CODE = 'KG') OR (BASH_CODE = 'KM')");
            dataItems.AppendLine("SELECT * FROM ITEM_CATEGORY");
            dataItems.AppendLine("SELECT * FROM ITEM");
            dataItems.AppendLine("SELECT * FROM MENU_GROUP");
            dataItems.AppendLine("SELECT * FROM MENU_ITEM");
            dataItems.AppendLine("select * from MODIFIER_H");
            dataItems.AppendLine("select * from MODIFIER_ENTITY");
            dataItems.AppendLine("select * from MODIFIER_D");
            dataItems.AppendLine("select * from MODIFIER_ENTITY_ADDITIONAL");
            dataItems.AppendLine("select * from ITEM_MODIFIER");
            dataItems.AppendLine("select * from ITEM_MODIFIER_H");
            dataItems.AppendLine("select * from ITEM_MODIFIER_ADDITIONAL");
            dataItems.AppendLine("SELECT * FROM TEMPLET_D");
            // Sizes are returned as 'MS' plus BASD_CODE with the size name, and this result set is
            // renamed Sizes.
            dataItems.AppendLine("SELECT BASH_CODE+CONVERT(varchar,BASD_CODE) SizeCode,[NAME] FROM BAS_D WHERE BASH_CODE='MS'");
            dataItems.AppendLine("SELECT * FROM ITEM_SIZE");
            dataItems.AppendLine("SELECT * FROM ITEM_SUBMENU");
            dataItems.AppendLine("SELECT * FROM TAB");
            dataItems.AppendLine("SELECT * FROM TAB_GROUP");
            dataItems.AppendLine("SELECT * FROM TAB_INFORMATION");
            dataItems.AppendLine("SELECT * FROM QuestionsTbl");
            dataItems.AppendLine("SELECT * FROM TEMPLET_H");
            dataItems.AppendLine("SELECT * FROM TEMPLET_LOCATION");
            dataItems.AppendLine("SELECT * FROM TEMPLET_MODIFIER");
            dataItems.AppendLine("SELECT * FROM ItemPromotionH");
            dataItems.AppendLine("SELECT * FROM ItemPromotionD");
            // Becomes CUSTOM_ITEM: one row per menu placement, with prices from F_GET_PRICE for
            // 'D', 'T', 'R' and 'C', aliased as dine-in, take-out, delivery and drive-thru.
            dataItems.AppendLine("SELECT i.CATEGORY_CODE, m.GROUP_CODE , i.ITEM_CODE, i.NAME1, i.NAME2, i.MobImage, i.MobDesc, dbo.[F_GET_PRICE]('D', i.item_code) AS DINEIN_PRICE");
            dataItems.AppendLine(" , dbo.[F_GET_PRICE]('T', i.item_code) AS TAKEOUT_PRICE");
            dataItems.AppendLine(" , dbo.[F_GET_PRICE]('R', i.item_code) as DELIVERY_PRICE");
            dataItems.AppendLine(" , dbo.[F_GET_PRICE]('C', i.item_code) as DRIVETHRU_PRICE, i.Calories, i.TM_CODE, i.SUBPROCESS, i.DISCOUNTCHK from item i");
            dataItems.AppendLine(" join menu_item m on i.item_code = m.item_code");
            clsDBProcess.DBSelect(dataItems.ToString(), dataList);
            dataList.Tables[0].TableName = "BAS_D";
            dataList.Tables[1].TableName = "ITEM_CATEGORY";
            dataList.Tables[2].TableName = "ITEM";
            dataList.Tables[3].TableName = "MENU_GROUP";
            dataList.Tables[4].TableName = "MENU_ITEM";
            dataList.Tables[5].TableName = "MODIFIER_H";
            dataList.Tables[6].TableName = "MODIFIER_ENTITY";
            dataList.Tables[7].TableName = "MODIFIER_D";
            dataList.Tables[8].TableName = "MODIFIER_ENTITY_ADDITIONAL";
            dataList.Tables[9].TableName = "ITEM_MODIFIER";
            dataList.Tables[10].TableName = "ITEM_MODIFIER_H";
            dataList.Tables[11].TableName = "ITEM_MODIFIER_ADDITIONAL";
            dataList.Tables[12].TableName = "TEMPLET_D";
            dataList.Tables[13].TableName = "Sizes";
            dataList.Tables[14].TableName = "ITEM_SIZE";
            dataList.Tables[15].TableName = "ITEM_SUBMENU";
            dataList.Tables[16].TableName = "TAB";
            dataList.Tables[17].TableName = "TAB_GROUP";
            dataList.Tables[18].TableName = "TAB_INFORMATION";
            dataList.Tables[19].TableName = "QuestionsTbl";
            dataList.Tables[20].TableName = "TEMPLET_H";
            dataList.Tables[21].TableName = "TEMPLET_LOCATION";
            dataList.Tables[22].TableName = "TEMPLET_MODIFIER";
            dataList.Tables[23].TableName = "ItemPromotionH";
            dataList.Tables[24].TableName = "ItemPromotionD";
            dataList.Tables[25].TableName = "CUSTOM_ITEM";
            return dataList;
        }

        /// <summary>
        /// Builds the cash-in receipt image for a cash box. The box name, the cashier's last name
        /// and the currency list come from one batch. Each denomination's count is multiplied by
        /// its face value FILED1. The lists are then handed to CashierRepository.PrintCashierIn,
        /// labelled "CASH".
        /// </summary>
        internal static Bitmap GetCashierInImage(string cashBoxCode, string employeeCode, ArrayList coinsArray, string customAmt, string totalAmt, bool getReceiptImage = false)
        {
            DataSet dataList = new DataSet();
            StringBuilder sql = new StringBuilder();
            // The first two characters of cashBoxCode are dropped to get the BASD_CODE; e.g.
            // "CB12" looks up code 12 under 'CB'. A code shorter than two characters makes
            // Substring throw.
            sql.AppendLine(string.Format("SELECT NAME FROM BAS_D WHERE BASH_CODE = 'CB' AND BASD_CODE = '{0}'", SqlText(cashBoxCode.Substring(2))));
            sql.AppendLine(string.Format("SELECT LASTNAME FROM EMPLOYEE WHERE EMPLOYEE_CODE = '{0}'", SqlText(employeeCode)));
            sql.AppendLine("SELECT NAME, FILED1, HIDE FROM BAS_D WHERE BASH_CODE = 'CU'");
            clsDBProcess.DBSelect(sql.ToString(), dataList, true);
            // Rows[0] throws when the cash box or employee is not found.
            string cashlogName = dataList.Tables[0].Rows[0]["NAME"].ToString();
            string cashName = dataList.Tables[1].Rows[0]["LASTNAME"].ToString();
            List<string> moneyNames = new List<string>();
            List<string> amounts = new List<string>();
            List<string> subTotalAmount = new List<string>();
            int idx = 0;
            // coinsArray is read in parallel with every 'CU' row, hidden ones included: idx
            // advances on every row, so count n must sit at the position of the n-th currency row.
            // For example, FILED1 5 with a count of 4 gives a subtotal of 20.
            foreach (DataRow row in dataList.Tables[2].Rows)
            {
                if (row["HIDE"].ToString() == "0")
                {
                    var subTotal = double.Parse(row["FILED1"].ToString().Trim()) * double.Parse(coinsArray[idx].ToString().Trim());
                    moneyNames.Add(row["NAME"].ToString());
                    amounts.Add(coinsArray[idx].ToString());
                    subTotalAmount.Add(Util.GetNumberByCurrentPrecision(subTotal));
                }
                idx++;
            }
            return CashierRepository.PrintCashierIn(cashlogName, cashName, moneyNames.ToArray(), amounts.ToArray(), subTotalAmount.ToArray(), totalAmt, customAmt, "CASH", getReceiptImage);
        }

        /// <summary>
        /// Top ten items by share of quantity sold in the date range, counting LNO = 0 lines. For
        /// example, 30 of 200 units gives 15. Items whose quantities sum to zero are dropped by
        /// HAVING, and a zero grand total yields NULL percentages.
        /// </summary>
        public static DataTable GetTopItems(string datefrom, string dateto)
        {
            StringBuilder dataItems = new StringBuilder();
            dataItems.AppendLine("SELECT TOP 10 I.ITEM_CODE,I.NAME1 [NAME]");
            dataItems.AppendLine("		, (	SUM(S.QTY)");
            dataItems.AppendLine("		/ (	SELECT CASE WHEN SUM(QTY) <> 0 THEN SUM(QTY) ELSE NULL END");
            dataItems.AppendLine("			FROM SALE_D");
            dataItems.AppendLine("			WHERE HDATE BETWEEN '" + SqlText(datefrom) + "' AND '" + SqlText(dateto) + "' AND LNO = 0");
            dataItems.AppendLine("			) * 100) Percentage");
            dataItems.AppendLine("FROM SALE_D [S]");
            dataItems.AppendLine("LEFT JOIN ITEM [I] ON S.ITEM_CODE = I.ITEM_CODE");
            dataItems.AppendLine("WHERE S.HDATE BETWEEN '" + SqlText(datefrom) + "' AND '" + SqlText(dateto) + "' AND S.LNO = 0");
            dataItems.AppendLine("GROUP BY I.ITEM_CODE,I.NAME1");
            dataItems.AppendLine("HAVING SUM(S.QTY) <> 0");
            dataItems.AppendLine("ORDER BY Percentage DESC");
            DataTable dataList = new DataTable();
            clsDBProcess.DBSelect(dataItems.ToString(), dataList, false, true);
            return dataList;
        }
        /// <summary>
        /// Takes the requested lock for a terminal: Both locks the table and then the check, and
        /// CheckNO or Table lock only that one. Any other lock type does nothing. A null table code
        /// falls back to "1000", the same default IsLock and UnLock use.
        /// </summary>
        internal static void Lock(string tabCode, string saledate, string checkNo, string posID, string empCode, OrdCommon.TableCheckLockType lockType)
        {
            if (tabCode == null)
                tabCode = "1000";
            CLS_COMMON cls = new CLS_COMMON();
            if (lockType == OrdCommon.TableCheckLockType.Both)
            {
                cls.FN_Lock(tabCode, posID);
                cls.FN_Lock(tabCode, saledate, checkNo, posID, empCode);
            }
            else if (lockType == OrdCommon.TableCheckLockType.CheckNO)
            {
                cls.FN_Lock(tabCode, saledate, checkNo, posID, empCode);
            }
            else if (lockType == OrdCommon.TableCheckLockType.Table)
            {
                cls.FN_Lock(tabCode, posID);
            }
        }
        /// <summary>
        /// Releases locks in the same pattern as Lock: Both frees the table and then the check. A
        /// null table code becomes "1000" so it matches a lock taken with the default.
        /// </summary>
        internal static void UnLock(string tabCode, string saledate, string checkNo, OrdCommon.TableCheckLockType lockType)
        {
            if (tabCode == null)
                tabCode = "1000";
            CLS_COMMON cls = new CLS_COMMON();
            if (lockType == OrdCommon.TableCheckLockType.Both)
            {
                cls.FN_Unlock(tabCode, false);
                cls.FN_Unlock(tabCode, saledate, checkNo, false);
            }
            else if (lockType == OrdCommon.TableCheckLockType.CheckNO)
            {
                cls.FN_Unlock(tabCode, saledate, checkNo, false);
            }
            else if (lockType == OrdCommon.TableCheckLockType.Table)
            {
                cls.FN_Unlock(tabCode, false);
            }
        }

        /// <summary>
        /// Counts payments per type over the date range. #JoinH keeps the headers that are not
        /// voided; a NULL SALETYPE counts as ''. #ExList holds the HDATE+HNO+CANCEL_SNO key of
        /// every payment row that cancels another row. The main query counts only rows that are not
        /// themselves cancellations and whose own key is not in #ExList. PAY_TYPE returns
        /// characters 3 to 5, e.g. PY101 becomes 101. Codes not listed in the CASE get a NULL
        /// Payment name.
        /// </summary>
        public static DataTable GetPayType(string datefrom, string dateto)
        {
            StringBuilder dataItems = new StringBuilder();
            dataItems.AppendLine("SELECT HDATE, HNO ");
            dataItems.AppendLine("INTO #JoinH FROM SALE_H  ");
            dataItems.AppendLine("WHERE HDATE BETWEEN '" + SqlText(datefrom) + "' and '" + SqlText(dateto) + "'");
            dataItems.AppendLine("AND ISNULL(SALETYPE,'') <> 'V'");

            dataItems.AppendLine("SELECT HDATE + HNO + CONVERT(VARCHAR, CANCEL_SNO) AS Reciept");
            dataItems.AppendLine("INTO #ExList FROM SALE_AC  ");
            dataItems.AppendLine("WHERE HDATE BETWEEN '" + SqlText(datefrom) + "' and '" + SqlText(dateto) + "'");

            dataItems.AppendLine("SELECT SUM(1) CNT,CASE WHEN PAY_TYPE='PY100' THEN 'Cash' WHEN PAY_TYPE='PY101' THEN 'Credit Card' WHEN PAY_TYPE='PY102' THEN 'Cheque' ");
            dataItems.AppendLine("WHEN PAY_TYPE='PY103' THEN 'Gift Card' WHEN PAY_TYPE='PY104' THEN 'House Account' WHEN PAY_TYPE='PY105' THEN 'Points'");
            dataItems.AppendLine("WHEN PAY_TYPE='PY107' THEN 'Charity Donation' END AS Payment, SUBSTRING(PAY_TYPE,3,3) PAY_TYPE");
            dataItems.AppendLine("FROM SALE_AC A ");
            dataItems.AppendLine("INNER JOIN #JoinH H ON A.HDATE = H.HDATE AND A.HNO = H.HNO ");
            dataItems.AppendLine("WHERE A.HDATE BETWEEN '" + SqlText(datefrom) + "' and '" + SqlText(dateto) + "'");
            dataItems.AppendLine("AND ISNULL(A.CANCEL_SNO, '0') = '0' ");
            // A NULL CANCEL_SNO makes the concatenated key NULL, and NOT IN against a list holding
            // a NULL matches no rows. The IS NOT NULL filter keeps that from emptying the whole
            // result.
            dataItems.AppendLine("AND A.HDATE + A.HNO + CONVERT(VARCHAR,A.SNO)  NOT IN (SELECT Reciept FROM #ExList WHERE Reciept IS NOT NULL)");
            dataItems.AppendLine("GROUP BY PAY_TYPE");
            DataTable dataList = new DataTable();
            clsDBProcess.DBSelect(dataItems.ToString(), dataList, false, true);
            return dataList;
        }

        /// <summary>
        /// Visible items of ITEMTYPE '2' with price, cost, unit and stock QTY from IV. QTY is NULL
        /// for items that have no IV row.
        /// </summary>
        public static DataTable GetInventoryItems()
        {
            StringBuilder dataItems = new StringBuilder();
            dataItems.AppendLine("SELECT I.ITEM_CODE,CATEGORY_CODE,NAME1,PRICE,COST,UNIT,IV.QTY");
            dataItems.AppendLine("FROM ITEM I");
            dataItems.AppendLine("LEFT JOIN IV ON IV.ITEM_CODE=I.ITEM_CODE");
            dataItems.AppendLine("WHERE ITEMTYPE='2' AND HIDE=0");
            DataTable dataList = new DataTable();
            clsDBProcess.DBSelect(dataItems.ToString(), dataList, false, true);
            return dataList;
        }

        public static bool TransferInvItems(string Date, List<InventoryItem> Items)
        {
            StringBuilder sql = new StringBuilder();
            var totalCost = Items.Sum(m => (decimal)m.Qty * m.UnitCost);
            sql.AppendLine("DECLARE @HNO CHAR(4)");
            sql.AppendLine(string.Format("SELECT @HNO = DBO.F_GETHNO_SAH('{0}', '{1}')", "90", clsUtil.str2datetime(Date).ToString("yyyyMMdd")));
            sql.AppendLine("INSERT INTO SAH (");
            sql.AppendLine($"  HTYPE");
            sql.AppendLine($", HDATE");
            sql.AppendLine($", HNO");
            sql.AppendLine($", AMT");
            sql.AppendLine($", REG_EMPCODE");
            sql.AppendLine($", REG_DATE");
            sql.AppendLine($") VALUES (");
            sql.AppendLine($"  '{"90"}' -- HTYPE");
            sql.AppendLine($", '{clsUtil.str2datetime(Date).ToString("yyyyMMdd")}' -- HDATE");
            sql.AppendLine($",  {"@HNO"}  -- HNO");
            sql.AppendLine($", '{totalCost}' -- AMT");
            // The registering employee is whoever clsUtil.getempno() reports, not a parameter.
            sql.AppendLine($", '{clsUtil.getempno()}' -- REG_EMPCODE");
            sql.AppendLine($",  {"GETDATE()"}  -- REG_DATE");
            sql.AppendLine($")");
            sql.AppendLine();
            int idx = 1;
            foreach (var item in Items)
            {
                sql.AppendLine("INSERT INTO SAD (");
                sql.AppendLine($"  HTYPE");
                sql.AppendLine($", HDATE");
                sql.AppendLine($", HNO");
                sql.AppendLine($", SNO");
                sql.AppendLine($", ITEM_CODE");
                sql.AppendLine($", QTY");
                sql.AppendLine($", PRICE");
                sql.AppendLine($", AMT");
                sql.AppendLine($") VALUES (");
                sql.AppendLine($"  '{"90"}' -- HTYPE");
                sql.AppendLine($", '{clsUtil.str2datetime(Date).ToString("yyyyMMdd")}' -- HDATE");
                sql.AppendLine($",  {"@HNO"}  -- HNO");
                // Line numbers start at 1 and follow the list order.
                sql.AppendLine($", '{idx}' -- SNO");
                sql.AppendLine($", '{SqlText(item.ItemCode)}' -- ITEM_CODE");
                sql.AppendLine($",  {item.Qty}  -- QTY");
                sql.AppendLine($", '{item.UnitCost}' -- PRICE");
                sql.AppendLine($", '{(decimal)item.Qty * item.UnitCost}' -- AMT");
                sql.AppendLine($")");
                sql.AppendLine();
                idx++;
            }
            return clsDBProcess.DBExec(sql.ToString(), true) == 0;
        }

        /// <summary>
        /// Packs the Log folder under the application directory into Log.zip with C1Zip, reads the
        /// archive into memory, deletes the file and returns its bytes. Any failure, such as a
        /// missing folder, returns null, and the zip file may then be left on disk.
        /// </summary>
        public static byte[] GetLog()
        {
            try
            {
                string zipName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log.zip");
                string folderName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
                var c1z = new C1ZipFile();
                c1z.Create(zipName);
                c1z.Entries.AddFolder(folderName);
                var fileBytes = File.ReadAllBytes(zipName);
                if (File.Exists(zipName))
                    File.Delete(zipName);
                return fileBytes;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Reports one status per (sale date, check number) pair, in input order. A pair already
        /// settled in SALE_H (CHECK_LINK = date + check) reports OrderConfirmLocal with the sale's
        /// REG_DATE. Otherwise the ORDER_RECEIVED status and LASTDATE are used. The stored status
        /// is kept only while the order is still in ORDER_H; without the order, Error stays Error
        /// and anything else becomes OrderNotExist. An exception appends a single (null, "") entry,
        /// and no later pairs are processed.
        /// </summary>
        public static List<KeyValuePair<OrderSenderStatusEnum?, string>> GetOrderStatus(List<KeyValuePair<string, string>> orderIdienty)
        {
            List<KeyValuePair<OrderSenderStatusEnum?, string>> result = new List<KeyValuePair<OrderSenderStatusEnum?, string>>();
            try
            {
                foreach (KeyValuePair<string, string> keyValuePair in orderIdienty)
                {
                    ArrayList dataList = new ArrayList();
                    string saleDate = keyValuePair.Key.ToString();
                    string checkNo = keyValuePair.Value.ToString();
                    // The single-value overload returns the first column as a string. An empty
                    // result is treated below as no received record.
                    string status = clsDBProcess.DBSelect($"SELECT STATUS FROM ORDER_RECEIVED WHERE SALEDATE = '{SqlText(saleDate)}' AND CHECK_NO = '{SqlText(checkNo)}'", true);
                    StringBuilder sql = new StringBuilder();
                    sql.AppendLine("DECLARE @SALEDATE VARCHAR(8)");
                    sql.AppendLine("DECLARE @CHECK_NO VARCHAR(5)");
                    sql.AppendLine("DECLARE @ORDER_EXIST CHAR(1)");
                    sql.AppendLine("DECLARE @SALE_EXIST CHAR(1)");
                    sql.AppendLine("SELECT @SALEDATE = '" + SqlText(saleDate) + "'");
                    sql.AppendLine("SELECT @CHECK_NO = '" + SqlText(checkNo) + "'");
                    sql.AppendLine("IF (SELECT COUNT(*) FROM ORDER_H WHERE SALEDATE = @SALEDATE AND CHECK_NO = @CHECK_NO) > 0");
                    sql.AppendLine("	SELECT @ORDER_EXIST = 1;");
                    sql.AppendLine("ELSE");
                    sql.AppendLine("	SELECT @ORDER_EXIST = 0;");
                    sql.AppendLine("IF (SELECT COUNT(*) FROM SALE_H WHERE CHECK_LINK = @SALEDATE + @CHECK_NO) > 0");
                    sql.AppendLine("	SELECT @SALE_EXIST = 1;");
                    sql.AppendLine("ELSE");
                    sql.AppendLine("	SELECT @SALE_EXIST = 0;");
                    sql.AppendLine("SELECT @ORDER_EXIST AS OrderExist,  @SALE_EXIST AS SaleExist");
                    clsDBProcess.DBSelect(sql.ToString(), dataList, true);
                    // The batch returns both flags as "0" or "1" in one row; anything other than
                    // "0" counts as true.
                    string[] orderSaleExitStatus = dataList[0] as string[];
                    bool orderExist = (orderSaleExitStatus[0] == "0") ? false : true;
                    bool saleExit = (orderSaleExitStatus[1] == "0") ? false : true;
                    if (saleExit)
                    {
                        string reply = RegistrationHelpers.Util.DateTimeToString(DateTime.Parse(clsDBProcess.DBSelect($"SELECT REG_DATE FROM SALE_H WHERE CHECK_LINK = '{SqlText(saleDate + checkNo)}'", true)));
                        result.Add(new KeyValuePair<OrderSenderStatusEnum?, string>(OrderSenderStatusEnum.OrderConfirmLocal, reply));
                        continue;
                    }
                    if (!string.IsNullOrEmpty(status))
                    {
                        string reply = RegistrationHelpers.Util.DateTimeToString(DateTime.Parse(clsDBProcess.DBSelect($"SELECT LASTDATE FROM ORDER_RECEIVED WHERE SALEDATE = '{SqlText(saleDate)}' AND CHECK_NO = '{SqlText(checkNo)}'", true)));
                        // STATUS is stored as the enum's integer value; int.Parse throws on
                        // anything else, which ends the loop through the catch.
                        OrderSenderStatusEnum orderState = (OrderSenderStatusEnum)int.Parse(status);
                        if (orderExist)
                        {
                            result.Add(new KeyValuePair<OrderSenderStatusEnum?, string>(orderState, reply));
                            continue;
                        }
                        else if (orderState == OrderSenderStatusEnum.Error)
                        {
                            result.Add(new KeyValuePair<OrderSenderStatusEnum?, string>(OrderSenderStatusEnum.Error, reply));
                        }
                        else
                        {
                            result.Add(new KeyValuePair<OrderSenderStatusEnum?, string>(OrderSenderStatusEnum.OrderNotExist, reply));
                        }
                    }
                    else
                    {
                        // With no ORDER_RECEIVED record, the pair is reported as OrderNotExist
                        // with an empty time, whether or not an ORDER_H row exists.
                        result.Add(new KeyValuePair<OrderSenderStatusEnum?, string>(OrderSenderStatusEnum.OrderNotExist, ""));
                    }
                }
            }
            catch
            {
                result.Add(new KeyValuePair<OrderSenderStatusEnum?, string>(null, ""));
            }

            return result;
        }

        /// <summary>
        /// Launches "Update Manager.exe" from the application directory with -A, without waiting
        /// for it, and then ends this process with exit code 0. If Start throws, the exception
        /// propagates and Exit is not reached.
        /// </summary>
        public static void AutoUpdate()
        {
            Process p = new Process();
            p.StartInfo = new ProcessStartInfo()
            {
                FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Update Manager.exe"),
                Arguments = "-A"
            };
            p.Start();
            Environment.Exit(0);
        }
    }
}
