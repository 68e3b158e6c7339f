/*
 * Builds the printable lines of a sales receipt for one order and appends them to a
 * caller-supplied ArrayList, as plain text mixed with PRTF(...) directive strings for the printer
 * side. MakeFinalCheck first uses the SelectValue helper to look up the customer, the employee
 * name, point balances and the customer card. It then runs one batched query per receipt copy and
 * walks its result tables in order: header totals, item lines, sub-lines, modifiers and payments.
 * From these it appends the store header, title, check number, items, discounts, totals, customer
 * points, payment details, gift card balance, date, barcode and the copy label. Most choices along
 * the way are driven by clsConfig.codevals settings and by the fields of the PAYINFO argument.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using ZENMETOR.Util;
using Models;
using Models.Enum;
using POPsMiddleEast_Certify.Helper; 

namespace POPsAPI.Common
{
    public partial class OrdCommon
    {
        /// <summary>
        /// Runs a single-value lookup and returns the first column of the first row as a string.
        /// All three parameters are bound on every call, with null turned into an empty string, so
        /// one helper serves every lookup in this class. A failed select (non-zero result), no
        /// tables or no rows all give string.Empty. A database NULL also ends up as an empty string
        /// through ToString, so callers cannot tell "missing" from "null".
        /// </summary>
        private string SelectValue(string query, string hdate, string hno, string customerCode)
        {
            SqlCommand cmd = new SqlCommand(query);
            cmd.Parameters.AddWithValue("@hdate", hdate ?? string.Empty);
            cmd.Parameters.AddWithValue("@hno", hno ?? string.Empty);
            cmd.Parameters.AddWithValue("@customer_code", customerCode ?? string.Empty);

            using (DataSet ds = new DataSet())
            {
                // DBSelect is treated as successful only when it returns 0, and the table and row
                // checks guard the index reads below.
                if (clsDBProcess.DBSelect(cmd, ds, true) != 0 || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                {
                    return string.Empty;
                }
                return ds.Tables[0].Rows[0][0].ToString();
            }
        }

        /// <summary>
        /// Clears _al and refills it with every copy of the receipt for the order identified by
        /// _hdate and _hno. _pay supplies processor data (merchant and terminal ids, approval date,
        /// tip, cash back, paid and balance amounts), and Customer chooses between customer-copy
        /// and merchant-copy wording. remBalance is the gift balance printed when vncode is not
        /// VN200. When isMultiDelivery is true, the whole payment and footer section is skipped and
        /// each copy ends right after the totals and points.
        /// </summary>
        public  void MakeFinalCheck(string _hdate, string _hno, ArrayList _al, string _type, PAYINFO _pay, bool Reprint, PrintTypeEnum _enmPrintType, bool chgPay, bool Customer, double remBalance,string vncode,bool isMultiDelivery = false)
        {
            string strformat = "";
            // Column width passed to every aligndouble call that lays out label and value pairs on
            // one receipt line.
            int cPos = 42;
            // Set once any card payment has been printed, and read at the end so the VN106 refund
            // policy text is added only to receipts that carry a card payment.
            bool tipAmt = false;

            // Fills strformat from format setting "110". It is the numeric format string used for
            // every amount printed below.
            clsConfig.getformat("110", ref strformat);

            //-- 바코드로 결제시 포인트 사용 : 등록된 고객코드
            string customercode = SelectValue("SELECT CUSTOMER_CODE FROM SALE_H " + Environment.NewLine +
                                                            "WHERE HDATE = @hdate AND HNO = @hno  " + Environment.NewLine +
                                                            "AND NOT (CUSTOMER_CODE = '10000000')", _hdate, _hno, null);
            //--
            string empcode = string.Empty;
            // Setting CF124 item 7 picks which SALE_H column names the employee. The chosen name
            // is spliced into the SQL text of the next query and of the header query, and it is
            // always one of the two fixed column names.
            if (clsConfig.codevals("CF124", 7) == "1")
            {
                empcode = "SERVER_EMPCODE";
            }
            else
            {
                empcode = "REG_EMPCODE";
            }
            // Reads the chosen employee code into a CHAR(6) variable and turns it into a name with
            // F_GETEMPNAME. This name is printed only when CF124 item 7 is "1".
            string empname = SelectValue("DECLARE @SERVER CHAR(6) " + Environment.NewLine +
                                                    "SELECT @SERVER = (select " + empcode + " FROM SALE_H " + Environment.NewLine +
                                                        "WHERE HDATE = @hdate AND HNO = @hno)  " + Environment.NewLine +
                                                    "SELECT dbo.F_GETEMPNAME(@SERVER) ", _hdate, _hno, null);

            // Point balance is addpoint minus usepoint on the customer row. An empty customercode
            // simply finds no row, which gives an empty string here.
            string s_point = SelectValue("select (addpoint - usepoint) as POINT from customer where customer_code = @customer_code", null, null, customercode);
            // Points earned by this sale. They are printed only when the value is greater than
            // zero.
            string addpoint = SelectValue("select addpoint from sale_h where hdate = @hdate and hno = @hno", _hdate, _hno, null);
            string custname = "";
            string custnum = "";

            // Fetches the display name and card number for the customer. custnum stays empty when
            // no row is found, and that empty value later turns off the whole customer point
            // block.
            SqlCommand custCmd = new SqlCommand("select dbo.F_GETCUSTOMERNAME(@customer_code) AS NAME, CUSTOMER_CARD from customer where CUSTOMER_CODE = @customer_code");
            custCmd.Parameters.AddWithValue("@customer_code", customercode ?? string.Empty);
            using (DataSet custDs = new DataSet())
            {
                if (clsDBProcess.DBSelect(custCmd, custDs, true) == 0 && custDs.Tables.Count > 0 && custDs.Tables[0].Rows.Count > 0)
                {
                    custname = custDs.Tables[0].Rows[0][0].ToString();
                    custnum = custDs.Tables[0].Rows[0][1].ToString();
                }
            }
            // The list is rebuilt from scratch. Its first entry is the literal "CHECK", ahead of
            // any copy.
            _al.Clear();
            _al.Add("CHECK");
            // CF120 item 3 sets the number of copies and falls back to 1 when empty. With a value
            // of 2, the loop below runs the query twice and appends two complete receipts, each
            // ending in its own copy label and cut.
            int iReceiptCount = string.IsNullOrEmpty(clsConfig.codevals("CF120", 3)) ? 1 : Convert.ToInt32(clsConfig.codevals("CF120", 3));
            
            // A zero copy count is raised to 1 only when _type is empty. With any other _type and
            // a zero count, the loop never runs and _al holds only "CHECK".
            if (_type == "" && iReceiptCount == 0) //신용카드 결제 종류시...
            {
                iReceiptCount = 1;
            }
            for (int j = 0; j < iReceiptCount; j++)
            {
                // One batched query fills six result tables in this order: 0 order header and
                // totals, 1 main item lines (LNO = 0), 2 sub-lines (LNO not 0), 3 modifiers, 4
                // live payments, 5 account totals from CMM. Code below reads tables by index, so
                // the order of the SELECTs must not change.
                DataSet ds = new DataSet();

                StringBuilder sb = new StringBuilder();
                sb.AppendLine("SELECT dbo.F_GETEMPNAME(" + empcode + ") AS EMPNAME ");
                sb.AppendLine(", CHECK_LINK as CHECK_NO ");
                sb.AppendLine(", dbo.F_GETTABLENAME(TAB_CODE) AS TABLENAME ");
                // SUBTOTAL is amount less header discount. TAX sums the three tax columns plus the
                // delivery-charge and surcharge taxes, and TOTALDUE is TAMT as stored.
                sb.AppendLine(", (OH.AMT-OH.DC_AMT) as SUBTOTAL,(TAX1+TAX2+TAX3+DEL_CHARGE_TAX+SURCHARGE_TAX) as TAX,(TAMT) as TOTALDUE,SDC.BAS_DC,SDC.DC_AMT, OH.BUSI_TYPE ");
                sb.AppendLine(", OH.SURCHARGE, OH.DEL_CHARGE, OH.TIP_AMT, OH.REG_DATE ");
                sb.AppendLine("FROM SALE_H OH ");
                // The join on SALE_DID = '0' picks up discounts recorded for the whole order. More
                // than one such discount gives more than one header row.
                sb.AppendLine("LEFT OUTER JOIN SALE_DC SDC ON SDC.HDATE = OH.HDATE AND SDC.HNO = OH.HNO AND SDC.SALE_DID = '0' ");
                sb.AppendLine("WHERE OH.HDATE = @hdate AND OH.HNO = @hno");
                sb.AppendLine("");
                // A non-weighted item sold at quantity 0.5 is shown as a half portion: quantity 1,
                // " (Half)" added to both names, price halved and HALF set to 1. For example,
                // SPRICE 10.00 at QTY 0.5 prints as quantity 1 at 5.00.
                sb.AppendLine("SELECT CASE WHEN ITEM.WEIGHTCHK =0 AND OD.QTY = 0.5 THEN 1 ELSE OD.QTY END AS QTY ");
                sb.AppendLine(", CASE WHEN ITEM.WEIGHTCHK =0 AND OD.QTY = 0.5 THEN NAME1 + ' (Half)' ELSE NAME1 END AS NAME1 ");
                sb.AppendLine(", CASE WHEN ITEM.WEIGHTCHK =0 AND OD.QTY = 0.5 AND ITEM.NAME2 <> '' AND ITEM.NAME2 IS NOT NULL THEN ITEM.NAME2 + ' (Half)' ELSE ITEM.NAME2 END AS NAME2 ");
                sb.AppendLine(", CASE WHEN ITEM.WEIGHTCHK =0 AND OD.QTY = 0.5 THEN OD.SPRICE * 0.5 ELSE OD.SPRICE END AS PRICE ");
                // MPRICE is the selling price minus the stored price, and DC_AMT here is the
                // per-line discount joined by line SNO.
                sb.AppendLine(", LNO, SDC.DC_AMT, BD.NAME, BD.FILED1, BD.FILED2, OD.SNO, ITEM.WEIGHTCHK, OD.SPRICE - OD.PRICE AS MPRICE ");
                sb.AppendLine(", CASE WHEN ITEM.WEIGHTCHK =0 AND OD.QTY = 0.5 THEN 1 ELSE 0 END AS HALF, OD.IsEntertainer ");
                sb.AppendLine("FROM SALE_D OD ");
                sb.AppendLine("JOIN ITEM ON OD.ITEM_SUBMENU = ITEM.ITEM_CODE");
                sb.AppendLine("LEFT OUTER JOIN SALE_DC SDC ON OD.HDATE = SDC.HDATE AND OD.HNO = SDC.HNO AND SDC.SALE_DID = OD.SNO");
                // BAS_DC is split into a two-character header code and a three-character detail
                // code. For example, "DC000" matches BASH_CODE "DC" and BASD_CODE "000".
                sb.AppendLine("LEFT OUTER JOIN BAS_D BD ON BD.BASH_CODE = LEFT(SDC.BAS_DC, 2) AND BD.BASD_CODE = RIGHT(SDC.BAS_DC, 3)");
                sb.AppendLine("WHERE OD.HDATE = @hdate AND OD.HNO = @hno AND LNO = 0");
                sb.AppendLine("");
                sb.AppendLine("SELECT OD.QTY,NAME1,ITEM.NAME2,OD.PRICE,LNO,OD.SNO  FROM SALE_D OD ");
                sb.AppendLine("JOIN ITEM ON OD.ITEM_SUBMENU = ITEM.ITEM_CODE ");
                sb.AppendLine("WHERE HDATE = @hdate AND HNO = @hno AND NOT(LNO = 0)");
                sb.AppendLine("");
                sb.AppendLine("SELECT OM.HDATE, OM.HNO, OM.SNO, OM.LNO");
                // Modifier rows are labelled with the BAS_D name followed by the modifier name.
                // The pair 9999 / 999999 uses the free-text MODIFIER_ENTITY_UNAME instead of the
                // catalog name.
                sb.AppendLine("     , BD.NAME + ' - ' +  CASE WHEN OM.MODIFIER_HCODE = '9999' AND OM.MODIFIER_ECODE = '999999' THEN MODIFIER_ENTITY_UNAME ELSE MODE.NAME END  AS NAME ");
                sb.AppendLine("FROM SALE_M OM");
                sb.AppendLine("JOIN MODIFIER_ENTITY MODE ON OM.MODIFIER_ECODE = MODE.MODIFIER_ECODE");
                sb.AppendLine("JOIN ITEM ON MODE.ITEM_CODE = ITEM.ITEM_CODE");
                // ADDITIONAL_CODE holds the header code and detail code run together, so the join
                // rebuilds that key from BAS_D.
                sb.AppendLine("JOIN BAS_D BD ON OM.ADDITIONAL_CODE = BD.BASH_CODE + CONVERT(VARCHAR(4), BD.BASD_CODE)");
                sb.AppendLine("WHERE OM.HDATE = @hdate AND OM.HNO = @hno");
                sb.AppendLine("ORDER BY OM.TNO");
                sb.AppendLine("");
                sb.AppendLine("SELECT * FROM (");
                sb.AppendLine("SELECT BD.NAME, BD.FILED20, APPAMT, APPTYPE, IDSTR, APPNO");
                sb.AppendLine(", CARDCOMPANY_NAME, (CR.IS_AMT - CR.US_AMT) AS RE_AMT");
                sb.AppendLine(", COMPANYNO, IN_NAME, EXPDATE, CARDCOMPANY_CODE, CARDSWIP");
                sb.AppendLine(", RECALL_END, SNO, CANCEL_SNO, CASH_PAID, CASH_CHANGE ");
                sb.AppendLine("FROM SALE_AC OA");
                sb.AppendLine("JOIN BAS_D BD ON OA.PAY_TYPE = BASH_CODE+CONVERT(VARCHAR(4),BASD_CODE)");
                // CREDIT is joined only for GIFT payments, so RE_AMT (issued minus used) is filled
                // only on gift rows and is NULL on the others.
                sb.AppendLine("LEFT OUTER JOIN CREDIT CR ON CR.CREDIT_NO = OA.IDSTR AND BD.NAME = 'GIFT' ");
                sb.AppendLine("WHERE OA.HDATE = @hdate AND OA.HNO = @hno ) AS A ");
                // Recalled payments (RECALL_END set) and cancelled ones (CANCEL_SNO not 0) are
                // dropped, and the rest come back in entry order by SNO.
                sb.AppendLine("WHERE A.RECALL_END IS NULL AND A.CANCEL_SNO = 0");
                sb.AppendLine("ORDER BY A.SNO");
                // Account totals for the customer. RECEIVABLE is total CMM13 minus total CMM15.
                sb.AppendLine("SELECT SUM(CMM13) AS ACCOUNT, SUM(CMM15) AS ACCOUNTSETTLEMENT, (SUM(CMM13) - SUM(CMM15)) AS RECEIVABLE");
                sb.AppendLine("FROM CMM");
                sb.AppendLine("WHERE CUSTOMER_CODE = @customer_code");
                sb.AppendLine("GROUP BY CUSTOMER_CODE");

                SqlCommand cmd = new SqlCommand();

                // The three parameters are bound by value on the shared command, and every SELECT
                // in the batch uses the same order key and customer code.
                cmd.Parameters.AddWithValue("@hdate", SqlDbType.Char).Value = _hdate;
                cmd.Parameters.AddWithValue("@hno", SqlDbType.Char).Value = _hno;
                cmd.Parameters.AddWithValue("@customer_code", SqlDbType.Char).Value = customercode;

                cmd.CommandText = sb.ToString();

                // When the query fails, an error is logged and the method returns at once. _al
                // keeps "CHECK" plus any copies completed in earlier passes, so a failure part-way
                // through still leaves earlier copies in the list.
                if (clsDBProcess.DBSelect(cmd, ds, true) != 0)
                {
                    clsUtil.writeerrlog("Error");
                    return;
                }
                
                double dCoupon = 0;
                double dPD = 0;
                string bas_dc = string.Empty;

                // Splits header discount rows into two buckets. A "DC000" row sets dCoupon. Any
                // other row sets dPD and remembers its code for the discount label. When several
                // rows fall into the same bucket, the last one wins. A header with no discount
                // still gives one row, with an empty BAS_DC, and that row lands in the second
                // bucket.
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    if (row["BAS_DC"].ToString() == "DC000")
                    {
                        dCoupon = clsUtil.str2float(row["DC_AMT"].ToString());
                    }
                    else
                    {
                        dPD = clsUtil.str2float(row["DC_AMT"].ToString());
                        bas_dc = row["BAS_DC"].ToString();
                    }
                }

                // These reads assume the header query returned at least one row for the order.
                // Every amount is parsed and re-formatted with strformat so that all totals print
                // in the same style.
                var srTax = clsUtil.str2float(ds.Tables[0].Rows[0]["TAX"].ToString()).ToString(strformat);
                var srTotalDue = clsUtil.str2float(ds.Tables[0].Rows[0]["TOTALDUE"].ToString()).ToString(strformat);
                var srSubtotal = clsUtil.str2float(ds.Tables[0].Rows[0]["SUBTOTAL"].ToString()).ToString(strformat);
                var srSurcharge = clsUtil.str2float(ds.Tables[0].Rows[0]["SURCHARGE"].ToString()).ToString(strformat);
                var srDelCharge = clsUtil.str2float(ds.Tables[0].Rows[0]["DEL_CHARGE"].ToString()).ToString(strformat);
                var srBusiType = ds.Tables[0].Rows[0]["BUSI_TYPE"].ToString();
                var srTipAmt = clsUtil.str2float(ds.Tables[0].Rows[0]["TIP_AMT"].ToString()).ToString(strformat);
                
                // Short dashed rule indented by two spaces. It sets off sub-sections inside a
                // payment and is separate from the full-width line used elsewhere.
                string newLine = "  ----------------------------------------";
                
                // From here on, entries of the form PRTF(name,value) are directives placed in the
                // same list as the text lines. They change the settings named in them for the
                // entries that follow.
                _al.Add("PRTF(@)");
                _al.Add("PRTF(ALIGN,C)");
                // CF120 item 1 switches on the logo image at the top of the receipt.
                if (clsConfig.codevals("CF120", 1) == "1")
                {
                    _al.Add("PRTF(ALIGN,C)");
                    _al.Add("PRTF(IMAGE, 0)");
                }

                _al.Add("PRTF(ALIGN,C)");
                _al.Add("PRTF(BOLD1,1)");
                _al.Add("PRTF(FONT,5)");
                // Store name comes from CF100 item 1. Items 4, 11, 12, 5 and 6 add further header
                // lines, and only non-empty ones are printed. Items 11, 12 and 5 share one line,
                // separated by spaces.
                _al.Add(clsConfig.codevals("CF100", 1));
                _al.Add("PRTF(FONT,0)");
                if (clsConfig.codevals("CF100", 4).Length > 0)
                {
                    _al.Add(clsConfig.codevals("CF100", 4));
                }
                if (clsConfig.codevals("CF100", 11).Length > 0 || clsConfig.codevals("CF100", 12).Length > 0 ||
                    clsConfig.codevals("CF100", 5).Length > 0)
                {
                    _al.Add(clsConfig.codevals("CF100", 11) + " " + clsConfig.codevals("CF100", 12) + " " +
                           clsConfig.codevals("CF100", 5));
                }
                if (clsConfig.codevals("CF100", 6).Length > 0)
                {
                    _al.Add(clsConfig.codevals("CF100", 6));
                }

                _al.Add("");


                // For VN106 payments that carry an approval timestamp, the string is read as fixed
                // positions: year 0-3, month 4-5, day 6-7, then hour, minute and second in pairs.
                // It is printed as MM/DD/YYYY HH:MM:SS. The string must be at least 14 characters
                // long, or Substring throws.
                if (_pay.vncode == "VN106" && !string.IsNullOrEmpty(_pay.strappdate))
                {
                    string orgTime = _pay.strappdate;
                    string year = orgTime.Substring(0, 4);
                    string month = orgTime.Substring(4, 2);
                    string day = orgTime.Substring(6, 2);

                    string hour = orgTime.Substring(8, 2);
                    string min = orgTime.Substring(10, 2);
                    string sec = orgTime.Substring(12, 2);

                    // On a refund the timestamp refers to the sale being refunded, so it gets the
                    // "Original Sale" prefix.
                    if (_enmPrintType == PrintTypeEnum.Refund)
                    {
                        _al.Add("Original Sale: " + month + "/" + day + "/" + year + " " + hour + ":" + min + ":" + sec);
                    }
                    else
                    {
                        _al.Add(month + "/" + day + "/" + year + " " + hour + ":" + min + ":" + sec);
                    }

                    _al.Add("");
                    // Merchant id and terminal id share one line, pushed to the left and right
                    // edges within cPos.
                    _al.Add(aligndouble("MID : " + _pay.MerchantID, "TID : " + _pay.TerminalID, cPos));
                }
                else
                {
                    _al.Add("");
                }

                
                // Demo registrations get a banner printed between PRTF(REVR,1) and PRTF(REVR,0),
                // set before the receipt title.
                if (ActiviationHelper.GetInfo().Type == RegType.Demo)
                {
                    string ali = "REVR";
                    _al.Add("PRTF(" + ali + ",1)");
                    _al.Add("PRTF(FONT,5)");
                    _al.Add("PRTF(BOLD1,1)");
                    _al.Add("This is demo version.");
                    _al.Add("");
                    _al.Add("PRTF(" + ali + ",0)");
                }

                _al.Add("PRTF(BOLD1,2)");
                _al.Add("PRTF(FONT,2)");

                // Title by print type. Any other PrintTypeEnum value adds no title line.
                switch (_enmPrintType)
                {
                    case PrintTypeEnum.Receipt:
                        {
                            _al.Add("Receipt");
                            break;
                        }

                    case PrintTypeEnum.TipAdjust:
                        {
                            _al.Add("Tip Adjust");
                            break;
                        }
                    case PrintTypeEnum.Void:
                        {
                            _al.Add("Voided");
                            break;
                        }
                    case PrintTypeEnum.Refund:
                        {
                            _al.Add("Refund");
                            break;
                        }
                }


                // Reprints add an upper-case REPRINT line below the title, in normal font.
                if (Reprint)
                {
                    _al.Add("");
                    _al.Add("PRTF(BOLD1,0)");
                    _al.Add("PRTF(FONT,0)");
                    _al.Add("Reprint".ToUpper());
                }

                _al.Add("PRTF(BOLD1,0)");
                _al.Add("PRTF(FONT,0)");
                _al.Add("PRTF(ALIGN,L)");

                _al.Add("");
                // Unless CF120 item 19 is "1", the check number is printed large and centred after
                // passing through MaskCheckNo.
                if (clsConfig.codevals("CF120", 19) != "1")
                {
                    _al.Add("PRTF(BOLD1,2)");
                    _al.Add("PRTF(FONT,2)");
                    _al.Add("PRTF(ALIGN,C)");

                    _al.Add(MaskCheckNo(ds.Tables[0].Rows[0]["CHECK_NO"].ToString()));

                    _al.Add("PRTF(FONT,0)");
                    _al.Add("PRTF(BOLD1,0)");
                    _al.Add("PRTF(ALIGN,L)");
                    _al.Add("");
                }
                // POS id sits on the right-hand side of an otherwise empty line.
                _al.Add(aligndouble("", "POS ID : " + clsUtil.getposid(), cPos));

                _al.Add("PRTF(BOLD1,1)");
                _al.Add("PRTF(FONT,2)");
                string tableName = string.Empty;

                // BUSI_TYPE "E" prints EAT IN and "R" prints DELIVERY. Any other type prints the
                // table name from F_GETTABLENAME.
                if (ds.Tables[0].Rows[0]["BUSI_TYPE"].ToString() == "E")
                    tableName = "EAT IN";
                else if (ds.Tables[0].Rows[0]["BUSI_TYPE"].ToString() == "R")
                    tableName = "DELIVERY";
                else
                    tableName = ds.Tables[0].Rows[0]["TABLENAME"].ToString();

                //-- 바코드로 결제시 포인트 사용 : SERVERNAME
                if (clsConfig.codevals("CF124", 7) == "1")
                {
                    // With CF124 item 7 set, the name comes from the separate lookup. Otherwise it
                    // is the EMPNAME column of the header query, which uses the same chosen
                    // column.
                    _al.Add(aligndouble(tableName, empname, cPos));
                }
                else
                {
                    _al.Add(aligndouble(tableName, ds.Tables[0].Rows[0]["EMPNAME"].ToString(), cPos));
                }
                
                _al.Add("PRTF(BOLD1,0)");
                _al.Add("PRTF(FONT,0)");
                _al.Add(line); 
                // CF124 item 6 chooses between an itemised list and a bare "Sales Summary"
                // heading. Within the list, CF120 item 2 picks the layout: F1100 is one line per
                // item and F1101 is two lines. Any other value prints no items. CF120 item 10
                // picks the second printer routine of each pair.
                if (clsConfig.codevals("CF124", 6) == "1")
                {
                   
                    switch (clsConfig.codevals("CF120", 2))
                    {
                        case "F1100":
                            if (clsConfig.codevals("CF120", 10) == "1")
                            {
                                // Item_Print2 는 드라이버 쪽 배치(2 사이즈, 3 서브메뉴, 4 모디파이어)로 읽는다: 빈 사이즈 테이블을 끼워 넣는다
                                DataSet sized = new DataSet();
                                // The new set holds header, items, an empty table, sub-lines and
                                // modifiers, so sub-lines and modifiers land at indices 3 and 4.
                                // Payments and account totals are not carried over.
                                foreach (DataTable t in new[] { ds.Tables[0], ds.Tables[1], new DataTable(), ds.Tables[2], ds.Tables[3] })
                                {
                                    // Each table is copied because a DataTable can belong to only
                                    // one DataSet. The copies are renamed T0 to T4 by position so
                                    // their names stay distinct inside the new set.
                                    DataTable c = t.Copy();
                                    c.TableName = "T" + sized.Tables.Count;
                                    sized.Tables.Add(c);
                                }
                                Item_Print2(sized, _al, _enmPrintType, "R");
                            }
                            else
                            {
                                Item_Print(ds, _al, _enmPrintType, "R");
                            }
                            break;
                        case "F1101":
                            if (clsConfig.codevals("CF120", 10) == "1")
                            {
                                Item_2Line_Print2(ds, _al, _enmPrintType);
                            }
                            else
                            {
                                Item_2Line_Print(ds, _al, _enmPrintType);
                            }
                            break;
                    }


                    _al.Add(line);
                }
                else
                {
                    _al.Add("PRTF(BOLD1,1)");
                    _al.Add("PRTF(FONT,1)");
                    _al.Add("Sales Summary");

                    _al.Add("PRTF(BOLD1,0)");
                    _al.Add("PRTF(FONT,0)");
                }

                _al.Add("PRTF(BOLD1,1)");

                // The order-level discount line is printed only when its code has a percent (item
                // 1) or an amount (item 2) configured. It shows the code's configured name and dPD
                // as a negative. The coupon amount prints separately as "Cash Discount".
                if (dCoupon != 0 || dPD != 0)
                {
                    if (bas_dc != "")
                    {
                        var strPer = clsConfig.codevals(bas_dc, 1);
                        var strAmt = clsConfig.codevals(bas_dc, 2);
                        var strAdd = "";

                        if(strPer != "")
                        {
                            strAdd = "(" + clsUtil.str2float(strPer) + "%)";
                        }

                        if(strAmt != "")
                        {
                            strAdd = "(" + clsUtil.str2float(strAmt).ToString(strformat) + ")";
                        }

                        if(strAdd != "")
                        {
                            _al.Add(aligndouble(clsConfig.codeval(bas_dc), string.Empty, "-" + dPD.ToString(strformat), cPos));
                        }                        
                    }

                    if (dCoupon != 0)
                    {
                        _al.Add(aligndouble("Cash Discount", " :", "-" + dCoupon.ToString(strformat), cPos));
                    }
                }


                // Adds per-line discounts into dCoupon after the "Cash Discount" line has already
                // been printed, so only the "Discount Total" below includes them. A weighed item
                // adds DC_AMT once, and any other item adds DC_AMT times QTY. For example, 1.50 on
                // a quantity of 3 adds 4.50. A half portion has QTY 1 in this table, so it adds
                // its discount once.
                foreach (DataRow row in ds.Tables[1].Rows)
                {
                    if (clsUtil.str2float(string.IsNullOrEmpty(row["DC_AMT"].ToString()) ? "0" : row["DC_AMT"].ToString()) != 0)
                    {
                        if (row["WEIGHTCHK"].ToString() == "1")
                        {
                            dCoupon += clsUtil.str2float(row["DC_AMT"].ToString());
                        }
                        else
                        {
                            dCoupon += (clsUtil.str2float(row["DC_AMT"]) * clsUtil.str2float(row["QTY"]));
                        }
                    }
                }


                // Total discount is the order-level coupon and header discount plus all line
                // discounts gathered above.
                if (dCoupon != 0 || dPD != 0)
                {
                    _al.Add(aligndouble("Discount Total", " :", "-" + (dCoupon + dPD).ToString(strformat), cPos));
                }


                _al.Add(aligndouble("Sub Total", " : ", srSubtotal, cPos));

                // Surcharge and gratuity print only when positive. The delivery charge prints on
                // every delivery order, even when it is zero.
                if (clsUtil.str2float(srSurcharge) > 0)
                {
                    _al.Add(aligndouble("Surcharge", " : ", srSurcharge, cPos));
                }

                if (srBusiType == "R")
                {
                    _al.Add(aligndouble("Delivery Charge", " : ", srDelCharge, cPos));
                }

                if (clsUtil.str2float(srTipAmt) > 0)
                {
                    _al.Add(aligndouble("Gratuity", " : ", srTipAmt, cPos));
                }

                //-- 바코드로 결제시 포인트 사용 : 포인트 출력
                int newLinePsition = -1;
                // The position of the remaining-point line is kept so a house-account payment
                // further down can take that line back out.
                _al.Add(aligndouble("TAX", " : ", srTax, cPos));
                _al.Add("PRTF(BOLD1,0)");
                // Voids and refunds skip the AMOUNT DUE line and the rule above it.
                if (_enmPrintType != PrintTypeEnum.Void && _enmPrintType != PrintTypeEnum.Refund)
                {
                    _al.Add(line);
                    _al.Add("PRTF(FONT,1)");
                    _al.Add(aligndouble("AMOUNT DUE", " : ", srTotalDue, cPos));
                }
                _al.Add("PRTF(FONT,0)");
                _al.Add("PRTF(BOLD1,0)");
                // The point block appears only when the customer has a card number. The index
                // saved below points at the REMAINING POINT line. It stays valid only because
                // everything after it is appended and nothing is inserted earlier in _al.
                if (!string.IsNullOrEmpty(custnum))
                {
                    _al.Add(line);
                    _al.Add("PRTF(BOLD1,1)");
                    _al.Add("CUSTOMER POINT INFORMATION");
                    _al.Add("PRTF(ALIGN,L)");
                    _al.Add("PRTF(BOLD1,0)");
                    _al.Add(aligndouble("  CUSTOMER NUMBER", " : ", custnum, cPos));
                    _al.Add(aligndouble("  CUSTOMER NAME", " : ", custname, cPos));
                    if (clsUtil.str2float(addpoint) > 0)
                    {
                        _al.Add(aligndouble("  ADDED POINT", " : ", clsUtil.str2float(addpoint).ToString(strformat), cPos));
                    }
                    _al.Add(aligndouble("  REMAINING POINT", " : ", clsUtil.str2float(s_point).ToString(strformat), cPos));
                    newLinePsition = _al.Count - 1;
                    _al.Add("PRTF(FONT,0)");
                    _al.Add("PRTF(BOLD1,0)");
                }


                //-- 지불방법
                if (!isMultiDelivery)
                {
                    // Payments come from table 4, one section per live payment in SNO order. The
                    // section layout depends on the upper-cased BAS_D name of the pay type.
                    foreach (DataRow row in ds.Tables[4].Rows)
                    {
                        switch (row["NAME"].ToString().ToUpper())
                        {
                            case "CARD":
                            case "CARD1":
                                // Card rows write their swipe flag and card company onto _pay.
                                // Swiped is read back below to decide whether tip and total boxes
                                // are printed.
                                _pay.Swiped = (row["CARDSWIP"].ToString() == "S");
                                _pay.strcodeCP = row["CARDCOMPANY_CODE"].ToString();
                                    
                                bool bChangeMessage = false;
                                //-- 결제 금액(매출금액)이 VOLUNTEER_TIP으로 정해진 금액 미만일 때 서명 생략

                                _pay.strcodeCP = row["CARDCOMPANY_CODE"].ToString();

                                // CF120 item 7 is an amount threshold. A card payment below it
                                // gets a signature-exempt message instead of a signature line on
                                // the merchant copy. With a threshold of 25, a 18.40 payment is
                                // exempt and a 30.00 payment is not. A threshold of zero or empty
                                // never exempts.
                                double sVol_tip     = string.IsNullOrEmpty(clsConfig.codevals("CF120", 7)) ? 0 : clsUtil.str2float(clsConfig.codevals("CF120", 7));
                                if (sVol_tip > 0)
                                {
                                    if (clsUtil.str2float(row["APPAMT"].ToString()) < (string.IsNullOrEmpty(clsConfig.codevals("CF120", 7)) ? 0 : clsUtil.str2float(clsConfig.codevals("CF120", 7))))
                                    {
                                        bChangeMessage = true;
                                    }
                                    else
                                    {
                                        bChangeMessage = false;
                                    }

                                }
                                else
                                {
                                    bChangeMessage = false;
                                }
                                //--
                                
                                _al.Add("PRTF(FONT,0)");                            
                                _al.Add(line);
                                _al.Add("PRTF(FONT,1)");
                                // apptype "2" amounts are printed negated, so 12.00 shows as
                                // -12.00. The same rule applies to the authorised amount below.
                                if (row["apptype"].ToString() == "2")
                                {
                                    _al.Add(aligndouble(_pay.TenderType + " " + row["NAME"].ToString(), " : ", (clsUtil.str2float(row["APPAMT"].ToString()) * -1).ToString(strformat), cPos));
                                }
                                else
                                {
                                    _al.Add(aligndouble(_pay.TenderType + " " + row["NAME"].ToString(), " : ", clsUtil.str2float(row["APPAMT"].ToString()).ToString(strformat), cPos));
                                }
                                
                                _al.Add("PRTF(FONT,0)");

                                // Only the last four digits of IDSTR are printed, behind
                                // asterisks. VN106 labels the line with the transaction type and
                                // card name, and other processors use "Account No".
                                if (!string.IsNullOrEmpty(row["IDSTR"].ToString()))
                                {
                                    if (_pay.vncode == "VN106")
                                    {
                                        _al.Add(aligndouble("  " + _pay.TranType + " " + _pay.strcpname, " : ", "********" + CreditInfo.creditlast4digit(row["IDSTR"].ToString()), cPos));
                                    }
                                    else
                                    {
                                        _al.Add(aligndouble("  Account No", " : ", "************" + CreditInfo.creditlast4digit(row["IDSTR"].ToString()), cPos));
                                    }
                                }

                                // Expiration is never printed in full. The placeholder XX/XX only
                                // signals that a date was stored.
                                if (!string.IsNullOrEmpty(row["EXPDATE"].ToString()))
                                {
                                    _al.Add(aligndouble("  Expiration Date", " : ", "XX/XX", cPos));
                                }
                                // The cardholder name is printed only when CF120 item 17 is "1".
                                // The same setting also controls the name under the signature
                                // line.
                                if (!string.IsNullOrEmpty(row["IN_NAME"].ToString()) && clsConfig.codevals("CF120", 17) == "1")
                                {
                                    _al.Add(aligndouble("  Card Holder", " : ", row["IN_NAME"].ToString(), cPos));
                                }

                                if(!string.IsNullOrEmpty(row["CARDCOMPANY_NAME"].ToString()) && _pay.vncode != "VN106" )
                                {
                                    _al.Add(aligndouble("  Card Brand", " : ", row["CARDCOMPANY_NAME"].ToString(), cPos));
                                }

                                if (!string.IsNullOrEmpty(row["APPNO"].ToString()))
                                {
                                    string appNo = row["APPNO"].ToString();

                                    // Long approval numbers keep only their last 12 characters. A
                                    // 15-character value loses its first 3.
                                    if (appNo.Length > 12)
                                    {
                                        appNo = appNo.Substring(appNo.Length - 12, 12);
                                    }

                                    if (_pay.vncode == "VN106")
                                    {
                                        _al.Add(aligndouble("  APPROVAL", " : ", appNo, cPos));
                                    }
                                    else
                                    {
                                        _al.Add(aligndouble("  TroutD No", " : ", appNo, cPos));
                                    }                                
                                }

                                    


                                _al.Add("PRTF(FONT,0)");
                                _al.Add("PRTF(BOLD1,1)");
                                _al.Add(newLine);
                                if (row["apptype"].ToString() == "2")
                                {
                                    _al.Add(aligndouble("  AUTHORIZED AMOUNT", " : ", (clsUtil.str2float(row["APPAMT"].ToString()) * -1).ToString(strformat), cPos));
                                }
                                else
                                {
                                    _al.Add(aligndouble("  AUTHORIZED AMOUNT", " : ", clsUtil.str2float(row["APPAMT"].ToString()).ToString(strformat), cPos));
                                }

                                if (_pay.dCashback > 0)
                                {
                                    _al.Add(aligndouble("  CASH BACK", " : ", _pay.dCashback.ToString(strformat), cPos));
                                }

                                _al.Add("PRTF(BOLD1,0)");                            

                                // Tip and total boxes are added only when CF120 item 8 is not "1",
                                // the card was swiped, and the receipt is neither a refund nor a
                                // void. When a tip is already known, the boxes show it together
                                // with the stored total due. Otherwise blank TIP and TOTAL lines
                                // are printed, padded with spaces to leave room for writing.
                                if (clsConfig.codevals("CF120", 8) != "1")
                                {
                                    if (_pay.Swiped)
                                    {
                                        if (_enmPrintType != PrintTypeEnum.Refund && _enmPrintType != PrintTypeEnum.Void)
                                        {
                                            if (_pay.dpayedsvr > 0)
                                            {
                                                _al.Add("");
                                                _al.Add("PRTF(ALIGN,R)");
                                                _al.Add("PRTF(FONT,2)");
                                                _al.Add("PRTF(LINE,2)");
                                                _al.Add(aligndouble("TIP", _pay.dpayedsvr.ToString(strformat), 15));
                                                _al.Add("PRTF(LINE,0)");
                                                _al.Add("");
                                                _al.Add("PRTF(LINE,2)");
                                                _al.Add(aligndouble("TOTAL", srTotalDue, 15));
                                                _al.Add("");
                                                _al.Add("PRTF(ALIGN,L)");
                                                _al.Add("");
                                                _al.Add("PRTF(LINE,0)");
                                                _al.Add("PRTF(FONT,0)");
                                            }
                                            else
                                            {
                                                _al.Add("");
                                                _al.Add("PRTF(ALIGN,R)");
                                                _al.Add("PRTF(FONT,2)");
                                                _al.Add("PRTF(LINE,2)");
                                                _al.Add("TIP " + new string(' ', 8));
                                                _al.Add("PRTF(LINE,0)");
                                                _al.Add("");
                                                _al.Add("PRTF(LINE,2)");
                                                _al.Add("TOTAL " + new string(' ', 8));
                                                _al.Add("");
                                                _al.Add("PRTF(ALIGN,L)");
                                                _al.Add("");
                                                _al.Add("PRTF(LINE,0)");
                                                _al.Add("PRTF(FONT,0)");
                                            }
                                        }
                                    }
                                }

                                // Merchant copy gets either agreement or refund wording plus a
                                // signature line, or the exempt message when below the threshold.
                                // A customer copy carries only the refund wording, and only on
                                // refunds.
                                if (!Customer) //Merchant Copy
                                {
                                    if (!bChangeMessage) //-- VOLUNTEER_TIP 까지는 서명없이 인정.
                                    {
                                        _al.Add("PRTF(ALIGN,C)");
                                        if (_enmPrintType == PrintTypeEnum.Refund)
                                        {
                                            _al.Add(strRefundMsg);
                                        }
                                        else
                                        {
                                            _al.Add(strAgreementMsg);
                                        }
                                        //--
                                        _al.Add("PRTF(ALIGN,L)");
                                        _al.Add("");
                                        _al.Add("PRTF(FONT,2)");
                                        _al.Add("PRTF(LINE,2)");
                                        _al.Add("SIGN : " + new string(' ', 14));
                                        _al.Add("PRTF(LINE,0)");
                                        _al.Add("PRTF(FONT,0)");
                                        _al.Add("PRTF(ALIGN,C)");
                                        if (!string.IsNullOrEmpty(_pay.CustomerName) && clsConfig.codevals("CF120", 17) == "1")
                                        {
                                            _al.Add(_pay.CustomerName);
                                        }
                                        _al.Add("PRTF(ALIGN,L)");   
                                    }
                                    else
                                    {
                                        //-- 서명 생략가능 메세지로 출력
                                        _al.Add("PRTF(ALIGN,C)");
                                        _al.Add(strSignExempt);
                                        _al.Add("PRTF(ALIGN,L)");
                                    }
                                    _al.Add("PRTF(FONT,2)");
                                }
                                else
                                {
                                    if (_enmPrintType == PrintTypeEnum.Refund)
                                    {
                                        _al.Add("PRTF(ALIGN,C)");
                                        _al.Add("");
                                        _al.Add(strRefundMsg);
                                        _al.Add("PRTF(ALIGN,L)");
                                        _al.Add("");
                                    }
                                }
                                // Marks that a card section was printed, for the VN106 policy text
                                // at the end.
                                tipAmt = true;
                                break;

                            case "GIFT":
                                _al.Add("PRTF(FONT,0)");
                                _al.Add(line);
                                _al.Add("PRTF(FONT,1)");
                                _al.Add(aligndouble("GIFT", string.Empty, clsUtil.str2float(row["APPAMT"].ToString()).ToString(strformat), cPos));
                                _al.Add("PRTF(FONT,0)");
                                _al.Add(aligndouble("  GIFT CARD NO : ", string.Empty, row["IDSTR"].ToString(), cPos));
                                // VN200 takes the remaining gift balance from the CREDIT row
                                // joined in the payment query. Other processors print the
                                // remBalance value passed in by the caller.
                                if (vncode.ToUpper() == "VN200")
                                {
                                    _al.Add(aligndouble("  REMAINING BALANCE : ", string.Empty, clsUtil.str2float(row["RE_AMT"].ToString()).ToString(strformat), cPos));
                                }
                                else
                                {
                                    _al.Add(aligndouble("  REMAINING BALANCE : ", string.Empty, clsUtil.str2float((object)remBalance).ToString(strformat), cPos));
                                }
                                _al.Add("PRTF(FONT,0)");
                                break;

                            case "POINT":
                                _al.Add("PRTF(FONT,0)");
                                _al.Add(line);
                                // The customer balance is used only as a presence check. When it
                                // comes back empty, the section stops after the rule and no point
                                // amount is printed.
                                string strPoint = SelectValue("select (addpoint - usepoint) from customer where customer_code = @customer_code", null, null, customercode);
                                if (string.IsNullOrEmpty(strPoint))
                                {
                                    break;
                                }
                                _al.Add("PRTF(FONT,1)");
                                _al.Add(aligndouble("POINT", string.Empty, clsUtil.str2float(row["APPAMT"].ToString()).ToString(strformat), cPos));
                                _al.Add("PRTF(FONT,0)");
                                break;

                            case "CASH":
                                _al.Add("PRTF(FONT,0)");
                                _al.Add(line);
                                _al.Add("PRTF(FONT,1)");
                                _al.Add(aligndouble(row["NAME"].ToString(), string.Empty, clsUtil.str2float(row["APPAMT"].ToString()).ToString(strformat), cPos));
                                // Tendered cash and change each print only when positive.
                                if (clsUtil.str2float(row["CASH_PAID"].ToString()) > 0)
                                {
                                    _al.Add("PRTF(FONT,0)");
                                    _al.Add(newLine);
                                    _al.Add(aligndouble("PAID AMOUNT(CASH)", " : ", clsUtil.str2float(row["CASH_PAID"].ToString()).ToString(strformat), cPos));
                                }

                                if (clsUtil.str2float(row["CASH_CHANGE"].ToString()) > 0)
                                {
                                    _al.Add(aligndouble("CHANGE", " : ", clsUtil.str2float(row["CASH_CHANGE"].ToString()).ToString(strformat), cPos));
                                }

                                break;

                            default:
                                _al.Add("PRTF(FONT,0)");
                                _al.Add(line);
                                _al.Add("PRTF(FONT,1)");

                                // A payment type with FILED20 set is labelled through getmsg with
                                // that key. Otherwise the BAS_D name is used as is.
                                if (row["FILED20"] != null && !string.IsNullOrEmpty(row["FILED20"].ToString()))
                                {
                                    _al.Add(aligndouble(clsConfig.getmsg(row["FILED20"].ToString()), string.Empty, clsUtil.str2float(row["APPAMT"].ToString()).ToString(strformat), cPos));
                                }
                                else
                                {
                                    _al.Add(aligndouble(row["NAME"].ToString(), string.Empty, clsUtil.str2float(row["APPAMT"].ToString()).ToString(strformat), cPos));
                                }

                                // For a house account, the printed balance is the sum of every
                                // PY104 payment across all of this customer's sales. The
                                // remaining-point line added earlier is then removed from _al by
                                // its saved index.
                                if (row["NAME"].ToString() == "HOUSE ACCOUNT")
                                {
                                    _al.Add("PRTF(FONT,0)");

                                    string strBalance = SelectValue("select sum(ac.APPAMT) from SALE_AC ac inner join SALE_H h on h.HDATE = ac.HDATE and h.HNO = ac.HNO where ac.PAY_TYPE='PY104' and h.CUSTOMER_CODE=@customer_code", null, null, customercode);

                                    _al.Add(aligndouble("  BALANCE", string.Empty, clsUtil.str2float(strBalance).ToString(strformat), cPos));

                                    if (newLinePsition >= 0)
                                    {
                                        _al.RemoveAt(newLinePsition);
                                    }
                                }

                                break;
                        }
                    }

                    // When the payment was changed and _type is not "CARD", the paid amount and
                    // remaining balance held on _pay are printed.
                    if (chgPay && _type != "CARD")
                    {
                        _al.Add("PRTF(FONT,0)");
                        _al.Add(line);
                        _al.Add(aligndouble("PAID AMOUNT", ":", _pay.dpayed.ToString(strformat), cPos));
                        _al.Add("PRTF(FONT,0)");
                        _al.Add(aligndouble("BALANCE", ":", _pay.dorgbal.ToString(strformat), cPos));
                    }

                    // 기프트 카드 충전, 선물, 실사용 금액 프린트

                    string query = " SELECT C.CREDIT_NO, L.AMT AS IS_AMT, C.IS_AMT - C.US_AMT AS RAMT, L.SALE_TYPE "
                        + Environment.NewLine + " FROM CREDIT C "
                        + Environment.NewLine + " LEFT JOIN CREDIT_LOG L ON L.CREDIT_NO = C.CREDIT_NO "
                        + Environment.NewLine + " LEFT JOIN SALE_H H ON H.HDATE + H.HNO = L.SALE_ID "
                        + Environment.NewLine + " WHERE H.HDATE = @hdate AND H.HNO = @hno";

                    SqlCommand ramtCmd = new SqlCommand(query);
                    ramtCmd.Parameters.AddWithValue("@hdate", _hdate ?? string.Empty);
                    ramtCmd.Parameters.AddWithValue("@hno", _hno ?? string.Empty);
                    DataSet ramtDs = new DataSet();
                    // A failed query or an empty result yields an empty table, so no gift card
                    // block is printed.
                    DataTable RAMT = (clsDBProcess.DBSelect(ramtCmd, ramtDs, true) == 0 && ramtDs.Tables.Count > 0) ? ramtDs.Tables[0] : new DataTable();
                    if (RAMT.Rows.Count > 0)
                    {
                        _al.Add("PRTF(FONT,0)");
                        _al.Add(line);
                        _al.Add("PRTF(FONT,1)");
                        _al.Add("GIFT CARD Info");
                        _al.Add("PRTF(FONT,0)");
                        _al.Add(aligndouble("  GIFT CARD NO", " : ", RAMT.Rows[0]["CREDIT_NO"].ToString(), cPos));
                        // SALE_TYPE "1" adds the recharge amount from the log row. The remaining
                        // balance is issued minus used on the card.
                        if (RAMT.Rows[0]["SALE_TYPE"].ToString() == "1")
                        {
                            _al.Add(aligndouble("  GIFT RECHARGED", " : ", clsUtil.str2float(RAMT.Rows[0]["IS_AMT"]).ToString(strformat), cPos));
                        }
                        _al.Add(aligndouble("  REMAINING BALANCE", " : ", clsUtil.str2float(RAMT.Rows[0]["RAMT"]).ToString(strformat), cPos));
                    }

                    // A pager number on m_tinfo adds a centred line with its label and number.
                    if (m_tinfo.TablePagerNo != null)
                    {
                        _al.Add("");
                        _al.Add("PRTF(ALIGN,C)");
                        _al.Add("PRTF(FONT,1)");
                        _al.Add("PRTF(BOLD1,0)");
                        _al.Add(m_tinfo.TablePagerLabel + " : " + m_tinfo.TablePagerNo);
                        _al.Add("PRTF(FONT,0)");
                        _al.Add("");
                    }


                    _al.Add("PRTF(FONT,0)");
                    _al.Add("PRTF(ALIGN,L)");
                    _al.Add(line);
                    // CF120 item 18 picks the date line: "" or "0" prints the current local time,
                    // and "1" prints the order's stored REG_DATE. Any other value prints no date.
                    switch (clsConfig.codevals("CF120", 18))
                    {
                        case "":
                        case "0":
                            _al.Add(DateTime.Now.ToString());
                            break;
                        case "1":
                            _al.Add(ds.Tables[0].Rows[0]["REG_DATE"].ToString());
                            break;
                    }
                    _al.Add("PRTF(ALIGN,L)");
                    _al.Add("");
                    _al.Add("PRTF(ALIGN,C)");
                    _al.Add(clsConfig.codevals("CF120", 20));
                    _al.Add("PRTF(ALIGN,L)");
                    // Only VN106 has extra footer text, the refund policy, and only when a card
                    // payment was printed.
                    switch (_pay.vncode)
                    {
                        case "VN106":
                            if (tipAmt)
                            {
                                 _al.Add("PRTF(ALIGN,C)");
                                _al.Add("");
                                _al.Add(strRefundPolicytMsg);
                                _al.Add("PRTF(ALIGN,N)");
                            }                       
                            break;
                   } 

                    // CF120 item 13 adds a CODE128 barcode of the check number, sent as raw
                    // printer commands converted to strings with the default encoding.
                    if (clsConfig.codevals("CF120", 13).ToString() == "1")
                    {
                        _al.Add("PRTF(ALIGN,C)");
                        _al.Add(Encoding.Default.GetString(new byte[] { 0x1d, 0x68, 80 })); //바코드 높이
                        _al.Add(Encoding.Default.GetString(new byte[] { 0x1d, 0x77, 0x02 })); //넓이
                        // The barcode encodes CHECK_NO from its third character on. The readable
                        // text below splits it after eight characters, so a 12-character number
                        // "001234567890" encodes "1234567890" and reads "00123456-7890". The check
                        // number must have at least 8 characters.
                        _al.Add(PrintXP.POSPrinter.EpsonESCCommand.PrintBarcode1(PrintXP.POSPrinter.EpsonESCCommand.BarcodeType1.CODE128, ds.Tables[0].Rows[0]["CHECK_NO"].ToString().Substring(2)));
                        _al.Add(ds.Tables[0].Rows[0]["CHECK_NO"].ToString().Substring(0, 8) + "-" + ds.Tables[0].Rows[0]["CHECK_NO"].ToString().Substring(8));
                        _al.Add("");
                    }
                    RAMT.Dispose();
                }

                _al.Add("PRTF(ALIGN,C)");
                _al.Add("PRTF(FONT,0)");
                // Every copy ends with its copy label, six line feeds and a cut, whether or not
                // the payment section was printed.
                if (Customer)
                {
                    _al.Add("Customer Copy");
                }
                else
                {
                    _al.Add("Merchant Copy");
                }
                _al.Add("PRTF(LINEFEED,6)");
                _al.Add("PRTF(CUT,F)");
                // The per-copy DataSet is released before the next copy runs its own query.
                ds.Dispose();
            }

        }
    }
}
