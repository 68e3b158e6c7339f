/*
 * Builds and outputs the final check for one sale, identified by its HDATE and HNO values.
 * Direct_MakeFinalCheck reads the sale header, item lines, sizes, sub-lines, modifiers, payment
 * rows and house-account totals in one batched query. It then appends printer commands, each a
 * string array from DocumentPrinter.GetContent, to a single content list in the exact order they
 * should appear on paper. Store settings read through clsConfig.codevals decide which blocks
 * appear and how they are laid out. The finished list is rendered to a bitmap, sent to the receipt
 * printer with a copy count, or mailed as a bill, depending on the caller's flag and the
 * configured R00 port.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Text;
using ZENMETOR.Util;
using Models.Enum;
using PrintXP.POSPrinter;
using POPsAPI.Helper;
using POPsMiddleEast_Certify.Helper;

namespace POPsAPI.Common
{
    public partial class OrdCommon
    {
        /// <summary>
        /// Returns a bitmap only when getRecepitImage is true; after printing or emailing, and
        /// whenever the batched query fails, it returns null. _pay is both read and written. The
        /// method reads it for processor-specific lines such as vncode, approval date, terminal IDs
        /// and EMV fields, and sets its Swiped, Chip and strcodeCP fields from each card payment
        /// row. Customer chooses between the customer copy and the merchant copy with the signature
        /// area. The separate vncode parameter is consulted only for gift payment rows, and
        /// remBalance is printed as the gift balance when that parameter is not VN200.
        /// </summary>
        public Bitmap Direct_MakeFinalCheck(string _hdate, string _hno, string _type, Models.PAYINFO _pay, Boolean Reprint, Models.Enum.PrintTypeEnum _enmPrintType, bool chgPay, bool Customer, double remBalance, string vncode,POPs.TABLEINFO m_tinfo,string posID = null, bool getRecepitImage = false)
        {
          

            #region 변수선언
            String strform = String.Empty;        // 각종 계산 포맷
            // strform is filled by reference from format code 110. It is the numeric format
            // applied to every amount printed below, so changing that setting changes all money
            // columns together.
            clsConfig.getformat("110", ref strform);
            // Only a written card payment block sets this to true. At the end it gates the VN106
            // refund-policy memo, so that memo needs at least one card payment on the check.
            bool printed = false;   //한번 이라도 인쇄된 경우에만 메모를 보여주기 위한 변수
            // Quotes are doubled in these copies because they are spliced into the string-built
            // SQL statements below, and null becomes an empty string first. The parameterised
            // batch later binds the raw _hdate and _hno values instead.
            string sqlHdate = (_hdate ?? string.Empty).Replace("'", "''");
            string sqlHno = (_hno ?? string.Empty).Replace("'", "''");
            #endregion

            // Looks up the sale's customer code. The NOT clause excludes sales whose customer code
            // is 10000000, so such a sale yields no code here and the customer lookups that follow
            // are made without one.
            string custCode = clsDBProcess.DBSelect(
                    "SELECT CUSTOMER_CODE FROM SALE_H " + Environment.NewLine +
                    "WHERE HDATE = '" + sqlHdate + "' AND HNO = '" + sqlHno + "'  " + Environment.NewLine +
                    "AND NOT (CUSTOMER_CODE = '10000000')",
                 true);
            // Escaped copy of the customer code, used by the string-built customer, point and
            // email queries further down.
            string sqlCustCode = (custCode ?? string.Empty).Replace("'", "''");

            string selempcode = string.Empty;

            // Field 7 of CF124 selects which SALE_H employee column names the staff member:
            // SERVER_EMPCODE when it is 1, REG_EMPCODE otherwise. The column name is spliced into
            // the lookup below and into the batched header query, and the same flag later picks
            // the header layout.
            if (clsConfig.codevals("CF124", 7) == "1")
            {
                selempcode = "SERVER_EMPCODE";
            }
            else
            {
                selempcode = "REG_EMPCODE";
            }
            // Reads the chosen employee code into a CHAR(6) variable and resolves its name with
            // F_GETEMPNAME in one round trip. This result is printed only when CF124 field 7 is 1;
            // the other layout uses EMPNAME from the batch instead.
            string serverempname = clsDBProcess.DBSelect(
                        @"DECLARE @SERVER CHAR(6) " + Environment.NewLine +
                        "SELECT @SERVER = (select " + selempcode + " FROM SALE_H " + Environment.NewLine +
                        "WHERE HDATE = '" + sqlHdate + "' AND HNO = '" + sqlHno + "')  " + Environment.NewLine +
                        "SELECT dbo.F_GETEMPNAME(@SERVER) ",
                     true);

            // custpoint is the customer's balance, added points minus used points. custpoint2 is
            // the points added by this sale. Each is printed only when it parses above zero, and
            // only inside the member block.
            string custpoint = clsDBProcess.DBSelect(string.Format("SELECT (ADDPOINT - USEPOINT) AS POINT FROM CUSTOMER WHERE CUSTOMER_CODE = '{0}'", sqlCustCode), true);
            string custpoint2 = clsDBProcess.DBSelect(string.Format("SELECT ADDPOINT FROM SALE_H WHERE HDATE = '{0}' AND HNO = '{1}'", sqlHdate, sqlHno), true);



            //고객.
            ArrayList custret = new ArrayList();
            string custname = string.Empty;
            string custcard = string.Empty;

            // A return of 0 from DBSelect is treated as success, with custret holding one string
            // array per row; the first row supplies the display name and card number. When the
            // call fails or returns no row, both stay empty, and an empty custcard leaves out the
            // whole member block on the receipt.
            if (clsDBProcess.DBSelect(string.Format("SELECT dbo.F_GETCUSTOMERNAME(CUSTOMER_CODE) AS CUSTOMER_NAME, CUSTOMER_CARD FROM CUSTOMER WHERE CUSTOMER_CODE = '{0}' ", sqlCustCode), custret, true) == 0 && custret.Count > 0)
            {
                custname = ((String[])custret[0])[0].ToString();
                custcard = ((String[])custret[0])[1].ToString();
            }

            // The copy count comes from field 3 of CF120 and defaults to 1 when blank; a
            // non-numeric value makes Convert.ToInt32 throw. A configured 0 is raised to 1 only
            // when _type is empty. With any other _type, 0 means the loop below never runs and the
            // method returns null without output.
            int printcount = string.IsNullOrEmpty(clsConfig.codevals("CF120", 3)) ? 1 : Convert.ToInt32(clsConfig.codevals("CF120", 3));
            if (_type == "" && printcount == 0)
            {
                printcount = 1;
            }
            // content is the ordered command list that becomes the receipt. builder is constructed
            // over that same list, and its calls are interleaved with direct content.Add calls, so
            // the order of the statements below is the order of the lines on paper.
            List<string[]> content;
            ReceiptBuilder<PrintXP.POSPrinter.DocumentPrinter> builder;
            // The body ends with return image, so at most one pass runs. Extra copies come from
            // passing printcount to PrintData, not from repeating this loop.
            for (int cnt = 0; cnt < printcount; cnt++)
            {

                // The batched SELECTs produce seven result tables in a fixed order, and the rest
                // of the method indexes them by position: 0 header, 1 top-level items, 2 sizes, 3
                // sub-lines, 4 modifiers, 5 payments and 6 house-account totals. Adding or
                // reordering a statement shifts these indexes for this method and for the
                // Item_Print helpers that receive ds.
                DataSet ds = new DataSet();
                StringBuilder proc = new StringBuilder();
                // Header row: SUBTOTAL is AMT minus DC_AMT. TAX adds three tax columns plus
                // delivery-charge and surcharge tax. The left join brings in the SALE_DC row whose
                // SALE_DID is 0, so several such discount rows produce several header rows.
                proc.AppendLine("SELECT dbo.F_GETEMPNAME(" + selempcode + ") AS EMPNAME ");
                proc.AppendLine(", CHECK_LINK as CHECK_NO ");
                proc.AppendLine(", dbo.F_GETTABLENAME(TAB_CODE) AS TABLENAME ");
                proc.AppendLine(", (OH.AMT-OH.DC_AMT) as SUBTOTAL,(TAX1+TAX2+TAX3+DEL_CHARGE_TAX+SURCHARGE_TAX) as TAX,(TAMT) as TOTALDUE,SDC.BAS_DC,SDC.DC_AMT, OH.BUSI_TYPE ");
                proc.AppendLine(", OH.SURCHARGE, OH.DEL_CHARGE, OH.TIP_AMT, OH.REG_DATE,OH.Coupon, OH.CAR_NUMBER ");
                proc.AppendLine("FROM SALE_H OH ");
                proc.AppendLine("LEFT OUTER JOIN SALE_DC SDC ON SDC.HDATE = OH.HDATE AND SDC.HNO = OH.HNO AND SDC.SALE_DID = '0' ");
                proc.AppendLine("WHERE OH.HDATE = @hdate AND OH.HNO = @hno");
                proc.AppendLine("");

                // Top-level lines (LNO 0). A non-weighed item with quantity 0.5 is turned into a
                // half portion: quantity 1, ' (Half)' appended to NAME1 and to a non-blank NAME2,
                // and the unit price halved. For example, SPRICE 12.00 at 0.5 prints as 1 x 'NAME
                // (Half)' at 6.00 with HALF set to 1.
                proc.AppendLine("SELECT CASE WHEN ITEM.WEIGHTCHK =0 AND OD.QTY = 0.5 THEN 1 ELSE OD.QTY END AS QTY ");
                proc.AppendLine(", CASE WHEN ITEM.WEIGHTCHK =0 AND OD.QTY = 0.5 THEN NAME1 + ' (Half)' ELSE NAME1 END AS NAME1 ");
                proc.AppendLine(", CASE WHEN ITEM.WEIGHTCHK =0 AND OD.QTY = 0.5 AND ITEM.NAME2 <> '' AND ITEM.NAME2 IS NOT NULL THEN ITEM.NAME2 + ' (Half)' ELSE ITEM.NAME2 END AS NAME2 ");
                proc.AppendLine(", CASE WHEN ITEM.WEIGHTCHK =0 AND OD.QTY = 0.5 THEN OD.SPRICE * 0.5 ELSE OD.SPRICE END AS PRICE ");
                // MPRICE is SPRICE minus PRICE. Each line's own discount and its description
                // columns come through the SNO join below.
                proc.AppendLine(", LNO, SDC.DC_AMT, BD.NAME, BD.FILED1, BD.FILED2, OD.SNO, ITEM.WEIGHTCHK, OD.SPRICE - OD.PRICE AS MPRICE ");
                proc.AppendLine(", CASE WHEN ITEM.WEIGHTCHK =0 AND OD.QTY = 0.5 THEN 1 ELSE 0 END AS HALF, OD.IsEntertainer ");
                proc.AppendLine("FROM SALE_D OD ");
                proc.AppendLine("JOIN ITEM ON OD.ITEM_SUBMENU = ITEM.ITEM_CODE");
                proc.AppendLine("LEFT OUTER JOIN SALE_DC SDC ON OD.HDATE = SDC.HDATE AND OD.HNO = SDC.HNO AND SDC.SALE_DID = OD.SNO");
                // The discount code is split into a two-character header code and a
                // three-character detail code. DC000, for instance, is matched as BASH_CODE DC
                // with BASD_CODE 000.
                proc.AppendLine("LEFT OUTER JOIN BAS_D BD ON BD.BASH_CODE = LEFT(SDC.BAS_DC, 2) AND BD.BASD_CODE = RIGHT(SDC.BAS_DC, 3)");
                proc.AppendLine("WHERE OD.HDATE = @hdate AND OD.HNO = @hno AND LNO = 0");
                proc.AppendLine("");

                // Size names: ItemSize is matched against BASH_CODE concatenated with the
                // BASD_CODE text, and rows come back ordered by LNO.
                proc.AppendLine("SELECT OD.HDATE, OD.HNO, OD.SNO, OD.LNO, BD.NAME AS NAME ");
                proc.AppendLine("FROM SALE_D OD");
                proc.AppendLine("JOIN ITEM_SIZE MS ON OD.ITEM_CODE = MS.ItemCode AND MS.SizeCode=OD.ItemSize");
                proc.AppendLine("JOIN BAS_D BD ON OD.ItemSize = BD.BASH_CODE + CONVERT(VARCHAR, BD.BASD_CODE)");
                proc.AppendLine("WHERE OD.HDATE = @hdate AND OD.HNO = @hno");
                proc.AppendLine("ORDER BY OD.LNO");

                // Sub-lines: every row whose LNO is not 0, with raw quantity and price and without
                // the half-portion rewrite.
                proc.AppendLine("SELECT OD.QTY,NAME1,ITEM.NAME2,OD.PRICE,LNO,OD.SNO  FROM SALE_D OD ");
                proc.AppendLine("JOIN ITEM ON OD.ITEM_SUBMENU = ITEM.ITEM_CODE ");
                proc.AppendLine("WHERE HDATE = @hdate AND HNO = @hno AND NOT(LNO = 0)");
                proc.AppendLine("");

                // Modifier lines are labelled as the additional-code name, a dash, then the
                // modifier name. When the header and entity codes are 9999 and 999999, the
                // free-text MODIFIER_ENTITY_UNAME replaces the catalogue name. Rows are ordered by
                // TNO.
                proc.AppendLine("SELECT OM.HDATE, OM.HNO, OM.SNO, OM.LNO");
                proc.AppendLine("     , BD.NAME + ' - ' +  CASE WHEN OM.MODIFIER_HCODE = '9999' AND OM.MODIFIER_ECODE = '999999' THEN MODIFIER_ENTITY_UNAME ELSE MODE.NAME END  AS NAME ");
                proc.AppendLine("FROM SALE_M OM");
                proc.AppendLine("JOIN MODIFIER_ENTITY MODE ON OM.MODIFIER_ECODE = MODE.MODIFIER_ECODE");
                proc.AppendLine("JOIN ITEM ON MODE.ITEM_CODE = ITEM.ITEM_CODE");
                proc.AppendLine("JOIN BAS_D BD ON OM.ADDITIONAL_CODE = BD.BASH_CODE + CONVERT(VARCHAR(4), BD.BASD_CODE)");
                proc.AppendLine("WHERE OM.HDATE = @hdate AND OM.HNO = @hno");
                proc.AppendLine("ORDER BY OM.TNO");
                proc.AppendLine("");

                // Payment rows are wrapped in a derived table so the print-type filter below can
                // be appended as an outer WHERE. RE_AMT, the credit balance, is only filled for
                // pay types named GIFT, because the CREDIT join carries that condition.
                proc.AppendLine("SELECT * FROM (");
                proc.AppendLine("SELECT BD.NAME, BD.FILED20, APPAMT, APPTYPE, IDSTR, APPNO");
                proc.AppendLine(", CARDCOMPANY_NAME, (CR.IS_AMT - CR.US_AMT) AS RE_AMT");
                proc.AppendLine(", COMPANYNO, IN_NAME, EXPDATE, CARDCOMPANY_CODE, CARDSWIP, FIELD13");
                proc.AppendLine(", RECALL_END, SNO, CANCEL_SNO, CASH_PAID, CASH_CHANGE ");
                proc.AppendLine("FROM SALE_AC OA");
                proc.AppendLine("JOIN BAS_D BD ON OA.PAY_TYPE = BASH_CODE+CONVERT(VARCHAR(4),BASD_CODE)");
                proc.AppendLine("LEFT OUTER JOIN CREDIT CR ON CR.CREDIT_NO = OA.IDSTR AND BD.NAME = 'GIFT' ");
                proc.AppendLine("WHERE OA.HDATE = @hdate AND OA.HNO = @hno ) AS A ");

                // animalReceipt keeps rows that are neither recalled nor cancelled (CANCEL_SNO 0).
                // chargedInfo keeps non-recalled rows that do carry a cancel number. Every other
                // print type lists all payment rows of the sale.
                switch (_enmPrintType)
                {
                    case Models.Enum.PrintTypeEnum.animalReceipt:
                        proc.AppendLine("WHERE A.RECALL_END IS NULL AND A.CANCEL_SNO = 0");
                        break;
                    case Models.Enum.PrintTypeEnum.chargedInfo:
                        proc.AppendLine("WHERE A.RECALL_END IS NULL AND A.CANCEL_SNO <> 0");
                        break;
                }
                // Row order by SNO is the order in which payment blocks print, and it decides
                // which cash row counts as the last one in the delivery check below.
                proc.AppendLine("ORDER BY A.SNO");

                // House-account totals for the customer: CMM13 summed as ACCOUNT, CMM15 as
                // ACCOUNTSETTLEMENT, and their difference as RECEIVABLE. Table 6 is read only for
                // a payment named HOUSE ACCOUNT, and only its row 0.
                proc.AppendLine("SELECT SUM(CMM13) AS ACCOUNT, SUM(CMM15) AS ACCOUNTSETTLEMENT, (SUM(CMM13) - SUM(CMM15)) AS RECEIVABLE");
                proc.AppendLine("FROM CMM");
                proc.AppendLine("WHERE CUSTOMER_CODE = @customer_code");
                proc.AppendLine("GROUP BY CUSTOMER_CODE");

                // The batch binds date, number and customer code as parameters rather than
                // splicing them in, so it uses the raw values instead of the quote-doubled copies.
                SqlCommand cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@hdate", SqlDbType.Char).Value = _hdate;
                cmd.Parameters.AddWithValue("@hno", SqlDbType.Char).Value = _hno;
                cmd.Parameters.AddWithValue("@customer_code", SqlDbType.Char).Value = custCode;
                cmd.CommandText = proc.ToString();

                // A failed batch is logged and ends the method with null before any printer or
                // email output is produced.
                if (clsDBProcess.DBSelect(cmd, ds, true) != 0)
                {
                    clsUtil.writeerrlog("Error");
                    return null;
                }

                content = new List<string[]>();

                // sum_cp_dc first holds the DC000 discount. orderlevel_Discount holds the other
                // header-level discount, and dptrcode holds its code.
                double sum_cp_dc = 0;
                double orderlevel_Discount = 0;
                string dptrcode = string.Empty;

                // With several header rows, each later row overwrites the value set by an earlier
                // one of the same kind, so only the last DC000 row and the last other discount row
                // count.
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    if (row["BAS_DC"].ToString() == "DC000") //카트라인 디씨
                    {
                        sum_cp_dc = clsUtil.str2float(row["DC_AMT"].ToString());
                    }
                    else
                    {
                        orderlevel_Discount = clsUtil.str2float(row["DC_AMT"].ToString());
                        dptrcode = row["BAS_DC"].ToString();
                    }

                }
                // The tax caption is FILED1 of setting CF 101; it labels the tax line printed
                // further down.
                string dphate = clsDBProcess.DBSelect("SELECT FILED1 FROM BAS_D WHERE BASH_CODE = 'CF' AND BASD_CODE = '101'", true);
                // Row 0 is read without a row-count check, so a sale with no SALE_H row throws
                // here. Amounts are parsed and reformatted with strform, and later checks parse
                // these strings again.
                string tax = clsUtil.str2float(ds.Tables[0].Rows[0]["TAX"].ToString()).ToString(strform);
                string totaldue = clsUtil.str2float(ds.Tables[0].Rows[0]["TOTALDUE"].ToString()).ToString(strform);
                string subTotal = clsUtil.str2float(ds.Tables[0].Rows[0]["SUBTOTAL"].ToString()).ToString(strform);
                string surcharge = clsUtil.str2float(ds.Tables[0].Rows[0]["SURCHARGE"].ToString()).ToString(strform);
                string delcharge = clsUtil.str2float(ds.Tables[0].Rows[0]["DEL_CHARGE"].ToString()).ToString(strform);
                string busitype = ds.Tables[0].Rows[0]["BUSI_TYPE"].ToString();
                string tipamout = clsUtil.str2float(ds.Tables[0].Rows[0]["TIP_AMT"].ToString()).ToString(strform);
                string curbSide = ds.Tables[0].Rows[0]["CAR_NUMBER"].ToString();

                content.Clear();
                // Field 1 of CF120 puts the logo image command at the very top.
                if (clsConfig.codevals("CF120", 1) == "1")
                    content.Add(DocumentPrinter.GetContent("IMAGE", "", ""));

                content.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                content.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
                builder = new ReceiptBuilder<DocumentPrinter>(content);

                // Store text from CF100 field 1 is printed large and centred, followed by an
                // optional second large line from field 15.
                builder.AddRichString(clsConfig.codevals("CF100", 1), 5, 5, Alignment.Middle, "STORENAME");
                builder.AddEmptyLine();

                if (!string.IsNullOrEmpty(clsConfig.codevals("CF100", 15)))
                {
                    builder.AddRichString(clsConfig.codevals("CF100", 15), 5, 5, Alignment.Middle, "");
                    builder.AddEmptyLine();
                }

                content.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));

                // Smaller store text: field 4 on its own line, then fields 11, 12 and 5 joined by
                // spaces on one line when any of them is set. A blank field still leaves its
                // separating space.
                if (clsConfig.codevals("CF100", 4).Length > 0)
                {
                    content.Add(DocumentPrinter.GetContent("STR", "", clsConfig.codevals("CF100", 4)));
                }

                if (clsConfig.codevals("CF100", 11).Length > 0 || clsConfig.codevals("CF100", 12).Length > 0 || clsConfig.codevals("CF100", 5).Length > 0)
                {
                    content.Add(DocumentPrinter.GetContent("STR", "", clsConfig.codevals("CF100", 11) + " "
                        + clsConfig.codevals("CF100", 12) + " "
                        + clsConfig.codevals("CF100", 5)));


                }

                if (clsConfig.codevals("SR102", 1).Length > 0)
                {
                    builder.AddRichString(clsConfig.codevals("SR102", 1), 1, 1, Alignment.Middle, "");
                }
                builder.AddEmptyLine();

                // For VN106 payments with an approval date, the string is cut by position:
                // characters 0-3 year, 4-5 month, 6-7 day, 8-9 hour, 10-11 minute and 12-13
                // second. It is printed as month/day/year followed by the time. A string shorter
                // than 14 characters throws ArgumentOutOfRangeException. Refund checks prefix
                // message 6259, and merchant and terminal IDs follow on one two-column line.
                if (_pay.vncode == "VN106" && !string.IsNullOrEmpty(_pay.strappdate))
                {
                    string strdate = _pay.strappdate;
                    string strDateVal = strdate.Substring(0, 4);
                    string strMonthVal = strdate.Substring(4, 2);
                    string strDayVal = strdate.Substring(6, 2);

                    string strHourVal = strdate.Substring(8, 2);
                    string strMinuteDateval = strdate.Substring(10, 2);
                    string strSecondVal = strdate.Substring(12, 2);

                    content.Add(DocumentPrinter.GetContent("STR", "", ""));

                    if (_enmPrintType == PrintTypeEnum.refund)
                    {
                        content.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6259") + " : " + strMonthVal + " /" + strDayVal + "/" + strDateVal + " " + strHourVal + ":" + strMinuteDateval + ":" + strSecondVal));
                    }
                    else
                    {
                        content.Add(DocumentPrinter.GetContent("STR", "", strMonthVal + "/" + strDayVal + "/" + strDateVal + " " + strHourVal + ":" + strMinuteDateval + ":" + strSecondVal));
                    }

                    content.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6255") + " : " + _pay.MerchantID, clsConfig.getprintmsg("6260") + " : " + _pay.TerminalID)));
                }
                // Trial registrations get a reverse-printed demo banner in bold.
                if (ActiviationHelper.GetInfo().Type == RegType.Trial)
                {
                    content.Add(DocumentPrinter.GetContent("STR", "", ""));
                    content.Add(DocumentPrinter.GetContent("FONT", "BOLD5", ""));
                    content.Add(DocumentPrinter.GetContent("STR", "REVR", "This is demo version.    "));
                }
                content.Add(DocumentPrinter.GetContent("STR", "", ""));
                content.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
                // The title depends on the print type. For chargedInfo, VN103 uses message 5373
                // and every other processor uses 6048. Print types not listed here print no title.
                switch (_enmPrintType)
                {
                    case PrintTypeEnum.animalReceipt:
                        PrintLineInTwoLanguages(content, clsConfig.getprintmsg("1443"), 3, 3, Alignment.Middle);
                        break;
                    case PrintTypeEnum.plzRecieve:
                        PrintLineInTwoLanguages(content, clsConfig.getprintmsg("6047"), null, null, Alignment.Left);
                        break;
                    case PrintTypeEnum.chargedInfo:
                        if (_pay.vncode == "VN103")
                        {
                            PrintLineInTwoLanguages(content, clsConfig.getprintmsg("5373"), null, null, Alignment.Left);
                        }
                        else
                        {
                            PrintLineInTwoLanguages(content, clsConfig.getprintmsg("6048"), null, null, Alignment.Left);
                        }
                        break;
                    case PrintTypeEnum.refund:
                        PrintLineInTwoLanguages(content, clsConfig.getprintmsg("1443"), null, null, Alignment.Left);
                        break;
                }
                // Reprints add message 5309, upper-cased, in bold below the title.
                if (Reprint == true)
                {
                    content.Add(DocumentPrinter.GetContent("STR", "", ""));
                    content.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                    PrintLineInTwoLanguages(content, clsConfig.getprintmsg("5309").ToUpper(), null, null, Alignment.Left);
                }
                content.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
                content.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                content.Add(DocumentPrinter.GetContent("STR", "", ""));

                // The masked check number is centred unless the payment is VN105 or VN103 or CF120
                // field 19 is 1.
                if (_pay.vncode != "VN105" && _pay.vncode != "VN103" && clsConfig.codevals("CF120", 19) != "1")
                {
                    //checkno중앙 
                    content.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
                    content.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                    content.Add(DocumentPrinter.GetContent("STR", "", MaskCheckNo(ds.Tables[0].Rows[0]["CHECK_NO"].ToString())));
                    content.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
                    content.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                    content.Add(DocumentPrinter.GetContent("STR", "", ""));
                }

                // VN105 and VN103 payments with an approval date print the merchant ID, then the
                // current time beside the POS ID, then a processor-specific pair. VN105 prints
                // batch and invoice numbers; VN103 prints strTroutID and the invoice number. The
                // date string is sliced as in the VN106 block, so it must also be at least 14
                // characters long.
                if (_pay.vncode == "VN105" && !string.IsNullOrEmpty(_pay.strappdate) ||
                    _pay.vncode == "VN103" && !string.IsNullOrEmpty(_pay.strappdate))
                {
                    string strdate = _pay.strappdate;

                    string strDateVal = strdate.Substring(0, 4);
                    string strMonthVal = strdate.Substring(4, 2);
                    string strDayVal = strdate.Substring(6, 2);

                    string strHourVal = strdate.Substring(8, 2);
                    string strMinuteDateval = strdate.Substring(10, 2);
                    string strSecondVal = strdate.Substring(12, 2);

                    content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                    content.Add(DocumentPrinter.GetContent("STR", "", ""));
                    content.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6255") + " : " + _pay.MerchantID));
                    content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));

                    content.Add(DocumentPrinter.GetContent
                   ("STR", "ALIGNDOUBLE", Str2Content(DateTime.Now.ToString(), clsConfig.getprintmsg("6256") + " : " + posID)));
                    if (_pay.vncode == "VN105")
                    {
                        content.Add(DocumentPrinter.GetContent
                        ("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6261") + " : " + _pay.BatchNum, clsConfig.getprintmsg("6257") + " #: " + _pay.InvoiceNum)));

                    }
                    if (_pay.vncode == "VN103")
                    {

                        content.Add(DocumentPrinter.GetContent
                       ("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6225") + " : " + _pay.strTroutID, clsConfig.getprintmsg("6257") + " #: " + _pay.InvoiceNum)));

                    }

                }
                else
                {
                    // All other cases print only the POS ID, in the right-hand column.
                    content.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(" ", clsConfig.getprintmsg("6256") + " : " + posID)));
                }

                // A non-blank CAR_NUMBER adds a bold line captioned with message 6585.
                if (!String.IsNullOrWhiteSpace(curbSide))
                {
                    content.Add(DocumentPrinter.GetContent("FONT", "BOLD2", ""));
                    content.Add(DocumentPrinter.GetContent("STR", "STR", clsConfig.getprintmsg("6585") + " : " + curbSide));
                }

                content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));


                // Order-type label. E uses message 5451 and T uses the table name; both become
                // five spaces when CF124 field 11 is 1. R uses message 1137, and any other type
                // uses the table name. The label is also compared with DELIVERY in the cash
                // payment case below.
                string busitypestr = string.Empty;
                if (ds.Tables[0].Rows[0]["BUSI_TYPE"].ToString() == "E")
                {
                    if (clsConfig.codevals("CF124", 11) != "1")
                    {
                        busitypestr = clsConfig.getprintmsg("5451");
                    }
                    else
                    {
                        busitypestr = "     ";
                    }
                }
                else if (ds.Tables[0].Rows[0]["BUSI_TYPE"].ToString() == "T")
                {
                    if (clsConfig.codevals("CF124", 11) != "1")
                    {
                        busitypestr = ds.Tables[0].Rows[0]["TABLENAME"].ToString();
                    }
                    else
                    {
                        busitypestr = "     ";
                    }
                }
                else if (ds.Tables[0].Rows[0]["BUSI_TYPE"].ToString() == "R")
                {
                    busitypestr = clsConfig.getprintmsg("1137");
                }
                else
                {
                    busitypestr = ds.Tables[0].Rows[0]["TABLENAME"].ToString();
                }

                // With CF124 field 7 on, the label and the server name are printed through the
                // builder, preceded by a secondary-language label when PrintTranslation allows it.
                // Otherwise the label and EMPNAME from the header query go through
                // PrintDoubleLineInTwoLanguages. Both branches print an employee name, taken from
                // separately queried sources.
                if (clsConfig.codevals("CF124", 7) == "1")
                {


                    if (PrintTranslation.CanPrintInSecondLanguage)
                    {
                        builder.AddDoubleAlignmentRichString(PrintTranslation.GetWordBySecondaryLanguage(busitypestr), "", 3, 3);
                    }

                    builder.AddDoubleAlignmentRichString(PrintTranslation.GetWordByPrimaryLanguage(busitypestr), serverempname, 3, 3);
                }
                else
                {
                    PrintDoubleLineInTwoLanguages(content, busitypestr, ds.Tables[0].Rows[0]["EMPNAME"].ToString(), null, 2);
                }



                content.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));

                // The boolean returned by PrintTIN decides whether a separator line follows.
                if (PrintTIN(content))
                {
                    builder.AddLine(1);
                }
                

               

                
                content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));



                // Items are listed only when CF124 field 6 is 1. CF120 field 2 selects the F1100
                // or F1101 layout, and field 10 picks the alternate helper of each. Any other
                // layout code prints no items but still draws the closing rule. When listing is
                // off, message 5386 is printed instead.
                if (clsConfig.codevals("CF124", 6) == "1")
                {
                    switch (clsConfig.codevals("CF120", 2))
                    {
                        case "F1100":
                            if (clsConfig.codevals("CF120", 10) == "1")
                            {
                                Item_Print2(ds, content, _enmPrintType, "R");
                                break;
                            }
                            Item_Print(ds, content, _enmPrintType, "R");
                            break;
                        case "F1101":
                            if (clsConfig.codevals("CF120", 10) == "1")
                            {
                                Item_2Line_Print2(ds, content, _enmPrintType);
                                break;
                            }
                            Item_2Line_Print(ds, content, _enmPrintType);
                            break;
                        default:
                            break;



                    }
                    content.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                }
                else
                {

                    content.Add(DocumentPrinter.GetContent("FONT", "BOLD2", ""));
                    content.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
                    PrintLineInTwoLanguages(content, clsConfig.getprintmsg("5386"), null, null, Alignment.Left);
                    content.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                    content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                }
                content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));


                //할인
                if (sum_cp_dc != 0 || orderlevel_Discount != 0)
                {
                    if (dptrcode != "")
                    {
                        string bscd = clsConfig.codevals(dptrcode, 1);
                        string pnch = clsConfig.codevals(dptrcode, 2);
                        string bscdstr = "";
                        if (bscd != "")
                        {
                            bscdstr = "(" + clsUtil.str2float(bscd).ToString() + "%)";
                        }
                        if (pnch != "")
                        {
                            bscdstr = "(" + clsUtil.str2float(pnch).ToString(strform) + ")"; ;
                        }
                        if (bscdstr != "")
                        {
                            content.Add(DocumentPrinter.GetContent
                           ("STR", "ALIGNDOUBLE", Str2Content(clsConfig.codeval(dptrcode), "-" + orderlevel_Discount.ToString(strform))));
                        }
                    }
                    if (sum_cp_dc != 0)
                    {
                        PrintDoubleLineInTwoLanguages(content, clsConfig.getprintmsg("5254"), sum_cp_dc.ToString(strform));
                    }
                }
                // Item-level discounts are added onto sum_cp_dc. A weighed item adds DC_AMT as it
                // is; any other item multiplies it by QTY, so DC_AMT 1.50 on QTY 3 adds 4.50. QTY
                // is the rewritten column, so a half portion counts as 1.
                foreach (DataRow row in ds.Tables[1].Rows)//orderitem discount
                {
                    if (clsUtil.str2float(string.IsNullOrEmpty(row["DC_AMT"].ToString()) ? "0" : row["DC_AMT"].ToString()) != 0)
                    {
                        if (row["WEIGHTCHK"].ToString() == "1")
                        {
                            sum_cp_dc += clsUtil.str2float(row["DC_AMT"].ToString());
                        }
                        else
                        {
                            sum_cp_dc += clsUtil.str2float(row["DC_AMT"]) * clsUtil.str2float(row["QTY"]);
                        }
                    }
                }

                // After this addition sum_cp_dc is the whole discount. The first total line adds
                // it back onto the discounted subtotal: SUBTOTAL 45.00 with 5.00 of discount
                // prints 50.00, then -5.00, then 45.00 on the lines below.
                sum_cp_dc += orderlevel_Discount;
                PrintDoubleLineInTwoLanguages(content, clsConfig.getprintmsg("1595"), " : " + clsUtil.str2float(clsUtil.str2float(subTotal) + sum_cp_dc).ToString(strform));
                if (sum_cp_dc != 0 || orderlevel_Discount != 0)
                {
                    
                    PrintDoubleLineInTwoLanguages(content, clsConfig.getprintmsg("6046"), " : -" + sum_cp_dc.ToString(strform));

                    content.Add(DocumentPrinter.GetContent
                    ("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1645") + " : ", subTotal)));
                }

                //서차지
                if (clsUtil.str2float(surcharge) > 0)
                {
                    PrintDoubleLineInTwoLanguages(content, clsConfig.getprintmsg("6233"), " : " + surcharge);
                }

                //배달비
                if (busitype == "R")
                {
                    PrintDoubleLineInTwoLanguages(content, clsConfig.getprintmsg("1517"), " : " + delcharge);
                }

                //팁
                if (clsUtil.str2float(tipamout) != 0)
                {
                    PrintDoubleLineInTwoLanguages(content, clsConfig.getprintmsg("5257"), " : " + tipamout);
                }

                // Stays -1 unless the member block records the index of its last line. A HOUSE
                // ACCOUNT payment then removes that single entry from content.
                int cntCheckSaleTipAmtLine = -1;
                
                    // The tax line is printed on every check, captioned with the CF 101 text.
                    PrintDoubleLineInTwoLanguages(content, dphate, " : " + tax);

                // Coupon text from the header row is printed when present.
                if (!string.IsNullOrEmpty(ds.Tables[0].Rows[0]["Coupon"]?.ToString()))
                {
                    PrintDoubleLineInTwoLanguages(content, clsConfig.getprintmsg("5625"), ds.Tables[0].Rows[0]["Coupon"]?.ToString(), 1);
                }

                // chargedInfo and refund checks leave out the total-due line and its rule.
                if (!(_enmPrintType == PrintTypeEnum.chargedInfo || _enmPrintType == PrintTypeEnum.refund))
                {
                    content.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                    content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                    PrintDoubleLineInTwoLanguages(content, clsConfig.getprintmsg("1594"), " : " + totaldue);
                }

                // VN103 debit payments with a cashback value print it under message 6234.
                if (_pay.vncode == "VN103" && _pay.strcpname == "DEBIT" && _pay.Cashback != "")
                {

                    content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));

                    PrintDoubleLineInTwoLanguages(content, clsConfig.getprintmsg("6234"), " : " + _pay.Cashback);

                }

                // Member block, printed only when a card number was found. It shows a caption,
                // then the card number and the name, each in secondary and primary language.
                // Points earned by this sale and the current balance follow when they are
                // positive.
                if (!string.IsNullOrEmpty(custcard))
                {
                    content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                    content.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                    PrintLineInTwoLanguages(content, clsConfig.getprintmsg("6090"), null, null, Alignment.Left);
                    content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                    PrintLineInSecondaryLanguage(content, clsConfig.getprintmsg("6091") + " : " + custcard);
                    PrintLineInPrimaryLanguage(content, clsConfig.getprintmsg("6091") + " : " + custcard);
                    PrintLineInSecondaryLanguage(content, clsConfig.getprintmsg("1649") + " : " + custname);
                    PrintLineInPrimaryLanguage(content, clsConfig.getprintmsg("1649") + " : " + custname);

                    if (clsUtil.str2float(custpoint2) > 0)
                        PrintDoubleLineInTwoLanguages(content, clsConfig.getprintmsg("2100"), " : " + clsUtil.str2float(custpoint2).ToString(strform));
                    if (clsUtil.str2float(custpoint) > 0)
                        PrintDoubleLineInTwoLanguages(content, clsConfig.getprintmsg("5332"), " : " + clsUtil.str2float(custpoint).ToString(strform));

                    cntCheckSaleTipAmtLine = content.Count - 1;

                }
                content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));

                double sum_ap = 0;

                // Each payment row from table 5 is handled by its upper-cased pay-type name. GIFT,
                // POINT, CASH and all other names print their own lines and continue to the next
                // row. Only CARD breaks out of the switch and reaches the card-detail code after
                // it.
                foreach (DataRow ac in ds.Tables[5].Rows) //결제라인
                {

                    switch (ac["NAME"].ToString().ToUpper())
                    {
                        case "CARD":
                            break;
                        case "GIFT":
                            content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            content.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                            content.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
                            // Gift lines show the amount, the card number and the remaining
                            // balance. The balance comes from RE_AMT when the vncode parameter is
                            // VN200 and from remBalance otherwise.
                            PrintDoubleLineInTwoLanguages(content, clsConfig.getprintmsg("1886"), " : " + Str2Content(clsConfig.getprintmsg("1886"), clsUtil.str2float(ac["APPAMT"].ToString()).ToString(strform)));
                            content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            content.Add(DocumentPrinter.GetContent
                                ("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1534") + " : ", ac["IDSTR"].ToString())));
                            if (vncode.ToUpper().Equals("VN200"))
                            {
                                PrintDoubleLineInTwoLanguages(content, clsConfig.getprintmsg("5070"), " : " + clsUtil.str2float(ac["RE_AMT"].ToString()).ToString(strform));
                            }
                            else
                            {
                                PrintDoubleLineInTwoLanguages(content, clsConfig.getprintmsg("5070"), " : " + clsUtil.str2float(remBalance).ToString(strform));
                            }

                            content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));

                            continue;
                        case "POINT":
                            content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            content.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));

                            // A POINT row prints the amount used only when the point-balance query
                            // returns a value. The separator rule above is added either way.
                            string point = clsDBProcess.DBSelect("select (addpoint - usepoint) from customer where customer_code = '" + sqlCustCode + "'", true);

                            if (string.IsNullOrEmpty(point))
                                continue;

                            content.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
                            PrintDoubleLineInTwoLanguages(content, clsConfig.getprintmsg("5308"), " : " + clsUtil.str2float(ac["APPAMT"].ToString()).ToString(strform));
                            content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));


                            continue;
                        case "CASH":
                            // A CASH row that is the last payment row is skipped on a sale
                            // labelled DELIVERY that has DEL_SHORT_D entries, that is, a
                            // non-empty, non-zero count. Any other cash row prints its amount,
                            // then cash paid and change when each is positive.
                            if (ds.Tables[5].Rows.Cast<DataRow>().Last() == ac)
                            {
                                string kioskcheck = clsDBProcess.DBSelect(string.Format("select count(*) from DEL_SHORT_D where SALE_HDATE='{0}' and SALE_HNO='{1}'", sqlHdate, sqlHno), true);
                                if (busitypestr == "DELIVERY" && !string.IsNullOrEmpty(kioskcheck) && kioskcheck != "0")
                                {
                                    continue;
                                }
                            }

                            content.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                            sum_ap += clsUtil.str2float(ac["APPAMT"].ToString());
                            content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            
                            PrintDoubleLineInTwoLanguages(content, ac["NAME"].ToString(), " : " + clsUtil.str2float(ac["APPAMT"].ToString()).ToString(strform));

                            if (clsUtil.str2float(ac["CASH_PAID"].ToString()) > 0)
                            {
                                content.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                                PrintDoubleLineInTwoLanguages(content, clsConfig.getprintmsg("6049"), " : " + clsUtil.str2float(ac["CASH_PAID"].ToString()).ToString(strform));
                            }
                            if (clsUtil.str2float(ac["CASH_CHANGE"].ToString()) > 0)
                            {
                                PrintDoubleLineInTwoLanguages(content, clsConfig.getprintmsg("2194"), " : " + clsUtil.str2float(ac["CASH_CHANGE"].ToString()).ToString(strform));
                            }
                            builder.AddLine();
                            continue;
                        // Any other pay type prints its name, or the message whose code is in
                        // FILED20 when that is set, together with the amount.
                        default:
                            content.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                            content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));

                            if (ac["FILED20"] != null && !string.IsNullOrEmpty(ac["FILED20"].ToString()))
                            {
                                content.Add(DocumentPrinter.GetContent
                               ("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg(ac["FILED20"].ToString()), clsUtil.str2float(ac["APPAMT"].ToString()).ToString(strform))));
                            }
                            else
                            {
                                content.Add(DocumentPrinter.GetContent
                               ("STR", "ALIGNDOUBLE", Str2Content(ac["NAME"].ToString(), clsUtil.str2float(ac["APPAMT"].ToString()).ToString(strform))));
                            }

                            // A HOUSE ACCOUNT row adds the customer's receivable from table 6 row
                            // 0, then removes the member-block line recorded in
                            // cntCheckSaleTipAmtLine.
                            if (ac["NAME"].ToString() == "HOUSE ACCOUNT")
                            {
                                content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                PrintDoubleLineInTwoLanguages(content, clsConfig.getprintmsg("5275"), " : " + clsUtil.str2float(ds.Tables[6].Rows[0]["RECEIVABLE"]).ToString(strform));
                                if (cntCheckSaleTipAmtLine >= 0)
                                    content.RemoveAt(cntCheckSaleTipAmtLine);
                            }

                            continue;
                    }




                    // Only card rows get here. For VN103 approvals (APPTYPE 1), FIELD13 values
                    // CHIP or SWIPED set both flags. Otherwise, and for every other processor,
                    // Swiped follows whether CARDSWIP is S, and Chip keeps the value _pay already
                    // had.
                    if (_pay.vncode == "VN103" && ac["APPTYPE"].ToString() == "1")
                    {
                        if (ac["FIELD13"].ToString() == "CHIP")
                        {
                            _pay.Chip = true;
                            _pay.Swiped = false;

                        }
                        else if (ac["FIELD13"].ToString() == "SWIPED")
                        {
                            _pay.Chip = false;
                            _pay.Swiped = true;
                        }
                        else
                        {
                            _pay.Swiped = ac["CARDSWIP"].ToString() == "S" ? true : false;
                        }


                    }
                    else

                        _pay.Swiped = ac["CARDSWIP"].ToString() == "S" ? true : false;

                    _pay.strcodeCP = ac["CARDCOMPANY_CODE"].ToString();

                    // Signature exemption. When CF120 field 7 is a positive floor, a card amount
                    // below it sets nosign; a floor of 25.00 with APPAMT 18.00 gives true. On
                    // merchant copies the exemption memo then replaces the agreement text and
                    // signature line. A blank or zero floor leaves nosign false.
                    Boolean nosign = false;

                    _pay.strcodeCP = ac["CARDCOMPANY_CODE"].ToString();

                    if ((string.IsNullOrEmpty(clsConfig.codevals("CF120", 7)) ? 0 : clsUtil.str2float(clsConfig.codevals("CF120", 7))) > 0)
                    {
                        if (clsUtil.str2float(ac["APPAMT"].ToString()) < (string.IsNullOrEmpty(clsConfig.codevals("CF120", 7)) ? 0 : clsUtil.str2float(clsConfig.codevals("CF120", 7))))
                        {
                            nosign = true;
                        }
                    }
                    else
                    {
                        nosign = false;
                    }


                    content.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                    content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));



                    // APPTYPE 2 amounts are printed negated, so 12.50 appears as -12.50, both here
                    // and on the total line below. The label joins _pay.TenderType with the
                    // pay-type name.
                    if (ac["apptype"].ToString() == "2")
                    {
                        PrintDoubleLineInTwoLanguages(content, _pay.TenderType + " " + ac["NAME"].ToString(), " : " + (clsUtil.str2float(ac["APPAMT"].ToString()) * -1).ToString(strform));
                    }
                    else
                    {
                        PrintDoubleLineInTwoLanguages(content, _pay.TenderType + " " + ac["NAME"].ToString(), " : " + clsUtil.str2float(ac["APPAMT"].ToString()).ToString(strform));
                    }
                    content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));

                    // Entry-method line. VN102 prints _pay.EntryMethod, and VN103 on a chargedInfo
                    // check prints none. Otherwise the line follows the flags: swiped, with VN103
                    // chip fallback showing the processor's own text; chip; neither with
                    // boolTerminal set; or the message 5249 default.
                    if (_pay.vncode == "VN102")
                    {
                        content.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6235") + " : ", _pay.EntryMethod)));
                    }
                    else if (_pay.vncode == "VN103" && _enmPrintType == PrintTypeEnum.chargedInfo)
                    {

                    }
                    else
                    {
                        #region kind of card swiped

                        if (_pay.Swiped)
                        {
                            if (_pay.vncode == "VN103" && _pay.EntryMethod == "CHIP FALLBACK/SWIPED")
                            {
                                content.Add(DocumentPrinter.GetContent
                                ("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6235") + " : ", _pay.EntryMethod)));
                            }
                            else
                            {
                                content.Add(DocumentPrinter.GetContent
                               ("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6235") + " : ", clsConfig.getprintmsg("6236"))));
                            }
                        }
                        else if (_pay.Chip)
                        {
                            content.Add(DocumentPrinter.GetContent
                           ("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6235") + " : ", clsConfig.getprintmsg("6237"))));
                        }
                        else if (!_pay.Swiped && boolTerminal)
                        {
                            content.Add(DocumentPrinter.GetContent
                            ("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6235") + " : ", clsConfig.getprintmsg("6238"))));
                        }
                        else
                        {

                            content.Add(DocumentPrinter.GetContent
                            ("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6235") + " : ", clsConfig.getprintmsg("5249"))));
                        }

                        #endregion

                    }



                    // VN105 adds the CVV2 and AVS results on one line.
                    if (_pay.vncode == "VN105")
                    {
                        content.Add(DocumentPrinter.GetContent
                  ("STR", "ALIGNDOUBLE", Str2Content("CVV2 : " + _pay.CVV2, "AVS : " + _pay.AVS)));
                    }

                    // The card number is reduced to its last four digits by
                    // CreditInfo.creditlast4digit behind asterisks. VN106 captions it with
                    // TranType and the card company name.
                    if (!string.IsNullOrEmpty(ac["IDSTR"].ToString()))
                    {
                        if (_pay.vncode == "VN106")
                        {
                            content.Add(DocumentPrinter.GetContent
                                ("STR", "ALIGNDOUBLE", Str2Content(_pay.TranType + " " + ac["CARDCOMPANY_NAME"].ToString() + " : ", "************" + CreditInfo.creditlast4digit(ac["IDSTR"].ToString()))));
                        }
                        else
                        {
                            content.Add(DocumentPrinter.GetContent
                                ("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6239") + " : ", " ************" + CreditInfo.creditlast4digit(ac["IDSTR"].ToString()))));
                        }
                    }
                    // The expiry value itself is never printed, only XX/XX when one exists.
                    if (!string.IsNullOrEmpty(ac["EXPDATE"].ToString()))
                    {
                        content.Add(DocumentPrinter.GetContent
                        ("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5537") + " : ", "XX/XX")));
                    }

                    // The cardholder name prints only when CF120 field 17 is 1, the same switch
                    // that shows the customer name under the signature line.
                    if (!string.IsNullOrEmpty(ac["IN_NAME"].ToString()) && clsConfig.codevals("CF120", 17) == "1")
                    {
                        content.Add(DocumentPrinter.GetContent
                            ("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6240") + " : ", ac["IN_NAME"].ToString())));
                    }

                    if (!string.IsNullOrEmpty(ac["CARDCOMPANY_NAME"].ToString()) && _pay.vncode != "VN106")
                    {
                        content.Add(DocumentPrinter.GetContent
                            ("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6241") + " : ", ac["CARDCOMPANY_NAME"].ToString())));
                    }

                    // Approval numbers longer than 12 characters keep only the last 12, so a
                    // 15-character value loses its first three. The caption depends on the
                    // processor. VN103 prints COMPANYNO instead, and for DEBIT cards it prints
                    // nothing.
                    if (!string.IsNullOrEmpty(ac["APPNO"].ToString()))
                    {
                        string aprno = ac["APPNO"].ToString();
                        if (aprno.Length > 12)
                        {
                            aprno = aprno.Substring(aprno.Length - 12, 12);
                        }


                        if (_pay.vncode == "VN106")
                        {
                            content.Add(DocumentPrinter.GetContent
                                ("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5896") + " : ", aprno)));
                        }
                        else if (_pay.vncode == "VN105")
                        {
                            content.Add(DocumentPrinter.GetContent
                               ("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6242") + " : ", aprno)));
                        }
                        else if (_pay.vncode == "VN103")
                        {
                            if (ac["CARDCOMPANY_NAME"].ToString() == "DEBIT")
                            {

                            }
                            else
                            {
                                content.Add(DocumentPrinter.GetContent
                                ("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6243") + " : ", ac["COMPANYNO"].ToString())));
                            }

                        }
                        else
                        {
                            content.Add(DocumentPrinter.GetContent
                                ("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6244") + " : ", aprno)));

                        }
                    }
                    content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                    content.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));

                    if (ac["apptype"].ToString() == "2")
                    {
                        content.Add(DocumentPrinter.GetContent
                        ("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6245") + " : ", (clsUtil.str2float(ac["APPAMT"].ToString()) * -1).ToString(strform))));
                    }
                    else
                    {
                        content.Add(DocumentPrinter.GetContent
                      ("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6245") + " : ", clsUtil.str2float(ac["APPAMT"].ToString()).ToString(strform))));
                    }





                    content.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                    content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));

                    if (clsConfig.codevals("CF120", 8) != "1" && _pay.Swiped && _enmPrintType != PrintTypeEnum.refund && _enmPrintType != PrintTypeEnum.chargedInfo)
                    {
                        if (Convert.ToDouble(tipamout) > 0)
                        {
                            content.Add(DocumentPrinter.GetContent("STR", "", ""));
                            content.Add(DocumentPrinter.GetContent("STR", "", ""));
                            content.Add(DocumentPrinter.GetContent("FONT", "UNDERLINE3", ""));
                            content.Add(DocumentPrinter.GetContent
                            ("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1836") + "   ", new string('_', 16) + tipamout)));
                            content.Add(DocumentPrinter.GetContent("STR", "", ""));
                            content.Add(DocumentPrinter.GetContent("STR", "", ""));
                            content.Add(DocumentPrinter.GetContent
                            ("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1585") + " ", new string('_', 13) + totaldue)));
                            content.Add(DocumentPrinter.GetContent("STR", "", ""));

                            content.Add(DocumentPrinter.GetContent("STR", "", ""));
                        }
                        else
                        {
                            content.Add(DocumentPrinter.GetContent("STR", "", ""));
                            content.Add(DocumentPrinter.GetContent("STR", "", ""));
                            content.Add(DocumentPrinter.GetContent("FONT", "UNDERLINE3", ""));
                            content.Add(DocumentPrinter.GetContent
                            ("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1836") + "   ", new string('_', 20))));
                            content.Add(DocumentPrinter.GetContent("STR", "", ""));
                            content.Add(DocumentPrinter.GetContent("STR", "", ""));
                            content.Add(DocumentPrinter.GetContent
                            ("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1585") + " ", new string('_', 17))));
                            content.Add(DocumentPrinter.GetContent("STR", "", ""));
                            content.Add(DocumentPrinter.GetContent("STR", "", ""));
                            content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                        }
                    }

                    // Merchant copies (Customer false) carry the agreement memo and a signature
                    // line, or the exemption memo when nosign is set. Customer copies get the
                    // refund memo only on refunds for processors other than VN103 and VN105.
                    if (Customer == false)
                    {
                        if (nosign == false)
                        {
                            content.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                            content.Add(DocumentPrinter.GetContent("STR", "MEMO", strAgreementMsg));
                            content.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                            content.Add(DocumentPrinter.GetContent("STR", "", ""));
                            content.Add(DocumentPrinter.GetContent("STR", "", ""));
                            content.Add(DocumentPrinter.GetContent("FONT", "UNDERLINE3", ""));
                            content.Add(DocumentPrinter.GetContent
                                   ("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6246") + " :", "_________________________")));
                            content.Add(DocumentPrinter.GetContent("STR", "", ""));
                            content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            content.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                            if (!string.IsNullOrEmpty(_pay.CustomerName) && clsConfig.codevals("CF120", 17) == "1")
                            {
                                content.Add(DocumentPrinter.GetContent ("STR", "", _pay.CustomerName));
                            }
                            content.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                            content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                        }
                        else
                        {
                            content.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                            content.Add(DocumentPrinter.GetContent("STR", "MEMO", strSignExempt));
                            content.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                            content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                        }
                    }
                    else
                    {
                        if (_enmPrintType == PrintTypeEnum.refund && _pay.vncode != "VN103" && _pay.vncode != "VN105")
                        {
                            content.Add(DocumentPrinter.GetContent("STR", "", ""));
                            content.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                            content.Add(DocumentPrinter.GetContent("STR", "MEMO", strRefundMsg));
                            content.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                        }

                    }
                    // Records that a card block was written, for the VN106 refund-policy memo near
                    // the end.
                    printed = true;
                }


                // Change-of-payment prints show the paid amount and the original balance from
                // _pay, except when _type is CARD.
                if (chgPay == true && _type != "CARD")
                {
                    content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                    content.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                    content.Add(DocumentPrinter.GetContent
                (
               "STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5536") + " : ", _pay.dpayed.ToString(strform))
               ));
                    content.Add(DocumentPrinter.GetContent
                (
               "STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5275") + " : ", _pay.dorgbal.ToString(strform))
               ));
                }

                #region gift_print
                // Gift card summary for credit log entries tied to this sale, matched on HDATE
                // concatenated with HNO. Only the first returned row is printed, and the issued
                // amount appears only when SALE_TYPE is 1.
                String skipquery = " SELECT C.CREDIT_NO, L.AMT AS IS_AMT, C.IS_AMT - C.US_AMT AS RAMT, L.SALE_TYPE " + Environment.NewLine +
                                   " FROM CREDIT C " + Environment.NewLine +
                                   " LEFT JOIN CREDIT_LOG L ON L.CREDIT_NO = C.CREDIT_NO " + Environment.NewLine +
                                   " LEFT JOIN SALE_H H ON H.HDATE + H.HNO = L.SALE_ID " + Environment.NewLine +
                                   " WHERE H.HDATE = '" + sqlHdate + "' AND H.HNO = '" + sqlHno + "'";

                DataTable giftds = new DataTable();
                if (clsDBProcess.DBSelect(skipquery, giftds, true, true) == 0 && giftds.Rows.Count > 0)
                {
                    content.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                    content.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
                    content.Add(DocumentPrinter.GetContent("STR", "", "GIFT CARD Info"));
                    content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                    content.Add(DocumentPrinter.GetContent
               ("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1534") + " : ", giftds.Rows[0]["CREDIT_NO"].ToString())));
                    if (giftds.Rows[0]["SALE_TYPE"].ToString() == "1")
                    {
                        content.Add(DocumentPrinter.GetContent
                   ("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6247") + " : ", clsUtil.str2float(giftds.Rows[0]["IS_AMT"]).ToString(strform))));
                    }
                    content.Add(DocumentPrinter.GetContent
               ("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5070") + " : ", clsUtil.str2float(giftds.Rows[0]["RAMT"]).ToString(strform))));
                }

                #endregion gift_print


                content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));

                content.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                // Timestamp for processors other than VN103 and VN105, whose time was printed near
                // the top. CF120 field 18 blank or 0 prints the current time, 1 prints the sale's
                // REG_DATE, and any other value prints nothing.
                if (_pay.vncode != "VN103" && _pay.vncode != "VN105")
                {
                    string Checkdate = clsConfig.codevals("CF120", 18);
                    if (Checkdate == "" || Checkdate == "0")
                    {
                        content.Add(DocumentPrinter.GetContent("STR", "", DateTime.Now.ToString()));
                    }
                    else if (Checkdate == "1")
                    {
                        content.Add(DocumentPrinter.GetContent("STR", "", ds.Tables[0].Rows[0]["REG_DATE"].ToString()));
                    }
                }

                // VN103 footer: message 6248, then agreement or refund text chosen by whether CVM
                // reads PIN VERIFIED. For chip cards it adds the application label and the EMV
                // values held in _pay.
                if (_pay.vncode == "VN103")
                {
                    content.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                    content.Add(DocumentPrinter.GetContent("STR", "", ""));
                    content.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
                    content.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6248")));
                    content.Add(DocumentPrinter.GetContent("STR", "", ""));

                    content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));

                    if (_enmPrintType != PrintTypeEnum.refund)
                    {
                        if (_pay.CVM == "PIN VERIFIED")
                        {
                            content.Add(DocumentPrinter.GetContent("STR", "MEMO", strAgreementMsg_NETePay_PIN));
                        }
                        else
                        {
                            content.Add(DocumentPrinter.GetContent("STR", "MEMO", strAgreementMsg_NETePay));
                        }
                    }
                    else
                    {
                        if (_pay.CVM == "PIN VERIFIED")
                        {
                            content.Add(DocumentPrinter.GetContent("STR", "MEMO", strRefundMsg_NETePay_PIN));
                        }
                        else
                        {
                            content.Add(DocumentPrinter.GetContent("STR", "MEMO", strRefundMsg_NETePay));
                        }
                    }

                    if (_pay.Chip)
                    {
                        content.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                        content.Add(DocumentPrinter.GetContent("STR", "", ""));
                        content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                        content.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6250") + " :" + _pay.ApplicationLabel));


                        content.Add(DocumentPrinter.GetContent("STR", "", "AID :" + _pay.AID));
                        content.Add(DocumentPrinter.GetContent("STR", "", "TVR :" + _pay.TVR));
                        content.Add(DocumentPrinter.GetContent("STR", "", "IAD :" + _pay.IAD));
                        content.Add(DocumentPrinter.GetContent("STR", "", "TSI :" + _pay.TSI));
                        content.Add(DocumentPrinter.GetContent("STR", "", "ARC :" + _pay.ARC));
                        content.Add(DocumentPrinter.GetContent("STR", "", "CVM :" + _pay.CVM));

                    }
                }

                content.Add(DocumentPrinter.GetContent("STR", "", ""));

                content.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                
                // CF120 field 20 is printed as a centred memo on every check.
                content.Add(DocumentPrinter.GetContent("STR", "MEMO", clsConfig.codevals("CF120", 20)));
                
                content.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));

                // The refund-policy memo needs both a VN106 payment and at least one written card
                // block.
                if ((_pay.vncode == "VN106") & printed)
                {
                    content.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                    content.Add(DocumentPrinter.GetContent("STR", "", ""));
                    content.Add(DocumentPrinter.GetContent("STR", "MEMO", strRefundPolicytMsg));
                    content.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                }

                // CF120 field 13 adds a CODE39 barcode of the check number as stored, not the
                // masked form printed above.
                if (clsConfig.codevals("CF120", 13) == "1")
                    content.Add(DocumentPrinter.GetContent("BARCODE", "CODE39", ds.Tables[0].Rows[0]["CHECK_NO"].ToString()));
                content.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                content.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));

                // The copy caption is message 6251 on customer copies and 6252 on merchant copies.
                if (Customer == true)
                    content.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6251")));
                else
                    content.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6252")));
                content.Add(DocumentPrinter.GetContent("STR", "", ""));
                content.Add(DocumentPrinter.GetContent("STR", "", ""));

                // Five empty lines through the builder end the receipt after the copy caption.
                builder.AddEmptyLine(5);

                // Flattens the command list into one string, each command's parts joined without
                // separators and followed by a newline, and counts its characters in printbytes.
                int printbytes = 0;
                string printstr = "";
                foreach (string[] printingvalue in content)
                {
                    foreach (string prt in printingvalue)
                    {
                        printbytes += prt.Length;
                        printstr += prt;
                    }
                    printstr += Environment.NewLine;
                }

                Bitmap image = null;



                // The output target comes from the R00 port setting. A requested image is rendered
                // from content and nothing is printed. Otherwise a port that passes
                // CheckPrintDriver prints printcount copies, and a port named email in any letter
                // case mails the list as a Final Bill to the customer's Mail address. Any other
                // port produces no output.
                var print = new PrintXP.POSPrinter.DocumentPrinter(string.Format("{0}", clsConfig.GetPORT("R00")), CALDEFEN.clsPOSPrint.PRINTTYPE.RCP, "R00");
                if (getRecepitImage)
                {
                    image = print.GetBitmap(content);
                }
                else if (PrintXP.POSPrinter.DocumentPrinter.CheckPrintDriver(clsConfig.GetPORT("R00")))
                {
                    print.PrintData(content, printcount);
                }
                else if (clsConfig.GetPORT("R00").ToLower() == "email")
                {
                    //이메일값 받아오기
                    string Email = clsDBProcess.DBSelect($"SELECT Mail FROM CUSTOMER WHERE CUSTOMER_CODE='{sqlCustCode}'", true);

                    BillToEmail(content, _hdate, _hno, Email, "Final Bill");
                }

                // The printer object, the data set and the gift table are disposed before
                // returning. image is still null unless a bitmap was requested.
                print.Dispose();
                ds.Dispose();
                giftds.Dispose();
                return image;

            }
            // Reached only when the copy loop never runs, that is when printcount is 0 or
            // negative.
            return null;
        }
    }
}
