/*
 * Builds a customer sales receipt as a list of text lines mixed with inline PRTF(...) formatting
 * tokens, written into the ArrayList the caller passes in. It reads the sale header and its item
 * lines for one receipt number from the database, then uses CF100 and CF120 configuration values
 * to decide the store header, the number of copies and which optional sections appear. Each copy
 * holds the store header, check number, table or eat-in line, item lines, a payment section chosen
 * by payment type, a date, an optional barcode and a paper cut. All copies are appended to the
 * same list, and the printer consumes that list afterwards.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using PrintXP.POSPrinter;
using ZENMETOR.Util;
using Models;

namespace POPsAPI.Common
{
    public partial class OrdCommon
    {
        /// <summary>
        /// 고객용 pt 출력
        /// </summary>
        /// <param name="orgrecno"></param>
        /// <param name="_type"></param>
        /// <param name="_al"></param>
        /// <param name="_payinfo"></param>
        public void MakeSaleBill(string orgrecno, string _type, ArrayList _al, PAYINFO _payinfo, double _balance)
        {
            // The caller's list is emptied first, so anything already in it is lost; the "CHECK"
            // marker is always its first entry.
            _al.Clear();
            _al.Add("CHECK");

            string tcode100 = "";
            // Receipt width in characters, used by aligndouble and RecpForm. The large-font table
            // or eat-in line uses count/2 = 21.
            int count = 42;
            ArrayList dinningL = new ArrayList();
            DataTable dtSaleHeader = new DataTable();
            DataTable dtSaleDetail = new DataTable();

            string REGempcode = string.Empty;

            // Selects which employee column feeds F_GETEMPNAME in the header query.
            if (clsConfig.codevals("CF124", 7) == "1") //server_empcode 으로 변경
                REGempcode = "SERVER_EMPCODE";
            else
                REGempcode = "REG_EMPCODE";

           // The receipt number is matched against hdate+hno joined together. A null number
           // becomes empty, and single quotes are doubled so a value such as A'1 stays inside the
           // SQL literal.
           string strMainQry= string.Concat(new string[]
			{
			    "select dbo.F_GETTABLENAME(tab_code),dbo.F_GETEMPNAME(", 
			    REGempcode, 
			    ") ",
                Environment.NewLine,
			    ", SH.BUSI_TYPE, SH.REG_DATE, SH.CHECK_LINK from sale_h SH ",
                Environment.NewLine,
                "where SH.hdate+SH.hno = '", (orgrecno ?? string.Empty).Replace("'", "''"), "'"
			});
            // Only detail rows with lno = '0' are read, and each is joined to item through
            // item_submenu to get the printed name.
            string strDetailQry= string.Concat(new string[]
			{
                "select SD.qty,ITEM.name1 as name,SD.sprice as price , item.weightchk ",
                Environment.NewLine,
                "from sale_d SD join item on SD.item_submenu = item.item_code",
                Environment.NewLine,
                "where hdate+hno = '", (orgrecno ?? string.Empty).Replace("'", "''"), "' and lno = '0'"
			});

            // tcode100 receives the numeric format string that every amount on the receipt is
            // printed with.
            clsConfig.getformat("110", ref tcode100);
            clsDBProcess.DBSelect(strMainQry, dtSaleHeader, true, true);
            clsDBProcess.DBSelect(strDetailQry, dtSaleDetail, true, true);


            // The copy count comes from CF120 item 3 and falls back to 1 when it is empty. A
            // non-numeric value makes Convert.ToInt32 throw.
            var recpCount = string.IsNullOrEmpty(clsConfig.codevals("CF120", 3)) ? 1 : Convert.ToInt32(clsConfig.codevals("CF120", 3));

            // This type test ignores case, but the payment section below compares
            // case-sensitively. A card payment with a card number switches to CF120 item 5, or 2
            // copies when that item is empty.
            if (_type.ToUpper() == "CARD" || _type.ToUpper() == "CARD1")
            {
                if (!string.IsNullOrEmpty(_payinfo.strcardno))
                {

                    if (string.IsNullOrEmpty(clsConfig.codevals("CF120", 5)))
                        recpCount = 2;
                    else
                        recpCount = Convert.ToInt32(clsConfig.codevals("CF120", 5));
                }

            }

            // Each pass appends one complete copy that ends in its own cut. With a copy count of
            // 2, the list holds two identical receipts back to back.
            for (var i = 0; i < recpCount; i++)
            {
                _al.Add("PRTF(@)");

                // A logo image token is added only when CF120 item 1 is "1".
                if (clsConfig.codevals("CF120", 1) == "1")
                {
                    _al.Add("PRTF(ALIGN,C)");
                    _al.Add("PRTF(IMAGE, 0)");
                }

                _al.Add("PRTF(ALIGN,C)");



                _al.Add("PRTF(BOLD1,1)");
                _al.Add("PRTF(FONT,1)");
                _al.Add(clsConfig.codevals("CF100", 1));

                _al.Add("PRTF(FONT,0)");

                if (clsConfig.codevals("CF100", 4).Length > 0)
                    _al.Add(clsConfig.codevals("CF100", 4));

                // Items 11, 12 and 5 share one line joined by spaces. The line is printed when any
                // of the three is non-empty, so empty items leave extra spaces.
                if (clsConfig.codevals("CF100", 11).Length > 0 || clsConfig.codevals("CF100", 12).Length > 0 ||
                    clsConfig.codevals("CF100", 5).Length > 0)
                {
                    _al.Add(clsConfig.codevals("CF100", 11) + " " + clsConfig.codevals("CF100", 12) + " " +
                            clsConfig.codevals("CF100", 5));
                }

                if (clsConfig.codevals("CF100", 6).Length > 0)
                    _al.Add(clsConfig.codevals("CF100", 6));

                _al.Add("PRTF(BOLD1,0)");

                _al.Add("");

                _al.Add("PRTF(BOLD1,2)");
                _al.Add("PRTF(FONT,2)");
                _al.Add("Receipt");
                _al.Add("PRTF(BOLD1,0)");
                _al.Add("PRTF(FONT,0)");

                _al.Add("PRTF(ALIGN,L)");

                _al.Add("");

                // The masked check number prints unless item 19 is "1". It reads Rows[0], so the
                // header query must have returned a row.
                if (clsConfig.codevals("CF120", 19) != "1")
                {
                    _al.Add("PRTF(BOLD1,2)");
                    _al.Add("PRTF(FONT,2)");
                    _al.Add("PRTF(ALIGN,C)");

                    _al.Add(MaskCheckNo(dtSaleHeader.Rows[0]["CHECK_LINK"].ToString()));

                    _al.Add("PRTF(FONT,0)");
                    _al.Add("PRTF(BOLD1,0)");

                    _al.Add("PRTF(ALIGN,L)");

                    _al.Add("");
                }

                _al.Add(aligndouble("", "POS ID : " + clsUtil.getposid(), count));

                // Column 2 is BUSI_TYPE. For "E", the line shows EAT IN with the employee name;
                // any other value shows the table name (column 0) with the employee name.
                foreach (DataRow ship1 in dtSaleHeader.Rows)
                {
                    if (ship1[2].ToString().Trim() == "E")
                    {
                        _al.Add("PRTF(BOLD1,1)");
                        _al.Add("PRTF(FONT,2)");
                        _al.Add(aligndouble("EAT IN", ship1[1].ToString(), count/2));
                        _al.Add("PRTF(BOLD1,0)");
                        _al.Add("PRTF(FONT,0)");
                    }
                    else
                    {
                        _al.Add("PRTF(BOLD1,1)");
                        _al.Add("PRTF(FONT,2)");

                        _al.Add(aligndouble(ship1[0].ToString(), ship1[1].ToString(), count/2));
                        _al.Add("PRTF(BOLD1,0)");
                        _al.Add("PRTF(FONT,0)");
                    }
                }

                _al.Add(line);
                _al.Add("PRTF(ALIGN,C)");

                _al.Add(RecpForm("QTY", "NAME", "AMOUNT", count));



                _al.Add(line);

                _al.Add("PRTF(ALIGN,L)");

                // Quantity uses the default number text, for example 2 rather than 2.00. Price
                // uses the tcode100 format.
                foreach (DataRow row2 in dtSaleDetail.Rows)
                {
                    string QTY = clsUtil.str2float(row2["QTY"].ToString()).ToString();
                    string strgoods2 = row2["NAME"].ToString();
                    string price2 = clsUtil.str2float(row2["PRICE"].ToString()).ToString(tcode100);

                    _al.Add(RecpForm(QTY, strgoods2, price2, count));
                }

                _al.Add(line);
                _al.Add("PRTF(BOLD1,1)");



                // This branch is reached only for the exact strings "CARD" and "CARD1".
                if ((_type == "CARD" || _type == "CARD1"))
                {
                    bool isExemptSign = false;

                    // CF120 item 7 is a signature threshold. For example, with a threshold of 25
                    // and 20.00 paid, the signature is exempt and strSignExempt prints instead.
                    // When the item is empty or 0, a signature is always asked for.
                    if ((string.IsNullOrEmpty(clsConfig.codevals("CF120", 7))
                        ? 0
                        : clsUtil.str2float(clsConfig.codevals("CF120", 7))) > 0) //amount under then sign not necessary.
                    {
                        isExemptSign = _payinfo.dpayed <
                                       (string.IsNullOrEmpty(clsConfig.codevals("CF120", 7))
                                           ? 0
                                           : clsUtil.str2float(clsConfig.codevals("CF120", 7)));
                    }
                    else
                    {
                        isExemptSign = false;
                    }

                    _al.Add("PRTF(FONT,1)");
                    _al.Add(aligndouble(string.Concat(_payinfo.TenderType, " CARD"), ":",
                        _payinfo.dpayed.ToString(tcode100), count));
                    _al.Add("PRTF(FONT,0)");

                    // A swiped card outranks the type. Otherwise CARD1 prints Terminal and CARD
                    // prints Manual.
                    if (_payinfo.Swiped)
                        _al.Add(aligndouble("  Entry Method", " : ", "Swiped", count));
                    else
                    {
                        if (_type == "CARD1")
                            _al.Add(aligndouble("  Entry Method", " : ", "Terminal", count));
                        else
                            _al.Add(aligndouble("  Entry Method", " : ", "Manual", count));
                    }

                    if (!string.IsNullOrEmpty(_payinfo.strcardno))
                    {
                        // Only the last four digits are shown, behind twelve asterisks.
                        _al.Add(aligndouble("  Account No", ":",
                            string.Concat("************", CreditInfo.creditlast4digit(_payinfo.strcardno)), count));
                    }

                    if (!string.IsNullOrEmpty(_payinfo.strcardexpdate))
                    {
                        // The real expiry date never prints; a placeholder appears only when one
                        // exists.
                        _al.Add(aligndouble("  Expiration Date", " : ", "XX/XX", count));
                    }

                    if (!string.IsNullOrEmpty(_payinfo.CustomerName) && clsConfig.codevals("CF120", 17) == "1") //카드주인
                    {
                        _al.Add(aligndouble("  Card Holder", " : ", _payinfo.CustomerName, count));
                    }

                    // For vendor code VN106 the card brand is left out and the reference below is
                    // labelled APPROVAL.
                    if (!(string.IsNullOrEmpty(_payinfo.strcpname)) && _payinfo.vncode!="VN106")
                    {
                        _al.Add(aligndouble("  Card Brand", " : ", _payinfo.strcpname, count));
                    }

                    if (!string.IsNullOrEmpty(_payinfo.strTroutID))
                    {
                        string trAuth = _payinfo.strTroutID;
                        // Only the last 12 characters are kept. A 16-character reference is cut
                        // with Substring(4, 12).
                        if (trAuth.Length > 12)
                            trAuth = _payinfo.strTroutID.Substring(trAuth.Length - 12,12);
                        if(_payinfo.vncode=="VN106")
                            _al.Add(aligndouble("  APPROVAL", " : ", trAuth, count));
                        else
                            _al.Add(aligndouble("  TroutD No", " : ", trAuth, count));
                    }

                    _al.Add("  ----------------------------------------");

                    _al.Add("PRTF(BOLD1,1)");
                    _al.Add("PRTF(FONT,0)");
                    _al.Add(aligndouble("AUTHORIZED AMOUNT", " : ", _payinfo.dpayed.ToString(tcode100), count));

                    if (_payinfo.dCashback > 0)
                        _al.Add(aligndouble("CASH BACK", " : ", _payinfo.dCashback.ToString(tcode100), count));

                    _al.Add("PRTF(BOLD1,0)");
                    _al.Add("PRTF(LINE,0)");

                    // The tip, total and signature area prints only when a card number exists.
                    if (!string.IsNullOrEmpty(_payinfo.strcardno))
                    {
                        _al.Add("PRTF(FONT,2)");
                        _al.Add("PRTF(LINE,2)");

                        // The blank TIP and TOTAL lines print unless item 8 is "1". The trailing
                        // spaces together with the LINE tokens leave room to write by hand.
                        if (clsConfig.codevals("CF120", 8) != "1")
                        {
                            _al.Add("PRTF(ALIGN,R)");
                            _al.Add("");
                            _al.Add(string.Concat("TIP  ", (new string(' ', 8))));
                            _al.Add("PRTF(LINE,0)");
                            _al.Add("");
                            _al.Add("PRTF(LINE,2)");
                            _al.Add(string.Concat("TOTAL  ", (new string(' ', 8))));
                            _al.Add("PRTF(ALIGN,L)");
                            _al.Add("");

                            _al.Add("PRTF(FONT,0)");
                            _al.Add("PRTF(ALIGN,C)");
                        }

                        // The cardholder name under the signature line does not depend on item 17,
                        // unlike the Card Holder line above.
                        if (!isExemptSign)
                        {
                            _al.Add(strAgreementMsg);

                            _al.Add("PRTF(ALIGN,L)");
                            _al.Add("");

                            _al.Add("PRTF(FONT,2)");
                            _al.Add("PRTF(LINE,2)");
                            _al.Add(string.Concat("SIGN :", (new string(' ', 14))));
                            _al.Add("PRTF(LINE,0)");

                            _al.Add("PRTF(FONT,0)");

                            _al.Add("PRTF(ALIGN,C)");

                            if (!string.IsNullOrEmpty(_payinfo.CustomerName))
                                _al.Add(_payinfo.CustomerName);
                        }
                        else
                        {
                            _al.Add(strSignExempt);
                        }

                        _al.Add("PRTF(ALIGN,L)");
                        _al.Add("PRTF(FONT,2)");
                        _al.Add("");
                    }
                } 
                else if (_type == "GIFT")
                {
                    // For gift cards, dchange is printed as the remaining balance.
                    _al.Add("PRTF(FONT,1)");
                    _al.Add(_type);
                    _al.Add("PRTF(FONT,0)");

                    _al.Add(aligndouble("  " + _type + " CARD NO", " : ", _payinfo.strcardno, count));

                    _al.Add(aligndouble("  " + _type, " : ", _payinfo.dpayed.ToString(tcode100), count));
                    _al.Add(aligndouble("  " + _type + "BALANCE", " : ", _payinfo.dchange.ToString(tcode100), count));
                } 
                else
                {
                    // For any other type, the type text itself becomes the label for the paid
                    // amount.
                    _al.Add(aligndouble(_type, " : ", _payinfo.dpayed.ToString(tcode100), count));
                }
                _al.Add("PRTF(FONT,0)");

                _al.Add(line);
                _al.Add("PRTF(BOLD1,0)");

                // Item 18 empty or "0" prints the current time, and "1" prints the stored sale
                // date. Any other value prints no date.
                switch (clsConfig.codevals("CF120", 18))
                {
                    case "":
                    case "0":
                        _al.Add(DateTime.Now.ToString());
                        break;
                    case "1":
                        _al.Add(dtSaleHeader.Rows[0]["REG_DATE"].ToString());
                        break;
                }

                _al.Add("");

                _al.Add("PRTF(ALIGN,L)");
                // CF120 item 20 is a free-text footer that prints left aligned, even when empty.
                _al.Add(clsConfig.codevals("CF120", 20));
                _al.Add("PRTF(ALIGN,C)");

                // When item 13 is "1", raw command bytes are sent before the barcode. The barcode
                // encodes CHECK_LINK without its first two characters.
                if ((clsConfig.codevals("CF120", 13)).ToString() == "1")

                {

                    _al.Add(Encoding.Default.GetString(new byte[]
                    {

                                    0x1D, 0x68, 0x50

                    }));

                    _al.Add(Encoding.Default.GetString(new byte[]
                    {

                                    0x1D, 0x77, (byte) 2

                    }));

                    _al.Add(EpsonESCCommand.PrintBarcode1(EpsonESCCommand.BarcodeType1.EAN13, dtSaleHeader.Rows[0]["CHECK_LINK"].ToString().Substring(2)));

                    // The check link is printed under the barcode with a hyphen after the eighth
                    // character, so 0123456789012 becomes 01234567-89012. It needs at least eight
                    // characters.
                    _al.Add(dtSaleHeader.Rows[0]["CHECK_LINK"].ToString().Substring(0, 8) + "-" + dtSaleHeader.Rows[0]["CHECK_LINK"].ToString().Substring(8));
                    _al.Add("");

                }

                // Every copy is labelled Customer Copy, whatever its position in the loop.
                _al.Add("Customer Copy");

                _al.Add("PRTF(LINEFEED,6)");
                _al.Add("PRTF(CUT,F)");

            }


            // Both tables are released only after all copies are built, because every copy reads
            // them again.
            dtSaleHeader.Dispose();
            dtSaleDetail.Dispose();



        }


    }
}
