/*
 * Appends the closing rows of a printed order slip to the caller's list of printer content rows.
 * The builder is created over that same list, and direct _arr.Add calls are mixed with builder
 * calls in one sequence, so the order of statements is the order of the printed rows. Two lookups
 * in ORDER_H, both keyed by sale date and check number, supply the server's employee code and the
 * order note. Single-character positions of the CF122 config value switch optional parts on or
 * off. A final optional block lists the rows in listOthers, with separate layouts for non-negative
 * and negative quantities.
 */
using ZENMETOR.Util;
using System;
using PrintXP.POSPrinter;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using POPsAPI.Helper;

namespace POPsAPI.Common
{
    public partial class OrdCommon
    {
        private void InsertTail(List<String[]> _arr, string custinfo, string _tablename, string _saledate, string _checkno, POPs.TABLEINFO m_tinfo,ArrayList listOthers = null)
        {
            ReceiptBuilder<DocumentPrinter> builder = new ReceiptBuilder<DocumentPrinter>(_arr);

            // Null becomes empty, and each single quote is doubled so the value can sit inside the
            // single-quoted literals of both queries below.
            string saleDateSql = (_saledate ?? "").Replace("'", "''");
            string checkNoSql = (_checkno ?? "").Replace("'", "''");
            string _strSql = new StringBuilder().AppendLine("SELECT SERVER_EMPCODE FROM ORDER_H ")
                             .AppendLine(string.Format("WHERE SALEDATE = '{0}' AND CHECK_NO = '{1}'", saleDateSql, checkNoSql)).ToString();
            // The returned code is only used through clsUtil.getempname when the time and server
            // line is written.
            string _tmpempcode = clsDBProcess.DBSelect(_strSql);
            string pagerStr = Util.GetPagerNumber(_saledate, _checkno);
            // The pager line, with its blank line before it, is added only when a pager number
            // exists for this sale date and check number.
            if (!string.IsNullOrEmpty(pagerStr))
            {
                builder.AddLine();
                builder.AddRichString(clsConfig.getprintmsg("6249") + " : " + pagerStr, null, 2, Alignment.Middle);
            }



            _arr.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
            // Pairs the current local time with the server's employee name in one two-part
            // ALIGNDOUBLE row.
            _arr.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(System.DateTime.Now.ToString() , clsUtil.getempname(_tmpempcode))));
            // Reads the class member customerName, not the custinfo parameter. The name is written
            // in FONT2, then the font goes back to FONT0.
            if (!string.IsNullOrEmpty(customerName))
            {
                _arr.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
                _arr.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("5519") + " : " + customerName));
                _arr.Add(DocumentPrinter.GetContent("FONT", "FONT0", ""));
            }

            // Position 14 of CF122 equal to "1" adds the table name and a five-character piece of
            // the check number.
            if (clsConfig.codevals("CF122", 14) == "1")
            {
                _arr.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                _arr.Add(DocumentPrinter.GetContent("FONT", "FONT3", ""));
                // Substring(8, 5) of the joined string needs at least 13 characters in total, or
                // it throws ArgumentOutOfRangeException. When _saledate is exactly 8 characters
                // long, the piece is the first five characters of _checkno.
                _arr.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                     Str2Content(_tablename, (_saledate + _checkno).Substring(8, 5))));
            }


            _strSql = string.Format("SELECT NOTE FROM ORDER_H WHERE SALEDATE = '{0}' AND CHECK_NO = '{1}'", saleDateSql, checkNoSql);

            // A null, empty or whitespace-only note prints nothing. Otherwise the note is written
            // centred and bold, between two empty rows.
            var order_h_note = clsDBProcess.DBSelect(_strSql);
            if (!string.IsNullOrWhiteSpace(order_h_note))
            {
                _arr.Add(DocumentPrinter.GetContent("STR", "", ""));
                _arr.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                _arr.Add(DocumentPrinter.GetContent("FONT", "BOLD2", ""));
                _arr.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", clsConfig.getprintmsg("6029") + " : " + order_h_note));
                _arr.Add(DocumentPrinter.GetContent("STR", "", ""));
            }

            // This block needs position 18 of CF122 to be "1" and a non-null, non-empty
            // listOthers. Each element must be an ArrayList of string[] rows, or the cast in the
            // inner loop throws.
            if (clsConfig.codevals("CF122", 18) == "1" && listOthers != null && listOthers.Count > 0)
            {
                // When false, the arrorder[9] lines are left out in most branches below. The
                // set-menu line in the kind "0" branch for non-negative quantities prints it
                // regardless.
                bool blShowOriginalStr2 = (clsConfig.codevals("CF122", 15) == "1") ? true : false;
                builder.AddDobuleLine();
                builder.AddEmptyLine();
                builder.AddRichString(clsConfig.getprintmsg("6336") + ":", null, 1);
                // Writes the column heading row, with "Amount" as its argument, before the item
                // rows.
                this.PrintOrderHeader(_arr, "Amount");
                for (int i = 0; i < listOthers.Count; i++)
                {
                    foreach (string[] arrorder in (ArrayList)listOthers[i])
                    {
                        string priceStr = "";
                        // The price goes in the right-hand column only when the row has more than
                        // 10 fields, index 10 is not empty and position 16 of CF122 is "1".
                        // double.Parse throws if that field is not numeric.
                        if (arrorder.Length > 10)
                        {
                            if (!string.IsNullOrEmpty(arrorder[10]?.ToString()) && clsConfig.codevals("CF122", 16) == "1")
                            {
                                priceStr = POPsAPI.Helper.Util.GetNumberByCurrentPrecision(double.Parse(arrorder[10].ToString()));
                            }
                        }
                        double qty = 0;
                        string qtyStr = "";
                        // An empty arrorder[1] leaves qty at 0 and qtyStr empty. For "2", qty is 2
                        // and qtyStr is "2". A zero qty stays blank unless arrorder[7] is "1", in
                        // which case str2qty formats every qty, zero included.
                        if (!string.IsNullOrEmpty(arrorder[1]))
                        {
                            qty = clsUtil.str2float(arrorder[1]);
                            if (qty != 0)
                            {
                                qtyStr = qty.ToString();
                            }
                            if (arrorder[7] == "1")
                            {
                                qtyStr = clsUtil.str2qty(qty.ToString());
                            }
                        }
                        // Zero and positive quantities take this branch. Negative quantities go to
                        // the else branch, which prints in the REVR style.
                        if (qty >= 0)
                        {
                            // A row with no name in arrorder[2] prints arrorder[5] indented by
                            // four spaces.
                            if (string.IsNullOrEmpty(arrorder[2]))
                            {
                                builder.AddRichString("    " + arrorder[5], 1);
                            }
                            else
                            {
                                // Rows whose arrorder[4] is "0" use RecpForm with the price
                                // column. After each one the font is reset to FONT1.
                                if (arrorder[4] == "0")
                                {
                                    // An empty quantity is padded to four spaces so the name stays
                                    // in the same column.
                                    if (string.IsNullOrEmpty(qtyStr))
                                    {
                                        qtyStr = "    ";
                                    }
                                    if (arrorder[2].IndexOf("[[") >= 0)
                                    {
                                        // The name is cut one character before "[[", which also
                                        // drops the character just before it. For "Pasta [[x]]",
                                        // IndexOf gives 6, so the result is "Pasta". If "[[" is at
                                        // index 0, the length becomes -1 and Substring throws.
                                        string Setmenu = arrorder[2].Substring(0, arrorder[2].IndexOf("[[") - 1);
                                        builder.AddDoubleAlignmentRichString(this.RecpForm(qtyStr, Setmenu, false), priceStr, 1);
                                        // The full name, including its "[[" part, is passed to
                                        // PrintSecondNameOfItem.
                                        PrintSecondNameOfItem(_arr, arrorder[2]);
                                        if (!string.IsNullOrEmpty(arrorder[9]))
                                        {
                                            _arr.Add(DocumentPrinter.GetContent("STR", "", this.RecpForm("  ", arrorder[9], true)));
                                        }
                                    }
                                    else
                                    {
                                        builder.AddDoubleAlignmentRichString(this.RecpForm(qtyStr, arrorder[2], false), priceStr, 1);
                                        PrintSecondNameOfItem(_arr, arrorder[2]);
                                        if (!string.IsNullOrEmpty(arrorder[9]) & blShowOriginalStr2)
                                        {
                                            _arr.Add(DocumentPrinter.GetContent("STR", "", this.RecpForm("  ", arrorder[9], true)));
                                        }
                                    }
                                    _arr.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                }
                                else
                                {
                                    if (arrorder[2] != null && arrorder[2] != "")
                                    {
                                        string strQtyBlank = "    ";
                                        string strMenu = arrorder[2];
                                        // Kind "1" rows print only the name, inside "< " and " >",
                                        // with no quantity. Any "[[" suffix is cut the same way as
                                        // for set menus.
                                        if (arrorder[4] == "1")
                                        {
                                            if (arrorder[2].IndexOf("[[") >= 0)
                                            {
                                                int loc = arrorder[2].IndexOf("[[");
                                                string FirstStr2 = arrorder[2].Substring(loc + 3);
                                                strMenu = arrorder[2].Substring(0, arrorder[2].IndexOf("[[") - 1);
                                            }
                                            _arr.Add(DocumentPrinter.GetContent("STR", "", "< " + strMenu + " >"));
                                            if (!string.IsNullOrEmpty(arrorder[9]) & blShowOriginalStr2)
                                            {
                                                _arr.Add(DocumentPrinter.GetContent("STR", "", "< " + arrorder[9] + " >"));
                                            }
                                        }
                                        else
                                        {
                                            if (arrorder[2].IndexOf("[[") >= 0)
                                            {
                                                string firstStr = arrorder[2].Substring(0, arrorder[2].IndexOf("[[") - 1);
                                                builder.AddRichString(strQtyBlank + qtyStr + " " + firstStr, 1, 1);
                                                if (!string.IsNullOrEmpty(arrorder[9]) & blShowOriginalStr2)
                                                {
                                                    builder.AddRichString(strQtyBlank + "  " + arrorder[9], 1, 1);
                                                }
                                            }
                                            else
                                            {
                                                // Convert.ToInt32 throws here if arrorder[6] is
                                                // empty or not numeric. Values above 1 put three
                                                // spaces between the quantity and the name instead
                                                // of one.
                                                if (Convert.ToInt32(arrorder[6]) > 1)
                                                {
                                                    builder.AddRichString(strQtyBlank + qtyStr + "   " + arrorder[2], 1, 1);
                                                }
                                                else
                                                {
                                                    builder.AddRichString(strQtyBlank + qtyStr + " " + arrorder[2], 1, 1);
                                                }

                                                if (!string.IsNullOrEmpty(arrorder[9]) & blShowOriginalStr2)
                                                {
                                                    builder.AddRichString(strQtyBlank + "  " + arrorder[9], 1, 1);
                                                }
                                            }

                                        }
                                    }
                                    else
                                    {
                                        _arr.Add(DocumentPrinter.GetContent("STR", "", qtyStr + " " + arrorder[2]));
                                        if (!string.IsNullOrEmpty(arrorder[9]) & blShowOriginalStr2)
                                        {
                                            builder.AddRichString("  " + arrorder[9], 1, 1);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // An empty arrorder[6] is skipped here to keep Convert.ToInt32 from
                            // throwing. A value above 1 blanks the quantity for this row.
                            if (arrorder[6] != "")
                                if (Convert.ToInt32(arrorder[6]) > 1)
                                {
                                    qtyStr = "";
                                }

                            // The REVR header message is written only for arrorder[4] values below
                            // 2 whose arrorder[6] is empty or below 2. For example, kind "0" with
                            // an empty arrorder[6] gets the header, while arrorder[6] of "3" gets
                            // neither the header nor a quantity.
                            if (Convert.ToInt32(arrorder[4]) < 2 && (arrorder[6] == "" || Convert.ToInt32(arrorder[6]) < 2))
                            {
                                _arr.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                _arr.Add(DocumentPrinter.GetContent("STR", "REVR", clsConfig.getprintmsg("5373")));
                                _arr.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            }

                            // A row with no name prints arrorder[5] as a MEMO row in FONT2, then
                            // the font goes back to FONT1.
                            if (string.IsNullOrEmpty(arrorder[2]))
                            {
                                _arr.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
                                _arr.Add(DocumentPrinter.GetContent("STR", "MEMO", arrorder[5]));
                                _arr.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            }
                            else
                            {
                                // Follows the same branching as the non-negative case, but every
                                // row is written directly in the REVR style with no price column.
                                // RecpForm is called with true here.
                                if (arrorder[4] == "0")
                                {
                                    if (arrorder[2].IndexOf("[[") >= 0)
                                    {
                                        string Setmenu = arrorder[2].Substring(0, arrorder[2].IndexOf("[[") - 1);
                                        _arr.Add(DocumentPrinter.GetContent("STR", "REVR", this.RecpForm(qtyStr, Setmenu, true)));
                                        if (!string.IsNullOrEmpty(arrorder[9]) & blShowOriginalStr2)
                                        {
                                            _arr.Add(DocumentPrinter.GetContent("STR", "REVR", this.RecpForm(" ", arrorder[9], true)));
                                        }
                                    }
                                    else
                                    {
                                        _arr.Add(DocumentPrinter.GetContent("STR", "REVR", this.RecpForm(qtyStr, arrorder[2], true)));
                                        if (!string.IsNullOrEmpty(arrorder[9]) & blShowOriginalStr2)
                                        {
                                            _arr.Add(DocumentPrinter.GetContent("STR", "REVR", this.RecpForm(" ", arrorder[9], true)));
                                        }
                                    }
                                }
                                else
                                {
                                    if (arrorder[2] != null && arrorder[2] != "")
                                    {
                                        string strQtyBlank = "    ";
                                        string strMenu = arrorder[2];
                                        if (arrorder[4] == "1")
                                        {
                                            if (arrorder[2].IndexOf("[[") >= 0)
                                            {
                                                strMenu = arrorder[2].Substring(0, arrorder[2].IndexOf("[[") - 1);
                                            }
                                            _arr.Add(DocumentPrinter.GetContent("STR", "REVR", "< " + strMenu + " >"));
                                        }
                                        else
                                        {
                                            if (arrorder[2].IndexOf("[[") >= 0)
                                            {
                                                string firstStr = arrorder[2].Substring(0, arrorder[2].IndexOf("[[") - 1);
                                                _arr.Add(DocumentPrinter.GetContent("STR", "REVR", strQtyBlank + qtyStr + " " + firstStr));
                                                if (!string.IsNullOrEmpty(arrorder[9]) & blShowOriginalStr2)
                                                {
                                                    _arr.Add(DocumentPrinter.GetContent("STR", "REVR", strQtyBlank + "  " + arrorder[9]));
                                                }
                                            }
                                            else
                                            {
                                                // As in the non-negative branch, this conversion
                                                // throws on an empty or non-numeric arrorder[6]. The
                                                // check at the start of this branch does not guard
                                                // this call.
                                                if (Convert.ToInt32(arrorder[6]) > 1)
                                                {
                                                    _arr.Add(DocumentPrinter.GetContent("STR", "REVR", strQtyBlank + qtyStr + "   " + arrorder[2]));
                                                }
                                                else
                                                {
                                                    _arr.Add(DocumentPrinter.GetContent("STR", "REVR", strQtyBlank + qtyStr + " " + arrorder[2]));
                                                }
                                                if (!string.IsNullOrEmpty(arrorder[9]) & blShowOriginalStr2)
                                                {
                                                    _arr.Add(DocumentPrinter.GetContent("STR", "REVR", strQtyBlank + "  " + arrorder[9]));
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        _arr.Add(DocumentPrinter.GetContent("STR", "REVR", qtyStr + " " + arrorder[2]));
                                        if (!string.IsNullOrEmpty(arrorder[9]) & blShowOriginalStr2)
                                        {
                                            _arr.Add(DocumentPrinter.GetContent("STR", "REVR", "  " + arrorder[9]));
                                        }
                                    }
                                }
                                // The font is reset to FONT1 after each named negative row, so the
                                // next row does not inherit the REVR formatting.
                                _arr.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            }
                        }
                    }
                }
            }
        }



    }
}
