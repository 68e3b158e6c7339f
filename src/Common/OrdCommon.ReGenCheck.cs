/*
 * Reprints a stored sale's check, builds kitchen void tickets for an order or a closed sale, and
 * supplies small helpers for gift card print lines, blank table info, tip lookup and surcharge.
 * ReGenCheck runs one batched query into a DataSet, fills a TABLEINFO from the header row plus
 * gift card and point lookups, then passes both to Direct_MakeEachCheck once per configured copy.
 * MakeAllVOID and MakeAllVOID_SALE load this POS's kitchen printer units into three SortedLists
 * keyed by bas_pt, query the void rows, and hand everything to MakeKitchenContent. Literal values
 * built into query strings go through QuoteSqlValue first. StartCalcSurcharge writes the shared
 * m_tinfo and adjusts the caller's totals by reference.
 */
using System;
using System.Collections;
using System.Data;
using ZENMETOR.Util;
using Models;
using Models.Enum;
using PrintXP.POSPrinter;
using System.Data.SqlClient;
using System.Text;

namespace POPsAPI.Common
{
    public partial class OrdCommon
    {
        /// <summary>
        /// Returns a one-item list holding "CHECK" and prints through Direct_MakeEachCheck as a
        /// side effect, or returns null when the batched query fails, so callers must handle null.
        /// _hdate and _hno pick the SALE_H row and its detail rows.
        /// </summary>
        private ArrayList ReGenCheck(string _hdate, string _hno, string _type, PAYINFO _payinfo, bool tip_adj, PrintTypeEnum _enmPrintType, OrdCommon.PrintTarget _enmPrintTarget)
        {
            ArrayList arrayLists = new ArrayList();
            arrayLists.Add("CHECK");
            // Sets the copy count from the CF120 value at index 3; an empty or zero value gives 1
            // copy, so "" -> 1, "0" -> 1 and "3" -> 3. A non-numeric value makes Convert.ToInt32
            // throw a FormatException, and nothing here catches it.
            int num = (string.IsNullOrEmpty(clsConfig.codevals("CF120", 3)) || Convert.ToInt32(clsConfig.codevals("CF120", 3)) == 0 ? 1 : Convert.ToInt32(clsConfig.codevals("CF120", 3)));
            // Only for a CARD payment that carries a card number does the count come from index 5
            // instead. An empty value gives 2, and a value of "0" stays 0, so the print loop below
            // runs no times.
            if (_type.ToUpper() == "CARD" && !string.IsNullOrEmpty(_payinfo.strcardno))
            {
                num = (string.IsNullOrEmpty(clsConfig.codevals("CF120", 5)) ? 2 : Convert.ToInt32(clsConfig.codevals("CF120", 5)));
            }
            DataSet dataSet = new DataSet();
            string str = string.Empty;
            // The CF124 value at index 7 picks whose name goes on the check: "1" uses the server's
            // employee code, anything else uses the registering employee's code.
            str = (!(clsConfig.codevals("CF124", 7) == "1") ? "OH.REG_EMPCODE" : "OH.SERVER_EMPCODE");
            StringBuilder stringBuilder = new StringBuilder();
            // One command holds five SELECTs, so the DataSet receives Tables[0] the header, [1]
            // top-level lines (LNO = 0), [2] size names, [3] sub-lines (LNO not 0) and [4]
            // modifiers. Direct_MakeEachCheck reads these by position, so their order must not
            // change.
            stringBuilder.AppendLine("SELECT dbo.F_GETEMPNAME(" + str + ") AS EMPNAME,");
            // CHECK_LINK is split by position: for a 13-character link "AAAAAAAABBBBB", SALEDATE
            // is "AAAAAAAA" and CHECK_NO is "BBBBB".
            stringBuilder.AppendLine("LEFT(OH.CHECK_LINK,8) AS SALEDATE , RIGHT(OH.CHECK_LINK,5) AS CHECK_NO");
            stringBuilder.AppendLine(", dbo.F_GETTABLENAME(OH.TAB_CODE) AS TABLENAME ");
            stringBuilder.AppendLine(", (OH.AMT-OH.DC_AMT) AS SUBTOTAL,(TAX1+TAX2+TAX3) AS TAX ");
            stringBuilder.AppendLine(", (TAMT) AS TOTALDUE, SDC.BAS_DC, SDC.DC_AMT, OH.BUSI_TYPE ");
            stringBuilder.AppendLine(", OH.TIP_AMT , OH.SURCHARGE, OH.DEL_CHARGE, OH.DEL_CHARGE_TAX, OH.SURCHARGE_TAX, OH.REG_DATE, OH.CAR_NUMBER, OH.Coupon ");
            stringBuilder.AppendLine("FROM SALE_H OH ");
            // SALE_DID = '0' picks the check-level discount row. The LEFT join keeps the header
            // when no discount exists, and BAS_DC and DC_AMT are then null.
            stringBuilder.AppendLine("LEFT OUTER JOIN SALE_DC SDC ON SDC.HDATE = OH.HDATE ");
            stringBuilder.AppendLine("AND SDC.HNO = OH.HNO AND SDC.SALE_DID = '0' ");
            stringBuilder.AppendLine("WHERE OH.HDATE = @hdate AND OH.HNO = @hno");
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("SELECT OD.QTY, NAME1, ITEM.NAME2, OD.SPRICE AS PRICE, LNO");
            stringBuilder.AppendLine(", SDC.DC_AMT, BD.NAME, BD.FILED1, BD.FILED2, OD.SNO, ITEM.WEIGHTCHK, OD.SPRICE - OD.PRICE AS MPRICE, OD.IsEntertainer ");
            stringBuilder.AppendLine("FROM SALE_D OD ");
            stringBuilder.AppendLine("JOIN ITEM ON OD.ITEM_SUBMENU = ITEM.ITEM_CODE ");
            // Line-level discounts match on SNO. BAS_D is found by splitting BAS_DC into a
            // 2-character header code and a 3-character detail code.
            stringBuilder.AppendLine("LEFT OUTER JOIN SALE_DC SDC ON OD.HDATE = SDC.HDATE AND OD.HNO = SDC.HNO AND SDC.SALE_DID = OD.SNO");
            stringBuilder.AppendLine("LEFT OUTER JOIN BAS_D BD ON BD.BASH_CODE = LEFT(SDC.BAS_DC, 2) AND BD.BASD_CODE = RIGHT(SDC.BAS_DC, 3)");
            stringBuilder.AppendLine("WHERE OD.HDATE = @hdate AND OD.HNO = @hno AND LNO = 0");
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("SELECT OD.HDATE, OD.HNO, OD.SNO, OD.LNO, BD.NAME AS NAME ");
            stringBuilder.AppendLine("FROM SALE_D OD");
            stringBuilder.AppendLine("JOIN ITEM_SIZE MS ON OD.ITEM_CODE = MS.ItemCode AND MS.SizeCode=OD.ItemSize");
            // The size name is found by matching ItemSize against BASH_CODE concatenated with the
            // text of BASD_CODE.
            stringBuilder.AppendLine("JOIN BAS_D BD ON OD.ItemSize = BD.BASH_CODE + CONVERT(VARCHAR, BD.BASD_CODE)");
            stringBuilder.AppendLine("WHERE OD.HDATE = @hdate AND OD.HNO = @hno");
            stringBuilder.AppendLine("ORDER BY OD.LNO");
            stringBuilder.AppendLine("SELECT OD.QTY,NAME1,ITEM.NAME2,OD.PRICE,LNO,OD.SNO  FROM SALE_D OD ");
            stringBuilder.AppendLine("JOIN ITEM ON OD.ITEM_SUBMENU = ITEM.ITEM_CODE ");
            stringBuilder.AppendLine("WHERE HDATE = @hdate AND HNO = @hno AND NOT(LNO = 0) ");
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("SELECT OM.HDATE,OM.HNO,OM.SNO, OM.LNO");
            // Each modifier name is prefixed with its BAS_D name and " - ". The code pair
            // 9999/999999 takes its text from the row's own MODIFIER_ENTITY_UNAME rather than from
            // MODIFIER_ENTITY.
            stringBuilder.AppendLine(", BD.NAME + ' - ' +  CASE WHEN OM.MODIFIER_HCODE = '9999' AND OM.MODIFIER_ECODE = '999999' THEN OM.MODIFIER_ENTITY_UNAME ELSE MODE.NAME END  AS NAME");
            stringBuilder.AppendLine("FROM SALE_M OM ");
            stringBuilder.AppendLine("JOIN MODIFIER_ENTITY MODE ON OM.MODIFIER_ECODE = MODE.MODIFIER_ECODE ");
            stringBuilder.AppendLine("JOIN ITEM ON MODE.ITEM_CODE = ITEM.ITEM_CODE ");
            stringBuilder.AppendLine("JOIN BAS_D BD ");
            stringBuilder.AppendLine("ON OM.ADDITIONAL_CODE = BD.BASH_CODE + CONVERT(VARCHAR(4), BD.BASD_CODE) ");
            stringBuilder.AppendLine("WHERE OM.HDATE = @hdate AND OM.HNO = @hno ");
            stringBuilder.AppendLine("ORDER BY OM.TNO ");
            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.Parameters.AddWithValue("@hdate", SqlDbType.Char).Value = _hdate;
            sqlCommand.Parameters.AddWithValue("@hno", SqlDbType.Char).Value = _hno;
            sqlCommand.CommandText = stringBuilder.ToString();
            // A non-zero result from DBSelect means the query failed. The method then logs and
            // returns null before anything is printed.
            if (clsDBProcess.DBSelect(sqlCommand, dataSet, true) != 0)
            {
                clsUtil.writeerrlog("Error");
                return null;
            }
            // Starts from blank strings and zero amounts, so a field that the block below never
            // reaches still holds a usable value.
            POPs.TABLEINFO tABLEINFO = TableInfo_Init();
            // Any exception while reading results, such as a missing header row making Rows[0]
            // throw, is caught with no logging. Printing then goes ahead with whatever fields were
            // set before the failure.
            try
            {
                tABLEINFO.dcall = clsUtil.str2float(dataSet.Tables[0].Rows[0]["DC_AMT"].ToString());
                tABLEINFO.dcprice = 0;
                tABLEINFO.dc_ratebas = dataSet.Tables[0].Rows[0]["BAS_DC"].ToString();
                // Tax adds the three item taxes to the surcharge and delivery taxes; for example
                // 1.20 + 0.10 + 0.05 gives 1.35.
                tABLEINFO.Tax = clsUtil.str2float(dataSet.Tables[0].Rows[0]["TAX"].ToString()) + clsUtil.str2float(dataSet.Tables[0].Rows[0]["SURCHARGE_TAX"].ToString()) + clsUtil.str2float(dataSet.Tables[0].Rows[0]["DEL_CHARGE_TAX"].ToString());
                tABLEINFO.TotalAmount = clsUtil.str2float(dataSet.Tables[0].Rows[0]["TOTALDUE"].ToString());
                tABLEINFO.SubTotal = clsUtil.str2float(dataSet.Tables[0].Rows[0]["SUBTOTAL"].ToString());
                tABLEINFO.TipAmt = clsUtil.str2float(dataSet.Tables[0].Rows[0]["TIP_AMT"].ToString());
                tABLEINFO.EmpName = dataSet.Tables[0].Rows[0]["EMPNAME"].ToString();
                tABLEINFO.saledate = dataSet.Tables[0].Rows[0]["SALEDATE"].ToString();
                tABLEINFO.check_num = dataSet.Tables[0].Rows[0]["CHECK_NO"].ToString();
                tABLEINFO.tablename = dataSet.Tables[0].Rows[0]["TABLENAME"].ToString();
                tABLEINFO.strprocess = dataSet.Tables[0].Rows[0]["BUSI_TYPE"].ToString();
                tABLEINFO.dSurcharge = clsUtil.str2float(dataSet.Tables[0].Rows[0]["SURCHARGE"].ToString());
                tABLEINFO.dDelCharge = clsUtil.str2float(dataSet.Tables[0].Rows[0]["DEL_CHARGE"].ToString());
                #region Gift_Modify_Start
                // Links credit log entries to this sale by comparing SALE_ID with HDATE and HNO
                // joined together. Only the first returned row is used below.
                string strgiftInfo = " SELECT C.CREDIT_NO, L.AMT AS IS_AMT, C.IS_AMT - C.US_AMT AS RAMT, L.SALE_TYPE " + Environment.NewLine +
                                        " FROM CREDIT C " + Environment.NewLine +
                                        " LEFT JOIN CREDIT_LOG L ON L.CREDIT_NO = C.CREDIT_NO " + Environment.NewLine +
                                        " LEFT JOIN SALE_H H ON H.HDATE + H.HNO = L.SALE_ID " + Environment.NewLine +
                                        " WHERE H.HDATE = '" + QuoteSqlValue(_hdate) + "' AND H.HNO = '" + QuoteSqlValue(_hno) + "'";

                DataTable DTgiftInfo = new DataTable();
                if (clsDBProcess.DBSelect(strgiftInfo.ToString(), DTgiftInfo, true, true) == 0 && DTgiftInfo.Rows.Count > 0)
                {
                    tABLEINFO.GiftCardNo = DTgiftInfo.Rows[0]["CREDIT_NO"].ToString();
                    // SALE_TYPE "1" fills the logged amount and the remaining balance (IS_AMT
                    // minus US_AMT) and sets GiftSaletype. Any other type shows only the balance,
                    // with GiftReAMT set to 0.
                    if (DTgiftInfo.Rows[0]["SALE_TYPE"].ToString() == "1")
                    {
                        tABLEINFO.GiftReAMT = clsUtil.str2float(DTgiftInfo.Rows[0]["IS_AMT"].ToString());
                        tABLEINFO.GiftBalance = clsUtil.str2float(DTgiftInfo.Rows[0]["RAMT"].ToString());
                        tABLEINFO.GiftSaletype = true;
                    }
                    else
                    {
                        tABLEINFO.GiftReAMT = 0;
                        tABLEINFO.GiftBalance = clsUtil.str2float(DTgiftInfo.Rows[0]["RAMT"].ToString());
                        tABLEINFO.GiftSaletype = false;
                    }
                }
                #endregion
                // Only the POINT payment type adds anything here; every other type leaves the
                // point fields at their defaults.
                switch (_type)
                {
                    case "POINT":
                        {
                            // The remaining points are addpoint minus usepoint. The customer's
                            // name is stored in PointCustCode, and both fields are set only when
                            // the balance query returns text.
                            string strbala = clsDBProcess.DBSelect("select (addpoint - usepoint) from customer where customer_code = '" + QuoteSqlValue(_payinfo.strcustomercode) + "'", true);
                            string strCustName = clsDBProcess.DBSelect("SELECT dbo.F_GETCUSTOMERNAME('" + QuoteSqlValue(_payinfo.strcustomercode) + "')", true);
                            if (!string.IsNullOrEmpty(strbala))
                            {
                                tABLEINFO.RemainPoint = clsUtil.str2float(strbala);
                                tABLEINFO.PointCustCode = strCustName;
                            }
                            break;
                        }
                }

                DTgiftInfo.Dispose();
            }
            catch
            {
            }
            // Prints one check per counted copy. The driver for the port configured under R00 is
            // checked on every pass, so a missing driver skips that copy without any message.
            for (int i = 0; i < num; i++)
            {
                // A plain reprint passes the "Reprint" label to Direct_MakeEachCheck. A tip
                // adjustment passes an empty label; otherwise both branches pass the same
                // arguments.
                if (!tip_adj)
                {
                   if (DocumentPrinter.CheckPrintDriver(clsConfig.GetPORT("R00")))
                    {
                        Direct_MakeEachCheck(tABLEINFO, dataSet, _payinfo, _type, "Reprint", tip_adj, _enmPrintType, _enmPrintTarget);
                    }
                }
                else
                {
                    if (DocumentPrinter.CheckPrintDriver(clsConfig.GetPORT("R00")))
                    {
                        Direct_MakeEachCheck(tABLEINFO, dataSet, _payinfo, _type, "", tip_adj, _enmPrintType, _enmPrintTarget);
                    }
                }
            }
            dataSet.Dispose();
            return arrayLists;
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside a quoted SQL literal; for example
        /// O'Neil becomes O''Neil. A null input returns null, and concatenating null into a string
        /// adds nothing.
        /// </summary>
        private static string QuoteSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Formats a check number for display. When the trimmed text has 13 characters,
        /// "AAAAAAAABBBBB" becomes "AAAAAAAA-BBBBB"; any other length splits after 2 characters and
        /// keeps 3 more, so "12345" becomes "12-345".
        /// </summary>
        public string MaskCheckNo(string _check_no)
        {
            if (string.IsNullOrEmpty(_check_no))
            {
                return "";
            }

            if (_check_no.Trim().Length == 13)
            {
                return _check_no.Substring(0, 8) + "-" + _check_no.Substring(8, 5);
            }
            else
            {
                // Substring works on the untrimmed text, so an input shorter than 5 characters
                // throws ArgumentOutOfRangeException.
                return _check_no.Substring(0, 2) + "-" + _check_no.Substring(2, 3);
            }
        }

        /// <summary>
        /// Builds the kitchen void content for an open order, identified by sale date and check
        /// number. It returns MakeKitchenContent's result, or an empty SortedList when the void
        /// query fails.
        /// </summary>
        public SortedList MakeAllVOID(string _saledate, string check_no)
        {
            SortedList Kitchens = new SortedList();
            SortedList ToBeKichens = new SortedList();
            SortedList basePort = new SortedList();
            SortedList baseName = new SortedList();
            SortedList basePosmodel = new SortedList();
            ArrayList _arrList = new ArrayList();
            // The display type comes from the CF122 value at index 6 and is only passed through to
            // MakeKitchenContent.
            int dtype = Convert.ToInt32(clsConfig.codevals("CF122", 6));
            string _tblname = clsDBProcess.DBSelect("select dbo.F_GETTABLENAME(tab_code) from order_h " + Environment.NewLine +
                                                    "where saledate = '" + QuoteSqlValue(_saledate) + "' and check_no = '" + QuoteSqlValue(check_no) + "'", true);
            // LIKE 'K__' matches unit types of exactly three characters that start with K, and
            // only units registered to this POS are read.
            clsDBProcess.DBSelect("select bas_pt,port,name,posmodel from posunit " + Environment.NewLine +
                                  "where pos_id = '" + QuoteSqlValue(clsUtil.getposid()) + "'" + Environment.NewLine +
                                  "and (unittype like 'K__') ", _arrList, true);

            // Each row is read as bas_pt, port, name, posmodel, and all three lists are keyed by
            // bas_pt. If two units share a bas_pt, SortedList.Add throws an ArgumentException.
            foreach (string[] _kitchen in _arrList)
            {
                basePort.Add(_kitchen[0], _kitchen[1]);
                baseName.Add(_kitchen[0], _kitchen[2]);
                basePosmodel.Add(_kitchen[0], _kitchen[3]);
            }
            // Empties the list so the same ArrayList can receive the void rows below.
            _arrList.Clear();

            System.Data.SqlClient.SqlCommand _sql = new System.Data.SqlClient.SqlCommand();

            // When the CF122 value at index 10 is "1", the grouped query is used; any other value
            // uses the plain query that follows.
            if (clsConfig.codevals("CF122", 10) == "1")
            {
                #region 프린터 분리 조회 및 주방 출력
                StringBuilder _query = new StringBuilder();
                _query.AppendLine("SELECT * ");
                // The first part keeps each port/SNO/LNO key that occurs more than once (with LNO
                // > -1) as separate rows, with TNO raised by 1. The second part keeps
                // single-occurrence weighed items (WEIGHTCHK '1') as they are. The third part
                // merges all other single-occurrence rows that share port, name, memo, sub port,
                // sub name and price. For example, two such rows with qty 1 and qty 2 become one
                // row with qty 3 and the larger SNO, LNO and TNO.
                _query.AppendLine("FROM (	SELECT PORT, A.QTY, NAME, A.SNO, A.LNO, MEMO, TNO+1 AS TNO, WEIGHTCHK, SUB_PORT, SUB_NAME, PRICE ");
                _query.AppendLine("		FROM dbo.F_KITCHENVOID(@saledate, @check_no, @posid) A ");
                _query.AppendLine(" 		INNER JOIN ORDER_D OD ON OD.SALEDATE = @saledate and OD.CHECK_NO = @check_no and OD.SNO = A.SNO AND OD.LNO = A.LNO");
                _query.AppendLine("		WHERE EXISTS (SELECT PORT, SNO, LNO ");
                _query.AppendLine("					  FROM dbo.F_KITCHENVOID(@saledate, @check_no, @posid) B ");
                _query.AppendLine("					  WHERE A.PORT = B.PORT AND A.SNO = B.SNO AND A.LNO = B.LNO AND A.LNO > -1 ");
                _query.AppendLine("					  GROUP BY PORT, SNO, LNO ");
                _query.AppendLine("					  HAVING COUNT(*) > 1) ");
                _query.AppendLine("");
                _query.AppendLine("		UNION ALL");
                _query.AppendLine("		SELECT PORT, A.QTY, NAME, A.SNO, A.LNO, MEMO, TNO, WEIGHTCHK, SUB_PORT, SUB_NAME, PRICE");
                _query.AppendLine("		FROM dbo.F_KITCHENVOID(@saledate, @check_no, @posid) A ");
                _query.AppendLine(" 		INNER JOIN ORDER_D OD ON OD.SALEDATE = @saledate and OD.CHECK_NO = @check_no and OD.SNO = A.SNO AND OD.LNO = A.LNO");
                _query.AppendLine("		WHERE EXISTS (SELECT PORT, SNO, LNO ");
                _query.AppendLine("					  FROM dbo.F_KITCHENVOID(@saledate, @check_no, @posid) B ");
                _query.AppendLine("					  WHERE A.PORT = B.PORT AND A.SNO = B.SNO AND A.LNO = B.LNO ");
                _query.AppendLine("					  GROUP BY PORT, SNO, LNO ");
                _query.AppendLine("					  HAVING COUNT(*) = 1) ");
                _query.AppendLine("		AND WEIGHTCHK = '1' ");
                _query.AppendLine("");
                _query.AppendLine("		UNION ALL ");
                _query.AppendLine("		SELECT PORT, SUM(A.QTY), NAME, MAX(A.SNO), MAX(A.LNO), MEMO, MAX(TNO), MAX(WEIGHTCHK), SUB_PORT, SUB_NAME , PRICE ");
                _query.AppendLine("		FROM dbo.F_KITCHENVOID(@saledate, @check_no, @posid) A ");
                _query.AppendLine(" 		INNER JOIN ORDER_D OD ON OD.SALEDATE = @saledate and OD.CHECK_NO = @check_no and OD.SNO = A.SNO AND OD.LNO = A.LNO");
                _query.AppendLine("		WHERE EXISTS (SELECT PORT, SNO, LNO ");
                _query.AppendLine("					  FROM dbo.F_KITCHENVOID(@saledate, @check_no, @posid) B ");
                _query.AppendLine("					  WHERE A.PORT = B.PORT AND A.SNO = B.SNO AND A.LNO = B.LNO ");
                _query.AppendLine("					  GROUP BY PORT, SNO, LNO");
                _query.AppendLine("					  HAVING COUNT(*) = 1)");
                _query.AppendLine("		AND WEIGHTCHK <> '1' ");
                _query.AppendLine("		GROUP BY PORT, NAME, MEMO, SUB_PORT, SUB_NAME, PRICE) A ");
                _query.AppendLine("ORDER BY PORT, SNO, LNO, MEMO, TNO ");

                _sql.Parameters.AddWithValue("@saledate", SqlDbType.Char).Value = _saledate;
                _sql.Parameters.AddWithValue("@check_no", SqlDbType.Char).Value = check_no;
                _sql.Parameters.AddWithValue("@posid", SqlDbType.Char).Value = clsUtil.getposid();
                _sql.CommandText = _query.ToString();
                // On success the rows go straight to MakeKitchenContent. On failure control falls
                // through and the empty ToBeKichens list is returned.
                if (clsDBProcess.DBSelect(_sql, _arrList) == 0)
                {
                    return MakeKitchenContent(_arrList, basePort, baseName, basePosmodel, Kitchens, dtype, _tblname, _saledate, check_no, true, "", false);
                }
                #endregion 
            }
            else  //프린터 분리 사용X
            {
                #region 프린터 분리 사용X 조회 및 주방 출력
                StringBuilder _query = new StringBuilder();
                _query.AppendLine("SELECT PORT, QTY, NAME, SNO, LNO, MEMO, TNO, WEIGHTCHK, SUB_PORT, SUB_NAME ");
                _query.AppendLine("FROM dbo.F_KITCHENVOID(@saledate, @check_no, @posid) ");
                _query.AppendLine("ORDER BY PORT, SNO, LNO, MEMO, TNO");
                _query.AppendLine("");

                _sql.Parameters.AddWithValue("@saledate", SqlDbType.Char).Value = _saledate;
                _sql.Parameters.AddWithValue("@check_no", SqlDbType.Char).Value = check_no;
                _sql.Parameters.AddWithValue("@posid", SqlDbType.Char).Value = clsUtil.getposid();
                _sql.CommandText = _query.ToString();
                if (clsDBProcess.DBSelect(_sql, _arrList) == 0)
                {
                    return MakeKitchenContent(_arrList, basePort, baseName, basePosmodel, Kitchens, dtype, _tblname, _saledate, check_no, true, "", false);
                }
                #endregion
            }
  
            return ToBeKichens;
        }

        /// <summary>
        /// Does the same work as MakeAllVOID for a closed sale found by hdate and hno. The sale
        /// date and check number that MakeKitchenContent needs are first derived from the sale
        /// header.
        /// </summary>
        public SortedList MakeAllVOID_SALE(string _hdate, string _hno)
        {
            SortedList Kitchens = new SortedList();
            SortedList ToBeKichens = new SortedList();
            SortedList basePort = new SortedList();
            SortedList baseName = new SortedList();
            SortedList basePosmodel = new SortedList();
            ArrayList _arrList = new ArrayList();
            int dtype = Convert.ToInt32(clsConfig.codevals("CF122", 6));

            string SaleDate = "", CheckNo = "", _tblname = "";

            DataTable DTtable = new DataTable();
            clsDBProcess.DBSelect("select dbo.F_GETTABLENAME(tab_code), check_link  from sale_h " + Environment.NewLine +
                                 "where hdate = '" + QuoteSqlValue(_hdate) + "' and hno = '" + QuoteSqlValue(_hno) + "'", DTtable, true, true);
            // If several rows come back, the last one wins; with no rows, all three values stay
            // "". CHECK_LINK's first 8 characters become SaleDate and the rest becomes CheckNo. A
            // link shorter than 8 characters makes Substring throw, and nothing here catches it.
            foreach (DataRow DR in DTtable.Rows)
            {
                _tblname = DR[0].ToString();
                SaleDate = DR[1].ToString().Substring(0, 8);
                CheckNo = DR[1].ToString().Substring(8);
            }


            clsDBProcess.DBSelect("select bas_pt,port,name,posmodel from posunit " + Environment.NewLine +
                                  "where pos_id = '" + QuoteSqlValue(clsUtil.getposid()) + "'" + Environment.NewLine +
                                  "and (unittype like 'K__') ", _arrList, true);
            foreach (string[] _kitchen in _arrList)
            {
                basePort.Add(_kitchen[0], _kitchen[1]);
                baseName.Add(_kitchen[0], _kitchen[2]);
                basePosmodel.Add(_kitchen[0], _kitchen[3]);
            }
            _arrList.Clear();

            System.Data.SqlClient.SqlCommand _sql = new System.Data.SqlClient.SqlCommand();
            if (clsConfig.codevals("CF122", 10) == "1")
            {
                #region 프린터 분리 조회 및 주방 출력
                StringBuilder _query = new StringBuilder();
                _query.AppendLine("SELECT * ");
                // Uses the same three-part grouping as MakeAllVOID, read from F_KITCHENVOID_SALE.
                // There is no ORDER_D join and no PRICE column, so merged rows are grouped without
                // regard to price.
                _query.AppendLine("FROM (	SELECT PORT, QTY, NAME, SNO, LNO, MEMO, TNO+1 AS TNO, WEIGHTCHK, SUB_PORT, SUB_NAME ");
                _query.AppendLine("		FROM dbo.F_KITCHENVOID_SALE(@hdate, @hno, @posid) A ");
                _query.AppendLine("		WHERE EXISTS (SELECT PORT, SNO, LNO ");
                _query.AppendLine("					  FROM dbo.F_KITCHENVOID_SALE(@hdate, @hno, @posid) B ");
                _query.AppendLine("					  WHERE A.PORT = B.PORT AND A.SNO = B.SNO AND A.LNO = B.LNO AND A.LNO > -1 ");
                _query.AppendLine("					  GROUP BY PORT, SNO, LNO ");
                _query.AppendLine("					  HAVING COUNT(*) > 1) ");
                _query.AppendLine("");
                _query.AppendLine("		UNION ALL");
                _query.AppendLine("		SELECT PORT, QTY, NAME, SNO, LNO, MEMO, TNO, WEIGHTCHK, SUB_PORT, SUB_NAME");
                _query.AppendLine("		FROM dbo.F_KITCHENVOID_SALE(@hdate, @hno, @posid) A ");
                _query.AppendLine("		WHERE EXISTS (SELECT PORT, SNO, LNO ");
                _query.AppendLine("					  FROM dbo.F_KITCHENVOID_SALE(@hdate, @hno, @posid) B ");
                _query.AppendLine("					  WHERE A.PORT = B.PORT AND A.SNO = B.SNO AND A.LNO = B.LNO ");
                _query.AppendLine("					  GROUP BY PORT, SNO, LNO ");
                _query.AppendLine("					  HAVING COUNT(*) = 1) ");
                _query.AppendLine("		AND WEIGHTCHK = '1' ");
                _query.AppendLine("");
                _query.AppendLine("		UNION ALL ");
                _query.AppendLine("		SELECT PORT, SUM(QTY), NAME, MAX(SNO), MAX(LNO), MEMO, MAX(TNO), MAX(WEIGHTCHK), SUB_PORT, SUB_NAME ");
                _query.AppendLine("		FROM dbo.F_KITCHENVOID_SALE(@hdate, @hno, @posid) A ");
                _query.AppendLine("		WHERE EXISTS (SELECT PORT, SNO, LNO ");
                _query.AppendLine("					  FROM dbo.F_KITCHENVOID_SALE(@hdate, @hno, @posid) B ");
                _query.AppendLine("					  WHERE A.PORT = B.PORT AND A.SNO = B.SNO AND A.LNO = B.LNO ");
                _query.AppendLine("					  GROUP BY PORT, SNO, LNO");
                _query.AppendLine("					  HAVING COUNT(*) = 1)");
                _query.AppendLine("		AND WEIGHTCHK <> '1' ");
                _query.AppendLine("		GROUP BY PORT, NAME, MEMO, SUB_PORT, SUB_NAME) A ");
                _query.AppendLine("ORDER BY PORT, SNO, LNO, MEMO, TNO ");

                _sql.Parameters.AddWithValue("@hdate", SqlDbType.Char).Value = _hdate;
                _sql.Parameters.AddWithValue("@hno", SqlDbType.Char).Value = _hno;
                _sql.Parameters.AddWithValue("@posid", SqlDbType.Char).Value = clsUtil.getposid();
                _sql.CommandText = _query.ToString();
                if (clsDBProcess.DBSelect(_sql, _arrList) == 0)
                {
                    return MakeKitchenContent(_arrList, basePort, baseName, basePosmodel, Kitchens, dtype, _tblname, SaleDate, CheckNo, true, "", false);
                }
                #endregion 
            }
            else  //프린터 분리 사용X
            {
                #region 프린터 분리 사용X 조회 및 주방 출력
                StringBuilder _query = new StringBuilder();
                _query.AppendLine("SELECT PORT, QTY, NAME, SNO, LNO, MEMO, TNO, WEIGHTCHK, SUB_PORT, SUB_NAME ");
                _query.AppendLine("FROM dbo.F_KITCHENVOID_SALE(@hdate, @hno, @posid) ");
                _query.AppendLine("ORDER BY PORT, SNO, LNO, MEMO, TNO");
                _query.AppendLine("");

                _sql.Parameters.AddWithValue("@hdate", SqlDbType.Char).Value = _hdate;
                _sql.Parameters.AddWithValue("@hno", SqlDbType.Char).Value = _hno;
                _sql.Parameters.AddWithValue("@posid", SqlDbType.Char).Value = clsUtil.getposid();
                _sql.CommandText = _query.ToString();
                // On failure control falls through, the header table is disposed, and an empty
                // list is returned.
                if (clsDBProcess.DBSelect(_sql, _arrList) == 0)
                {
                    return MakeKitchenContent(_arrList, basePort, baseName, basePosmodel, Kitchens, dtype, _tblname, SaleDate, CheckNo, true, "", false);
                }
                #endregion
            }

            DTtable.Dispose();

            return ToBeKichens;
        }


        /// <summary>
        /// Appends gift card lines to the caller's print list _al. Amounts use the number format
        /// read for code "110". It adds nothing when the card has no ORDER_H row, and it logs, but
        /// does not rethrow, any exception.
        /// </summary>
        private void Print_GiftCard_Recharge(string Cardno, ArrayList _al)
        {
            string format = "";
            clsConfig.getformat("110", ref format);

            // AMT is this order's payment plus discount. RAMT adds that amount to the issued total
            // and subtracts the used total; for example issued 50, payment 20, discount 0 and used
            // 10 give AMT 20 and RAMT 60.
            string strgiftInfo = " SELECT H.GIFTCARDNO, O.PAY_AMT + O.DC_AMT AS AMT, C.IS_AMT + O.PAY_AMT + O.DC_AMT - C.US_AMT AS RAMT, O.SALE_TYPE  " + Environment.NewLine +
                                 " FROM ORDER_H H " + Environment.NewLine +
                                 " LEFT JOIN ORDER_CREDIT O ON H.SALEDATE = O.SALEDATE AND H.CHECK_NO = O.CHECK_NO " + Environment.NewLine +
                                 " LEFT OUTER JOIN CREDIT C ON C.CREDIT_NO = H.GIFTCARDNO " + Environment.NewLine +
                                 " WHERE H.GIFTCARDNO = '" + QuoteSqlValue(Cardno) + "' ";

            try
            {
                DataTable DTGiftinfo = new DataTable();
                if (clsDBProcess.DBSelect(strgiftInfo.ToString(), DTGiftinfo, true, true) == 0 && DTGiftinfo.Rows.Count > 0)
                {
                    _al.Add(line);
                    _al.Add(aligndouble("GIFT CARD NO", " : ", Cardno, PRTMAXWITH));
                    // SALE_TYPE "1" prints both the recharged amount and RAMT. Any other type
                    // prints one REMAINING BALANCE line taken from AMT.
                    if (DTGiftinfo.Rows[0]["SALE_TYPE"].ToString() == "1")
                    {
                        _al.Add(aligndouble("GIFT RECHARGED", " : ", clsUtil.str2float(DTGiftinfo.Rows[0]["AMT"].ToString()).ToString(format), PRTMAXWITH));
                        _al.Add(aligndouble("REMAINING BALANCE", " : ", clsUtil.str2float(DTGiftinfo.Rows[0]["RAMT"].ToString()).ToString(format), PRTMAXWITH));
                    }
                    else
                    {
                        _al.Add(aligndouble("REMAINING BALANCE", " : ", clsUtil.str2float(DTGiftinfo.Rows[0]["AMT"].ToString()).ToString(format), PRTMAXWITH));
                    }
                }
                DTGiftinfo.Dispose();
            }
            catch (Exception exc)
            {
                clsUtil.writeerrlog("Gift Card Recharge Print : " + exc.ToString() + Environment.NewLine + " Print_GiftCard_Recharge ");
            }

        }

        /// <summary>
        /// Returns a TABLEINFO whose listed strings are "" and whose listed amounts are 0. Fields
        /// not set here, such as TipAmt and the gift fields, are left as the constructor sets them.
        /// </summary>
        private POPs.TABLEINFO TableInfo_Init()
        {
            POPs.TABLEINFO TInfo = new POPs.TABLEINFO();

            TInfo.check_num = "";
            TInfo.CustomerName = "";
            TInfo.CustomerPhone = "";
            TInfo.dc_ratebas = "";
            TInfo.dcall = 0;
            TInfo.dccdprice = 0;
            TInfo.dcprice = 0;
            TInfo.dcrate = 0;
            TInfo.dDelCharge = 0;
            TInfo.dDelChargeTax = 0;
            TInfo.dSurcharge = 0;
            TInfo.dSurcharge_Rate = 0;
            TInfo.dSurcharge_Tax = 0;
            TInfo.EmpName = "";
            TInfo.numguest = "";
            TInfo.PagerNo = "";
            TInfo.saledate = "";
            TInfo.strprocess = "";
            TInfo.SubTotal = 0;
            TInfo.tablecode = "";
            TInfo.tablename = "";
            TInfo.Tax = 0;
            TInfo.TotalAmount = 0;

            return TInfo;
        }

        /// <summary>
        /// Returns the order's TIP_AMT, or 0 when the query returns no text, for instance when no
        /// ORDER_H row matches.
        /// </summary>
        public double GetTipAMT(string _strSaledate, string _strCheck_NO)
        {
            string strTipAMT = clsDBProcess.DBSelect("SELECT TIP_AMT FROM ORDER_H WHERE SALEDATE = '" + QuoteSqlValue(_strSaledate) + "' AND CHECK_NO = '" + QuoteSqlValue(_strCheck_NO) + "'", true);
            if (string.IsNullOrEmpty(strTipAMT))
            {
                return 0;
            }
            else
            {
                return clsUtil.str2float(strTipAMT);
            }
        }

        /// <summary>
        /// Adds the configured surcharge and its tax to the caller's running price and tax. A price
        /// of zero or less returns at once, leaving both totals unchanged.
        /// </summary>
        public void StartCalcSurcharge(ref double tprice, ref double alltax)
        {
            if (tprice <= 0)
                return;

            APPLY_CHARGE enmSurchargeApply = GetApplySurchargeType(tprice);

            // The surcharge is computed only when the NONE_CHARGE flag bit is clear in the applied
            // type. When the bit is set, m_tinfo keeps whatever surcharge values it already held.
            if ((enmSurchargeApply & APPLY_CHARGE.NONE_CHARGE) != APPLY_CHARGE.NONE_CHARGE)
            {
                double[] arrResult;

                // arrResult[0] is the charge and arrResult[1] its tax; each is rounded with the
                // "110" price format before use.
                arrResult = CalcChargeAndTax(enmSurchargeApply, tprice, CHARGE_TYPE.SURCHARGE);

                m_tinfo.dSurcharge = clsConfig.clacformatapply_price("110", arrResult[0]);
                m_tinfo.dSurcharge_Tax = clsConfig.clacformatapply_price("110", arrResult[1]);

                // Update result.
                tprice += m_tinfo.dSurcharge;
                // For example, tprice 100 and alltax 8 with a surcharge of 3 and tax of 0.24 end
                // as 103 and 8.24. The same values stay in m_tinfo for later readers.
                alltax += m_tinfo.dSurcharge_Tax;
            }
        }
    }
}
