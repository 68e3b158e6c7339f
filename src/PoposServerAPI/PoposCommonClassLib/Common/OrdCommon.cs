/*
 * Builds the text of an order receipt by adding print entries to a shared List<string[]>, one
 * after another in print order. Entries come from DocumentPrinter.GetContent, Str2Content and the
 * PrintLine/PrintDoubleLine helpers. Item_Print writes the item section: a header, each sold row
 * with its amount, seat markers, option rows from tables 2 to 4, and per-line discounts.
 * PrintCalcInfo writes the summary: discounts, subtotal, surcharge, tax, amount due, payments,
 * balance, suggested tips, customer, delivery, pager and footer. Both methods reach DataSet tables
 * only by position, so the caller must fill the tables in the expected order. PrintCalcInfo also
 * adds item discounts into the caller's ddc_all through ref.
 */
using System;
using System.Collections.Generic;
using System.Data;
using POPsAPI.Helper;
using PrintXP.POSPrinter;
using ZENMETOR.Util;

namespace POPsAPI.Common
{
    /// <summary>
    /// Common functions used across Orders.
    /// </summary>
    public partial class OrdCommon
    {
        /// <summary>
        /// PrintCalcInfo used to Print totals, payments, CustomerInfo and other common information of order
        /// </summary>
        /// <param name="_table">Model POPS.TABLEINFO</param>
        /// <param name="_arr">List Object that contains strings  obj</param>
        /// <param name="da">  DataSet object</param>
        private void PrintCalcInfo(ref POPs.TABLEINFO _table, DataSet da, List<string[]> _arr, string strformat, ref double ddc_all, double ddc_amt, string dccode, string tax, string amountdue, string subtotal, string ssurchage, string sdelcharge)
        {
            // This value becomes the label of the tax line further down, so the tax row shows
            // whatever name is configured here.
            string taxtype = ZENMETOR.Util.clsDBProcess.DBSelect("SELECT FILED1 FROM BAS_D WHERE BASH_CODE = 'CF' AND BASD_CODE = '101'", true);
            _arr.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
            // ddc_all still holds the caller's value at this point, because the item discounts are
            // only added by the loop below. This block therefore prints the order-level discount
            // breakdown.
            if (ddc_all != 0)
            {
                if (dccode != "")
                {
                    // The code's first value is used as a percentage and the second as a fixed
                    // amount. If both are set, the amount form replaces the percentage form.
                    string DC_VAL_1 = ZENMETOR.Util.clsConfig.codevals(dccode, 1);
                    string DC_VAL_2 = ZENMETOR.Util.clsConfig.codevals(dccode, 2);
                    string dropitem;
                    dropitem = "";

                    if (DC_VAL_1 != "")
                    {
                        dropitem = "(" + ZENMETOR.Util.clsUtil.str2float(DC_VAL_1) + "%)";
                    }
                    if (DC_VAL_2 != "")
                    {
                        dropitem = "(" + ZENMETOR.Util.clsUtil.str2float(DC_VAL_2).ToString(strformat) + ")";
                    }
                    if (dropitem != "")
                    {
                        // The discount-code line prints only when the code has a percentage or an
                        // amount. It shows the part of ddc_all not covered by ddc_amt: with
                        // ddc_all 10 and ddc_amt 3 it prints -7.00 under a "0.00" format.
                        _arr.Add(DocumentPrinter.GetContentReceiptWidth("STR", "ALIGNDOUBLE", Str2Content(ZENMETOR.Util.clsConfig.codeval(dccode), "-" + (ddc_all - ddc_amt).ToString(strformat))));
                    }
                }
                if (ddc_amt != 0)
                {
                    // ddc_amt gets its own line, so the two discount parts add up to ddc_all.
                    PrintDoubleLineInTwoLanguages(_arr, ZENMETOR.Util.clsConfig.getprintmsg("5254"), " : -" + ddc_amt.ToString(strformat));
                }
            }

            // Adds every item discount from table 1 into ddc_all. The caller sees the new total
            // through ref. An empty DC_AMT counts as 0 and is skipped.
            foreach (DataRow dr in da.Tables[1].Rows)
            {
                if (ZENMETOR.Util.clsUtil.str2float(string.IsNullOrEmpty(dr["DC_AMT"].ToString()) ? "0" : dr["DC_AMT"].ToString()) != 0)
                {
                    // For weighed items DC_AMT is already the line total. For other items it is
                    // per unit: DC_AMT 0.50 with QTY 3 adds 1.50.
                    if (dr["WEIGHTCHK"].ToString() == "1")
                    {
                        ddc_all += ZENMETOR.Util.clsUtil.str2float(dr["DC_AMT"].ToString());
                    }
                    else
                    {
                        ddc_all += ZENMETOR.Util.clsUtil.str2float(dr["DC_AMT"]) * ZENMETOR.Util.clsUtil.str2float(dr["QTY"]);
                    }
                }
            }

            // The gross subtotal adds the discounts back onto the net subtotal: a subtotal of 45
            // with ddc_all 5 prints 50.00.
            PrintDoubleLineInTwoLanguages(_arr, ZENMETOR.Util.clsConfig.getprintmsg("1595"), " : " + (ZENMETOR.Util.clsUtil.str2float(subtotal) + ZENMETOR.Util.clsUtil.str2float(ddc_all)).ToString(strformat));
            // The discount line and the net subtotal appear only when some discount exists. The
            // net subtotal prints the subtotal string as passed, without reformatting.
            if (ddc_all != 0)
            {
                PrintDoubleLineInTwoLanguages(_arr, ZENMETOR.Util.clsConfig.getprintmsg("6046"), " : -" + ddc_all.ToString(strformat));
                PrintDoubleLineInTwoLanguages(_arr, ZENMETOR.Util.clsConfig.getprintmsg("1645"), " : " + subtotal);
            }
            // A surcharge appears only when it parses to a positive value. An empty or zero
            // surcharge prints nothing.
            if (!string.IsNullOrEmpty(ssurchage) && ZENMETOR.Util.clsUtil.str2float(ssurchage) > 0)
            {
                PrintDoubleLineInTwoLanguages(_arr, ZENMETOR.Util.clsConfig.getprintmsg("1376"), " : " + ssurchage);
            }
            // Orders with process R always get a delivery charge line, even when sdelcharge is
            // empty or zero.
            if (_table.strprocess == "R")
            {
                PrintDoubleLineInTwoLanguages(_arr, ZENMETOR.Util.clsConfig.getprintmsg("1517"), " : " + sdelcharge);
            }
            PrintDoubleLineInTwoLanguages(_arr, taxtype, " : " + tax);
            // Reads the Coupon column from the first row of table 0, so that table must hold at
            // least one row.
            if (!string.IsNullOrEmpty(da.Tables[0].Rows[0]["Coupon"]?.ToString()))
            {
                PrintDoubleLineInTwoLanguages(_arr, ZENMETOR.Util.clsConfig.getprintmsg("5625"), da.Tables[0].Rows[0]["Coupon"]?.ToString(), 1);
            }
            if (_table.TipAmt != 0d)
            {
                PrintDoubleLineInTwoLanguages(_arr, ZENMETOR.Util.clsConfig.getprintmsg("5257"), " : " + _table.TipAmt.ToString(strformat));
            }

            // The amount due is framed by rule lines and printed after a FONT3 entry, so it stands
            // apart from the lines above.
            _arr.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
            _arr.Add(DocumentPrinter.GetContent("FONT", "FONT3", ""));
            PrintDoubleLineInTwoLanguages(_arr, "AMOUNT DUE", " : " + amountdue);
            _arr.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
            /******************Customer Point******************/
            if (customerPoint != null && customerPoint.Length > 0)
            {
                // customerPoint is a member of this partial class, not a parameter. The point line
                // prints only when it holds text.
                PrintDoubleLineInTwoLanguages(_arr, clsConfig.getprintmsg("6088"), " : " + customerPoint);
                _arr.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
            }

            // Sums APPAMT over every payment row in table 5. The total feeds the balance line
            // below.
            double paidAmount = 0d;
            if (da.Tables[5].Rows.Count != 0)
            {
                foreach (DataRow payRow in da.Tables[5].Rows)
                {
                    string payName = payRow["NAME"].ToString().ToUpper();
                    if (payName == "CARD")
                    {
                        // Card payments add the card company in parentheses, or nothing when the
                        // name is empty.
                        string cardCompany = string.IsNullOrEmpty(payRow["CARDCOMPANY_NAME"].ToString()) ? "" : "(" + payRow["CARDCOMPANY_NAME"].ToString() + ")";
                        _arr.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(payRow["NAME"].ToString() + " : " + cardCompany, clsUtil.str2float(payRow["APPAMT"].ToString()).ToString(strformat))));
                        // Only payment rows with APPTYPE 1 add the IDSTR line and the approval
                        // number line.
                        if (payRow["APPTYPE"].ToString() == "1")
                        {
                            _arr.Add(DocumentPrinter.GetContent("STR", "", "     " + clsConfig.getprintmsg("5438") + " : " + payRow["IDSTR"].ToString()));
                            string approvalNo = payRow["APPNO"].ToString();
                            // Keeps only the last 12 characters of a long approval number: a
                            // 16-character value prints its final 12.
                            if (approvalNo.Length > 12)
                            {
                                approvalNo = approvalNo.Substring(approvalNo.Length - 12, 12);
                            }
                            _arr.Add(DocumentPrinter.GetContent("STR", "", "     " + clsConfig.getprintmsg("6244") + " : " + approvalNo));
                        }
                    }
                    else
                    {
                        _arr.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(payRow["NAME"].ToString(), clsUtil.str2float(payRow["APPAMT"].ToString()).ToString(strformat))));
                    }
                    paidAmount += clsUtil.str2float(payRow["APPAMT"].ToString());
                }
                _arr.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
            }
            // The balance is the amount due minus all payments: 50 due and 30 paid prints 20.00.
            // If payments exceed the amount due, the result is negative. The line appears only
            // when payments exist.
            if (da.Tables[5].Rows.Count > 0)
            {
                _arr.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5275") + " : ", (clsUtil.str2float(amountdue) - paidAmount).ToString(strformat))));
                _arr.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
            }

            // Suggested tips
            if (_table.TipAmt == 0d && clsConfig.codevals("CF121", 6) == "1")
            {
                // Up to three suggested tip rates come from values 1 to 3 of CF150. Suggestions
                // print only when no tip was entered and CF121 value 6 is 1.
                string tipRate1 = clsConfig.codevals("CF150", 1);
                string tipRate2 = clsConfig.codevals("CF150", 2);
                string tipRate3 = clsConfig.codevals("CF150", 3);
                double tip1 = 0d;
                double tip2 = 0d;
                double tip3 = 0d;
                string tipLine = string.Empty;
                // CF101 value 9 set to 1 bases tips on the amount due; any other value bases them
                // on the subtotal.
                string tipBase = clsConfig.codevals("CF101", 9) == "1" ? amountdue : subtotal;
                // A rate is used only if its integer form is positive, but the tip is computed
                // from its float form. With a base of 40, a rate of 15 gives 15% = 6.00.
                if (clsUtil.str2int32(tipRate1) > 0)
                {
                    tip1 = clsUtil.str2float(tipBase) * (clsUtil.str2float(tipRate1) / 100d);
                    tipLine = tipRate1 + "% = " + tip1.ToString(strformat);
                }
                if (clsUtil.str2int32(tipRate2) > 0)
                {
                    tip2 = clsUtil.str2float(tipBase) * (clsUtil.str2float(tipRate2) / 100d);
                    // Rates are joined with four spaces into one right-aligned line, for example
                    // 15% = 6.00    18% = 7.20.
                    tipLine = tipLine + "    " + tipRate2 + "% = " + tip2.ToString(strformat);
                }
                if (clsUtil.str2int32(tipRate3) > 0)
                {
                    tip3 = clsUtil.str2float(tipBase) * (clsUtil.str2float(tipRate3) / 100d);
                    tipLine = tipLine + "    " + tipRate3 + "% = " + tip3.ToString(strformat);
                }
                // The tip heading and line appear only if at least one rate is positive, so an
                // unset CF150 prints nothing.
                if (clsUtil.str2int32(tipRate1) > 0 || clsUtil.str2int32(tipRate2) > 0 || clsUtil.str2int32(tipRate3) > 0)
                {
                    _arr.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                    _arr.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("5948") + " :"));
                    _arr.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content("", tipLine)));
                    _arr.Add(DocumentPrinter.GetContent("FONT", "FONT0", ""));
                    _arr.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                }
            }

            // The customer block prints only when the table carries a customer name.
            if (!string.IsNullOrEmpty(_table.CustomerName))
            {
                _arr.Add(DocumentPrinter.GetContent("FONT", "FONT0", ""));
                string phoneNumber = string.Empty;
                // The phone falls back to the first row of table 6 only when the table has no
                // phone and that row exists. Otherwise it stays the table's value, which may be
                // empty.
                if (string.IsNullOrEmpty(_table.CustomerPhone) && da.Tables[6].Rows.Count > 0)
                {
                    phoneNumber = da.Tables[6].Rows[0]["CUSTOMERPHONE"].ToString();
                }
                else
                {
                    phoneNumber = _table.CustomerPhone;
                }
                PrintLineInPrimaryLanguage(_arr, clsConfig.getprintmsg("6087") + " : " + _table.CustomerName.Trim(), default, default, Alignment.Left);
                // With a second language enabled, the name line is printed again in that language.
                if (PrintTranslation.CanPrintInSecondLanguage)
                {
                    PrintLineInSecondaryLanguage(_arr, clsConfig.getprintmsg("6087") + " :  " + _table.CustomerName.Trim(), default, default, Alignment.Left);
                }
                PrintLineInTwoLanguages(_arr, clsConfig.getprintmsg("6053"), " :  " + phoneNumber, default, default, Alignment.Left);
                _arr.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
            }

            // This bordered pager line skips the value "0". The larger pager line further down
            // checks only for empty.
            if (!string.IsNullOrEmpty(_table.PagerNo) && _table.PagerNo != "0")
            {
                PrintLineInTwoLanguages(_arr, clsConfig.getprintmsg("6249"), " : " + _table.PagerNo, default, default, Alignment.Left);
                _arr.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
            }

            // The builder is given the same list that the direct _arr.Add calls use.
            ReceiptBuilder<DocumentPrinter> receipt = new ReceiptBuilder<DocumentPrinter>(_arr);

            // Delivery details print for the DELIVERY take process or process R. When table 6 has
            // no row, only the closing rule line appears.
            if (m_takeProcess == "DELIVERY" || _table.strprocess == "R")
            {
                if (da.Tables[6].Rows.Count > 0)
                {
                    string address = da.Tables[6].Rows[0]["Address"].ToString();
                    string zip = da.Tables[6].Rows[0]["Zip"].ToString();
                    string city = da.Tables[6].Rows[0]["City"].ToString();
                    string state = da.Tables[6].Rows[0]["State"].ToString();
                    string customerPhone = da.Tables[6].Rows[0]["CUSTOMERPHONE"].ToString();
                    string name = da.Tables[6].Rows[0]["NAME"].ToString();
                    string deliveryMemo = da.Tables[6].Rows[0]["DEL_MEMO"].ToString();
                    string street = da.Tables[6].Rows[0]["Street"].ToString();

                    // The heading uses size 2 and centred alignment before an empty line and the
                    // address fields.
                    PrintLineInTwoLanguages(_arr, ZENMETOR.Util.clsConfig.getprintmsg("6275"), default, 2, ailgnmet: Alignment.Middle); // Deliver Information
                    receipt.AddEmptyLine(1);

                    // Each address part prints only when it is not empty, in the order address,
                    // city, zip, street, state.
                    if (!string.IsNullOrEmpty(address))
                    {
                        PrintLineInTwoLanguages(_arr, clsConfig.getprintmsg("1263"), "  : " + address);
                    }

                    if (!string.IsNullOrEmpty(city))
                    {
                        PrintLineInTwoLanguages(_arr, clsConfig.getprintmsg("1264"), "  : " + city);
                    }

                    if (!string.IsNullOrEmpty(zip))
                    {
                        PrintLineInTwoLanguages(_arr, clsConfig.getprintmsg("5441"), "  : " + zip);
                    }

                    if (!string.IsNullOrEmpty(street))
                    {
                        PrintLineInTwoLanguages(_arr, clsConfig.getprintmsg("5442"), "  : " + street);
                    }

                    if (!string.IsNullOrEmpty(state))
                    {
                        PrintLineInTwoLanguages(_arr, clsConfig.getprintmsg("1265"), "  : " + state);
                    }

                    // Phone and name print even when they are empty.
                    PrintLineInTwoLanguages(_arr, clsConfig.getprintmsg("6053"), "  : " + customerPhone);

                    PrintLineInTwoLanguages(_arr, clsConfig.getprintmsg("5163"), "  : " + name);

                    if (!string.IsNullOrEmpty(deliveryMemo))
                    {
                        _arr.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                        // With a second language enabled the memo is added twice with the same
                        // text. Otherwise it is added once.
                        if (PrintTranslation.CanPrintInSecondLanguage)
                        {
                            _arr.Add(DocumentPrinter.GetContent("STR", "MEMO", clsConfig.getprintmsg("5037") + " : " + deliveryMemo));
                        }
                        _arr.Add(DocumentPrinter.GetContent("STR", "MEMO", clsConfig.getprintmsg("5037") + " : " + deliveryMemo));
                    }
                }

                _arr.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
            }

            //# DisplayPageListNumber----
            if (!string.IsNullOrEmpty(_table.PagerNo))
            {

                // The pager number is repeated here larger and centred, followed by a line from
                // the builder.
                receipt.AddRichString(clsConfig.getprintmsg("6249") + " : " + _table.PagerNo, default, 2, Alignment.Middle);
                receipt.AddLine();
            }
            // A table pager prints centred in FONT3 whenever TablePagerNo is not null, between two
            // empty lines.
            if (_table.TablePagerNo != null)
            {
                _arr.Add(DocumentPrinter.GetContent("STR", "", ""));
                _arr.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                _arr.Add(DocumentPrinter.GetContent("FONT", "FONT3", ""));
                _arr.Add(DocumentPrinter.GetContent("STR", "MEMO", _table.TablePagerLabel + " : " + _table.TablePagerNo + "\n"));
                _arr.Add(DocumentPrinter.GetContent("STR", "", ""));
            }

            // The footer resets alignment and prints the current local time. It then prints CF121
            // value 20 centred as a closing message.
            _arr.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
            _arr.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
            _arr.Add(DocumentPrinter.GetContent("STR", "", DateTime.Now.ToString()));
            _arr.Add(DocumentPrinter.GetContent("STR", "", ""));
            _arr.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
            _arr.Add(DocumentPrinter.GetContent("STR", "MEMO", clsConfig.codevals("CF121", 20)));
            _arr.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
            // When CF121 value 13 is 1, a CODE39 barcode is built from the sale date joined
            // directly with the check number.
            if (clsConfig.codevals("CF121", 13) == "1")
                _arr.Add(DocumentPrinter.GetContent("BARCODE", "CODE39", _table.saledate + _table.check_num));
        }
        /// <summary>
        /// Item_Print used to ItemList in Order
        /// </summary>
        /// <param name="da"> Dataset contains sales table details.</param>
        /// <param name="_enmPrintType"> _enmPrintType is an Models.Enum.PrintTypeEnum contains Print type is Print or Reprint </param>
        /// <param name="_arr">List Object that contains strings  obj</param>
        /// <param name="printer">O is used to Print for Outside Receipt"R" is Inside Receipt  </param>
        public void Item_Print(DataSet da, List<string[]> _arr, Models.Enum.PrintTypeEnum _enmPrintType, string printer)
        {
            // The builder is given the same list as the direct appends in this method.
            ReceiptBuilder<DocumentPrinter> receipt = new ReceiptBuilder<DocumentPrinter>(_arr);
            // These two flags decide whether the NAME2 texts print. Per the checks below, printer
            // O uses the CF121 flag and printer R uses the CF120 flag.
            bool withModifierRECEIPT = clsConfig.codevals("CF120", 15) == "1";
            bool withModifierKITCHEN = clsConfig.codevals("CF121", 15) == "1";
            string strformat = "";
            // Format code 110 supplies the number format used for every amount in the item list.
            clsConfig.getformat("110", ref strformat);
            // Holds the seat of the previous row so that a seat heading prints only when the seat
            // changes.
            string lastSeatNo = "";
            PrintOrderHeader(_arr, "Amount");
            foreach (DataRow dr in da.Tables[1].Rows)
            {
                double _Amt = 0;
                string strQTY, Name1, Name2, Total;
                // Weighed items take their quantity text from str2qty instead of the plain float
                // form.
                strQTY = clsUtil.str2float(dr["QTY"].ToString()).ToString();
                if (dr["weightchk"].ToString() == "1")
                {
                    strQTY = clsUtil.str2qty(dr["QTY"].ToString());
                }
                Name1 = dr["name1"].ToString();
                Name2 = dr["name2"].ToString();
                Total = string.Empty;
                if (dr["weightchk"].ToString() == "1")
                {
                    // For weighed items, MPRICE is added once and not scaled by weight. PRICE 12,
                    // MPRICE 2 and QTY 1.5 give (12-2)*1.5+2 = 17.00.
                    _Amt = (clsUtil.str2float(dr["PRICE"].ToString()) - clsUtil.str2float(dr["MPRICE"].ToString())) * clsUtil.str2float(dr["QTY"])
                        + clsUtil.str2float(dr["MPRICE"].ToString());
                    Total = _Amt.ToString(strformat);
                }
                else
                {
                    // Other items are price times quantity: 3.50 times 2 gives 7.00.
                    _Amt = clsUtil.str2float(dr["PRICE"].ToString()) * clsUtil.str2float(dr["QTY"]);
                    Total = _Amt.ToString(strformat);
                }

                // row and foreach for seat no and table no
                if (dr.Table.Columns.Contains("seat_no") && !string.IsNullOrEmpty(dr["seat_no"].ToString()) && dr["seat_no"].ToString().Trim().Length > 0)
                {
                    // A seat heading prints at each change of seat_no, so rows must arrive grouped
                    // by seat or the heading repeats. Seated rows also get their quantity indented
                    // by two spaces.
                    if (lastSeatNo != dr["seat_no"].ToString())
                    {
                        _arr.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("2451") + " #: " + dr["seat_no"].ToString()));
                    }
                    strQTY = "  " + strQTY.TrimStart();
                    lastSeatNo = dr["seat_no"].ToString();
                }

                // The quantity and the first name go on the left with the line total aligned
                // opposite.
                receipt.AddDoubleAlignmentRichString(RecpForm2(strQTY, -3) + Name1, Total, 1, 1);

                // The second name is added only when the flag for this printer type is set.
                if (Name2 != "")
                {
                    if (((withModifierKITCHEN && printer == "O") || (withModifierRECEIPT && printer == "R")))
                        _arr.Add(DocumentPrinter.GetContent("STR", "", RecpForm(" ", Name2, false)));
                };
                // modifier items print
                try
                {
                    // Table 2 rows are matched on both sno and lno of the item. The empty catch
                    // means a failed filter or missing table skips these rows silently.
                    DataRow[] dr_tmod1 = da.Tables[2].Select(" sno = " + dr["SNO"] + "and lno = " + dr["LNO"]);
                    foreach (DataRow dr1 in dr_tmod1)
                    {
                        _arr.Add(DocumentPrinter.GetContent("STR", "", RecpForm(" ", "  " + dr1["NAME"], false)));
                    }
                }
                catch (Exception ex) { }

                try
                {
                    // Table 3 rows are matched on sno only, and each prints NAME1 indented.
                    DataRow[] dr_mod1 = da.Tables[3].Select("sno = " + dr["SNO"]);
                    foreach (DataRow dr1 in dr_mod1)
                    {

                        _arr.Add(DocumentPrinter.GetContent("STR", "", RecpForm(" ", "  " + dr1["NAME1"], false)));
                        // NAME2 of a table 3 row follows the same printer-type flags as the item's
                        // second name.
                        if (dr1["NAME2"] != null && dr1["NAME2"].ToString() != "")
                        {
                            if (((withModifierKITCHEN && printer == "O") || (withModifierRECEIPT && printer == "R")))
                                _arr.Add(DocumentPrinter.GetContent("STR", "", RecpForm(" ", "  " + dr1["NAME2"], false)));
                        }

                        try
                        {
                            // With CF121 value 11 at 0, table 4 rows matching this table 3 row's
                            // lno and sno are nested under it.
                            if (clsConfig.codevals("CF121", 11) == "0")
                            {
                                DataRow[] dr_tmod21 = da.Tables[4].Select("lno = " + dr1["lno"] + "and sno = " + dr1["sno"]);
                                foreach (DataRow dr21 in dr_tmod21)
                                {
                                    _arr.Add(DocumentPrinter.GetContent("STR", "", RecpForm(" ", "  " + dr21["NAME"], false)));
                                }
                            }
                        }
                        catch { }
                    }
                }
                catch (Exception ex) { }

                try
                {
                    // The same CF121 value 11 setting lists table 4 rows that match the item's own
                    // sno and lno.
                    if (clsConfig.codevals("CF121", 11) == "0")
                    {
                        DataRow[] dr_dmod1 = da.Tables[4].Select(" sno = " + dr["SNO"] + "and lno = " + dr["LNO"]);
                        foreach (DataRow dr1 in dr_dmod1)
                        {
                            _arr.Add(DocumentPrinter.GetContent("STR", "", RecpForm(" ", "  " + dr1["NAME"], false)));
                        }
                    }
                }
                catch { }

                // A non-zero DC_AMT adds an indented negative discount line under the item.
                if (clsUtil.str2float(string.IsNullOrEmpty(dr["DC_AMT"].ToString()) ? "0" : dr["DC_AMT"].ToString()) != 0)
                {
                    string _Amt1 = "";

                    // The amount is DC_AMT as-is for weighed items and DC_AMT times QTY otherwise,
                    // so DC_AMT 1 with QTY 2 prints -2.00.
                    if (dr["WEIGHTCHK"].ToString() == "1")
                    {
                        _arr.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content("                " + dr["NAME"].ToString() + "  " + _Amt1, "-" + clsUtil.str2float(dr["DC_AMT"]).ToString(strformat))));
                    }
                    else
                    {
                        _arr.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content("                " + dr["NAME"].ToString() + "  " + _Amt1, "-" + (clsUtil.str2float(dr["DC_AMT"]) * clsUtil.str2float(dr["QTY"])).ToString(strformat))));
                    }
                }

            }
        }
    }
}
