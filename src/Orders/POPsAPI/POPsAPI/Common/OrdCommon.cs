/*
 * Turns the order rows stored for one station key (cukey) into an ordered list of print lines and
 * stores that list in copysl under the same key. Each output line is either text or a PRTF marker
 * that switches a style on with 1 and off with 0 around the text it styles. A model value of MD210
 * selects a four-lines-per-item output. Otherwise makeoption and whether _saledate is set decide
 * how rows are grouped, and where InsertHeader and InsertTail wrap each group. Any exception is
 * logged and leaves copysl without an entry for cukey.
 */
using System;
using System.Collections;
using ZENMETOR.Util;
using DcConfig = ZENMETOR.Util.clsConfig;
using KitchenMemo = Models.KitchenMemo;

namespace POPsAPI.Common
{
    public partial class OrdCommon
    {
        /// <summary>
        /// Serial_KitchenPrint Content for Kitchen and Bar Print
        /// Open second line to print double lang item name
        /// </summary>
        private void Serial_KitchenPrintContent(SortedList _basname, SortedList _basmodel, SortedList _retsl, int makeoption, string _tablename, string _saledate,
            string _check_no, bool AllCanceled, string custinfo, bool Rush,
            KitchenMemo.OrderList ordList, SortedList copysl, string sqtyformat, string unit, bool kitchenDualLang, string cukey, bool isReprint, bool isUpdate)
        {
            // Everything up to copysl.Add runs inside this try, so any failure is caught at the
            // bottom and only logged. Failures include a cukey missing from _retsl, an empty row
            // list, a non-numeric value passed to Convert.ToInt32, or a duplicate key in copysl.
            // When that happens the partly built list is dropped and the caller gets no lines for
            // this station.
            try
            {
                // Starts empty so the check further down can tell that neither _basname nor its
                // value supplied a name, and fall back to the configuration lookup.
                string printbasname = "";
                string checklabel = "";
                // belcolor is set once here and never reassigned, so every belcolor != "" test
                // below is true and those style lines always carry the literal COLOR. The variable
                // that changes with configuration is beltypewh.
                string belcolor = "COLOR";
                // The SortedList indexer gives null for an absent key, and calling ToString on
                // that would throw, so the key is checked with IndexOfKey first. The same guard is
                // used for _basmodel on the next line.
                if (_basname.IndexOfKey(cukey) > -1)
                {
                    printbasname = _basname[cukey].ToString();
                }
                // checklabel stays empty when _basmodel has no entry for cukey, which routes the
                // call to the ticket branches rather than the MD210 branch.
                if (_basmodel.IndexOfKey(cukey) > -1) checklabel = _basmodel[cukey].ToString();

                // beltypewh is the style used for cancel banners and for most lines in the
                // negative-quantity branches. It is REVR unless configuration code CF122 has "1"
                // at position 7, in which case it becomes COLOR, the same as belcolor.
                string beltypewh = "REVR";
                if (!string.IsNullOrEmpty(DcConfig.codevals("CF122", 7)) && DcConfig.codevals("CF122", 7) == "1")  //列印字體
                {
                    beltypewh = "COLOR";
                }
                // If _basname had no entry or an empty value, the station name shown in headers
                // comes from DcConfig.codeval(cukey) instead.
                if (string.IsNullOrEmpty(printbasname))
                {
                    printbasname = DcConfig.codeval(cukey);
                }
                // ints holds this station's rows, each a string[] read by fixed position. Position
                // 1 is the quantity text and 2 the item text, which may carry a [[ table suffix. 3
                // is a grouping id, 4 and 6 are numeric codes that pick the layout, 5 is printed
                // when 2 is empty, 8 adds a star, 9 is the second-language name, 10 and 11 form a
                // key and 12 is a table name. If cukey is absent, ints is null and the first
                // foreach throws.
                ArrayList ints = (ArrayList)_retsl[cukey];
                // al collects the lines of every group for this station in print order. Headers,
                // rows and tails are appended in sequence to this one list, which is finally
                // stored in copysl.
                ArrayList al = new ArrayList();

                // Any model other than MD210 uses the ticket layouts below. Within that path, a
                // makeoption other than 0 or 1 appends nothing, so an empty list is still stored
                // for cukey.
                if (checklabel != "MD210")
                {
                    // makeoption 0 prints a separate ticket, with its own header and tail, for
                    // each group of rows.
                    if (makeoption == 0)
                    {
                        // Groups are held in a SortedList, so tickets come out in key order by the
                        // default comparer rather than in input order. Rows inside one group keep
                        // their input order because each group is an ArrayList appended to.
                        SortedList sl = new SortedList();
                        foreach (string[] op in ints)
                        {
                            // With a sale date the rows are grouped by position 3 alone, because
                            // header and tail then use the shared _saledate, _check_no and
                            // _tablename. Without one, each row's own key fields are folded into
                            // the group key further down.
                            if (_saledate != "")
                            {
                                if (!sl.ContainsKey(op[3]))
                                {
                                    ArrayList al1 = new ArrayList();
                                    al1.Add(op);
                                    sl.Add(op[3], al1);
                                }
                                else
                                {
                                    ((ArrayList)sl[op[3]]).Add(op);
                                }
                            }
                            else
                            {
                                // The key is position 10 + 11 + 3. Later code cuts its first 13
                                // characters for the header and splits them 8 and 5 for the tail,
                                // so positions 10 and 11 together must give at least 13 characters
                                // or Substring throws. For example, K0000001 + 00042 + P2 gives
                                // the header id K000000100042, with K0000001 and 00042 passed to
                                // the tail.
                                if (!sl.ContainsKey(op[10] + op[11] + op[3]))
                                {
                                    ArrayList al1 = new ArrayList();
                                    al1.Add(op);
                                    sl.Add(op[10] + op[11] + op[3], al1);
                                }
                                else
                                {
                                    ((ArrayList)sl[op[10] + op[11] + op[3]]).Add(op);
                                }
                            }
                        }

                        // Each group becomes one ticket: a header, an optional all-cancelled
                        // banner, one block of lines per row, then a tail, all appended to the
                        // same al list.
                        foreach (string cusl in sl.Keys)
                        {
                            ArrayList ze = (ArrayList)sl[cusl];
                            if (_saledate != "")
                            {
                                // With a sale date, every group gets the same header built from
                                // _tablename and the concatenation of _saledate and _check_no.
                                // Only the rows printed under it differ.
                                InsertHeader(printbasname, _tablename, _saledate + _check_no, al, Rush, isReprint, isUpdate);
                            }
                            else
                            {
                                // Without a sale date, the table name comes from position 12 of
                                // the group's first row, and the id is the first 13 characters of
                                // the group key built above.
                                InsertHeader(printbasname, ((string[])ze[0])[12], cusl.Substring(0, 13), al, Rush, isReprint, isUpdate);
                            }

                            // When the whole order is cancelled, the message for code 5337 is
                            // printed once per ticket under the header, in large font and the
                            // beltypewh style.
                            if (AllCanceled)
                            {
                                al.Add("PRTF(" + beltypewh + ",1)");
                                al.Add("PRTF(FONT,1)");
                                al.Add(DcConfig.getmsg("5337"));
                                al.Add("PRTF(FONT,0)");
                                al.Add("PRTF(" + beltypewh + ",0)");
                            }
                            // Each row is formatted on its own. qt, qtstr and byinfo are reset on
                            // every pass, so nothing from one row leaks into the next.
                            foreach (string[] tempstr in ze)
                            {
                                // qt stays 0 when the quantity text is empty, and qtstr stays
                                // empty for a zero quantity. Zero and missing quantities therefore
                                // look the same below.
                                double qt = 0;
                                string qtstr = "";
                                string byinfo = "";
                                // The length check keeps shorter rows from indexing past their
                                // end. Any non-empty position 8 appends " *" to the name line.
                                if (tempstr.Length > 8 && !string.IsNullOrEmpty(tempstr[8]))
                                {
                                    byinfo = " *";
                                }
                                // The quantity is parsed with clsUtil.str2float. A non-zero result
                                // is printed with default double formatting, so 2 prints as "2"
                                // and 1.5 as "1.5".
                                if (!string.IsNullOrEmpty(tempstr[1]))
                                {
                                    qt = clsUtil.str2float(tempstr[1]);
                                    if (qt != 0)
                                    {
                                        qtstr = qt.ToString();
                                    }
                                }
                                // Only 10- and 13-element rows are checked for the unit flag,
                                // which sits third from the end. That is position 7 for a
                                // 10-element row and position 10 for a 13-element row.
                                if (tempstr.Length == 10 || tempstr.Length == 13)
                                {
                                    if (!string.IsNullOrEmpty(tempstr[tempstr.Length - 3]) && tempstr[tempstr.Length - 3] == "1")
                                    {
                                        if (qt != 0)
                                        {
                                            // With the flag set to "1", a non-zero quantity is
                                            // reformatted with sqtyformat and the unit is
                                            // appended. For example, a format of 0.00 and a unit
                                            // of kg turn 1.5 into "1.50 kg". A zero quantity with
                                            // the flag becomes " kg", because the unit is still
                                            // appended to the empty text.
                                            qtstr = qt.ToString(sqtyformat);
                                        }
                                        if (!string.IsNullOrEmpty(unit) & unit != "")
                                        {
                                            qtstr = qtstr + " " + unit;
                                        }
                                    }
                                }
                                // Rows with a non-negative quantity in an order that is not fully
                                // cancelled take this normal branch. Negative quantities, and
                                // every row of an all-cancelled order, go to the else branch. The
                                // single & evaluates both sides, which has no side effect here.
                                if (qt >= 0 & AllCanceled == false)
                                {
                                    // A row without item text prints position 5, indented four
                                    // spaces, in large font between belcolor markers.
                                    if (string.IsNullOrEmpty(tempstr[2]))
                                    {
                                        if (belcolor != "")
                                        {
                                            al.Add("PRTF(" + belcolor + ",1)");
                                        }
                                        al.Add("PRTF(FONT,1)");
                                        string idstr = "    ";
                                        al.Add(idstr + tempstr[5]);
                                        al.Add("PRTF(FONT,0)");
                                        al.Add("PRTF(" + belcolor + ",0)");
                                    }
                                    else
                                    {
                                        // Position 4 equal to "0" uses the aligned layout through
                                        // aligndoubleleft. Every other value uses the space-joined
                                        // layout in the else branch.
                                        if (tempstr[4] == "0")
                                        {
                                            // AddChangePrintMsg is called only when position 6 is
                                            // empty or below 1. The || stops Convert.ToInt32 from
                                            // seeing an empty string. makeoption 1 uses the wider
                                            // threshold of below 2 for the same call.
                                            if (string.IsNullOrEmpty(tempstr[6]) || Convert.ToInt32(tempstr[6]) < 1)
                                            {
                                                AddChangePrintMsg(al, tempstr, ordList, beltypewh);
                                            }
                                            // An empty quantity is replaced by four spaces, so
                                            // aligndoubleleft always receives a non-empty first
                                            // column for these rows.
                                            if (string.IsNullOrEmpty(qtstr))
                                            {
                                                qtstr = "    ";
                                            }
                                            // The belcolor on marker is added only for
                                            // zero-quantity rows, but the matching off marker
                                            // further down is always added.
                                            if (qt == 0 && belcolor != "")
                                            {
                                                al.Add("PRTF(" + belcolor + ",1)");
                                            }
                                            al.Add("PRTF(FONT,1)");
                                            al.Add("PRTF(BOLD1,1)");
                                            // The item text may end with a table suffix after
                                            // "[[". The name is cut one character before the
                                            // marker and the table number starts three characters
                                            // after it. For example, "Fried Rice [[ 12" has the
                                            // marker at index 11, so the name is "Fried Rice" and
                                            // the table number is "12".
                                            if (tempstr[2].IndexOf("[[") >= 0)
                                            {
                                                string tempstr1 = tempstr[2].Substring(0, tempstr[2].IndexOf("[[") - 1);
                                                string tableno = tempstr[2].Substring(tempstr[2].IndexOf("[[") + 3);
                                                al.Add("PRTF(BOLD1,0)");
                                                al.Add("PRTF(FONT,0)");
                                                // The table line uses the message for code 2451
                                                // followed by "#: " and the number. Bold and large
                                                // font are turned off around it and back on
                                                // afterwards, so the name line keeps its style.
                                                al.Add(DcConfig.getmsg("2451") + "#: " + tableno);
                                                al.Add("PRTF(FONT,1)");
                                                al.Add("PRTF(BOLD1,1)");

                                                al.Add(aligndoubleleft(qtstr, tempstr1, PRTMAXWITH));
                                                // The second-language name is added only when
                                                // position 9 is set and kitchenDualLang is true. It
                                                // goes in normal weight and font, aligned with a
                                                // single-space quantity column.
                                                if (!string.IsNullOrEmpty(tempstr[9]) & kitchenDualLang)
                                                {
                                                    al.Add("PRTF(BOLD1,0)");
                                                    al.Add("PRTF(FONT,0)");
                                                    al.Add(aligndoubleleft(" ", tempstr[9], PRTMAXWITH));
                                                }
                                            }
                                            else
                                            {
                                                al.Add(aligndoubleleft(qtstr, tempstr[2], PRTMAXWITH));
                                                if (!string.IsNullOrEmpty(tempstr[9]) & kitchenDualLang)
                                                {
                                                    al.Add("PRTF(BOLD1,0)");
                                                    al.Add("PRTF(FONT,0)");
                                                    al.Add(aligndoubleleft(" ", tempstr[9], PRTMAXWITH));
                                                }
                                            }
                                            // Bold, font and colour are closed in reverse order
                                            // after every aligned row, whichever of the inner
                                            // branches ran.
                                            al.Add("PRTF(BOLD1,0)");
                                            al.Add("PRTF(FONT,0)");
                                            al.Add("PRTF(" + belcolor + ",0)");
                                        }
                                        else
                                        {
                                            // Position 4 equal to "1" also calls
                                            // AddChangePrintMsg, and does so regardless of
                                            // position 6. Other non-zero codes skip that call.
                                            if (tempstr[4].Equals("1"))
                                            {
                                                AddChangePrintMsg(al, tempstr, ordList, beltypewh);
                                            }
                                            // As in the aligned layout, the colour on marker
                                            // depends on a zero quantity, while the off marker at
                                            // the end of the block is unconditional.
                                            if (qt == 0 && belcolor != "")
                                            {
                                                al.Add("PRTF(" + belcolor + ",1)");
                                            }
                                            if (tempstr[2] != null && tempstr[2] != "")
                                            {
                                                string idstr1 = "    ";
                                                string printstring = tempstr[2];
                                                // Rows with position 4 equal to "1" print the item
                                                // text wrapped as "< text >" in large, non-bold
                                                // font. Any table line comes before it, and the
                                                // second-language name is wrapped the same way.
                                                if (tempstr[4] == "1")
                                                {
                                                    if (tempstr[2].IndexOf("[[") >= 0)
                                                    {
                                                        string tableno = tempstr[2].Substring(tempstr[2].IndexOf("[[") + 3);
                                                        al.Add("PRTF(BOLD1,0)");
                                                        al.Add("PRTF(FONT,0)");
                                                        al.Add(DcConfig.getmsg("2451") + "#: " + tableno);
                                                        // printstring begins as the full text and is
                                                        // shortened to the part before the "[[" marker only
                                                        // when a table suffix exists. The bracketed line
                                                        // therefore never shows the suffix.
                                                        printstring = tempstr[2].Substring(0, tempstr[2].IndexOf("[[") - 1);
                                                    }
                                                    al.Add("PRTF(BOLD1,0)");
                                                    al.Add("PRTF(FONT,1)");
                                                    al.Add("< " + printstring + " >");
                                                    if (!string.IsNullOrEmpty(tempstr[9]) & kitchenDualLang)
                                                    {
                                                        al.Add("< " + tempstr[9] + " >");
                                                    }
                                                }
                                                else if (tempstr[2].IndexOf("[[") >= 0)
                                                {
                                                    // For other codes with a table suffix, the table
                                                    // number is not printed at all. The name is cut
                                                    // before the marker and printed as four spaces, the
                                                    // quantity, a space, the name and the optional star.
                                                    al.Add("PRTF(BOLD1,1)");
                                                    al.Add("PRTF(FONT,1)");
                                                    string tempstr1 = tempstr[2].Substring(0, tempstr[2].IndexOf("[[") - 1);
                                                    // For example, a quantity of "2", the text "Soup [[
                                                    // 5" and a position 8 value give "    2 Soup *".
                                                    al.Add(idstr1 + qtstr + " " + tempstr1 + byinfo);
                                                    if (!string.IsNullOrEmpty(tempstr[9]) & kitchenDualLang)
                                                    {
                                                        al.Add("PRTF(BOLD1,0)");
                                                        al.Add("PRTF(FONT,0)");
                                                        al.Add(idstr1 + "  " + tempstr[9]);
                                                    }
                                                }
                                                else
                                                {
                                                    al.Add("PRTF(BOLD1,1)");
                                                    al.Add("PRTF(FONT,1)");
                                                    // Position 6 above 1 widens the gap between quantity
                                                    // and name from one space to three. For example, "2"
                                                    // and "Soup" print "    2   Soup" instead of "    2
                                                    // Soup". This conversion has no empty check, so an
                                                    // empty or non-numeric position 6 throws into the
                                                    // outer catch.
                                                    if (Convert.ToInt32(tempstr[6]) > 1)
                                                    {
                                                        al.Add(idstr1 + qtstr + "   " + tempstr[2] + byinfo);
                                                    }
                                                    else
                                                    {
                                                        al.Add(idstr1 + qtstr + " " + tempstr[2] + byinfo);
                                                    }

                                                    // The second-language line is indented to sit under
                                                    // the name: four spaces plus two, in normal weight
                                                    // and font.
                                                    if (!string.IsNullOrEmpty(tempstr[9]) & kitchenDualLang)
                                                    {
                                                        al.Add("PRTF(BOLD1,0)");
                                                        al.Add("PRTF(FONT,0)");
                                                        al.Add(idstr1 + "  " + tempstr[9]);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                al.Add(qtstr + " " + tempstr[2]);
                                                if (!string.IsNullOrEmpty(tempstr[9]) & kitchenDualLang)
                                                {
                                                    al.Add("PRTF(BOLD1,0)");
                                                    al.Add("PRTF(FONT,0)");
                                                    al.Add("  " + tempstr[9]);
                                                }
                                            }
                                            // These close markers run after every space-joined
                                            // row, including the bracketed case, which had already
                                            // turned bold off.
                                            al.Add("PRTF(BOLD1,0)");
                                            al.Add("PRTF(FONT,0)");
                                            al.Add("PRTF(" + belcolor + ",0)");

                                        }
                                    }
                                }
                                else
                                {

                                    // In the negative or cancelled branch the quantity is blanked
                                    // when position 6 is above 1. A null position 6 passes the !=
                                    // "" test but converts to 0, so it keeps its quantity.
                                    if (tempstr[6] != "" && Convert.ToInt32(tempstr[6]) > 1) qtstr = "";
                                    // The message for code 5373 is printed above the row only when
                                    // the order is not fully cancelled, so here only for negative
                                    // quantities. Position 4 must convert below 2, and position 6
                                    // must be empty or below 2. Fully cancelled orders rely on the
                                    // 5337 banner under the header instead.
                                    if (AllCanceled == false &&
                                        Convert.ToInt32(tempstr[4]) < 2 && (string.IsNullOrEmpty(tempstr[6]) || Convert.ToInt32(tempstr[6]) < 2))
                                    {
                                        al.Add("PRTF(" + beltypewh + ",1)");
                                        al.Add("PRTF(FONT,1)");
                                        al.Add(DcConfig.getmsg("5373"));
                                        al.Add("PRTF(FONT,0)");
                                        al.Add("PRTF(" + beltypewh + ",0)");
                                    }
                                    // A row without item text prints position 5 with no indent, in
                                    // large font and the beltypewh style.
                                    if (string.IsNullOrEmpty(tempstr[2]))
                                    {
                                        if (belcolor != "")
                                        {
                                            al.Add("PRTF(" + beltypewh + ",1)");
                                        }
                                        al.Add("PRTF(FONT,1)");
                                        al.Add(tempstr[5]);
                                        al.Add("PRTF(FONT,0)");
                                        al.Add("PRTF(" + beltypewh + ",0)");
                                    }
                                    else
                                    {
                                        // Aligned rows in this branch use the beltypewh style
                                        // instead of belcolor, and open it for every row rather
                                        // than only for zero quantities.
                                        if (tempstr[4] == "0")
                                        {
                                            al.Add("PRTF(FONT,1)");
                                            al.Add("PRTF(" + beltypewh + ",1)");
                                            al.Add("PRTF(BOLD1,1)");
                                            if (tempstr[2].IndexOf("[[") >= 0)
                                            {
                                                string tempstr1 = tempstr[2].Substring(0, tempstr[2].IndexOf("[[") - 1);
                                                string tableno = tempstr[2].Substring(tempstr[2].IndexOf("[[") + 3);
                                                al.Add("PRTF(BOLD1,0)");
                                                al.Add("PRTF(FONT,0)");
                                                al.Add(DcConfig.getmsg("2451") + "#: " + tableno);
                                                al.Add("PRTF(FONT,1)");
                                                al.Add("PRTF(BOLD1,1)");
                                                al.Add(aligndoubleleft(qtstr, tempstr1, PRTMAXWITH));
                                                if (!string.IsNullOrEmpty(tempstr[9]) & kitchenDualLang)
                                                {
                                                    al.Add("PRTF(BOLD1,0)");
                                                    al.Add("PRTF(FONT,0)");
                                                    al.Add(aligndoubleleft(" ", tempstr[9], PRTMAXWITH));
                                                }
                                            }
                                            else
                                            {
                                                // Same aligned name and second-language lines as the
                                                // normal branch, now inside the beltypewh style.
                                                al.Add(aligndoubleleft(qtstr, tempstr[2], PRTMAXWITH));
                                                if (!string.IsNullOrEmpty(tempstr[9]) & kitchenDualLang)
                                                {
                                                    al.Add("PRTF(BOLD1,0)");
                                                    al.Add("PRTF(FONT,0)");
                                                    al.Add(aligndoubleleft(" ", tempstr[9], PRTMAXWITH));
                                                }
                                            }
                                            al.Add("PRTF(BOLD1,0)");
                                            al.Add("PRTF(FONT,0)");
                                            al.Add("PRTF(" + beltypewh + ",0)");
                                        }
                                        else
                                        {
                                            // Space-joined rows in this branch also open font,
                                            // beltypewh and bold up front, and close all three at
                                            // the end.
                                            al.Add("PRTF(FONT,1)");
                                            al.Add("PRTF(" + beltypewh + ",1)");
                                            al.Add("PRTF(BOLD1,1)");
                                            if (tempstr[2] != null && tempstr[2] != "")
                                            {
                                                // A "1" code gives the same bracketed form as the
                                                // normal branch, except that no second-language line
                                                // is added here.
                                                if (tempstr[4] == "1")
                                                {
                                                    string printstring = tempstr[2];

                                                    if (tempstr[2].IndexOf("[[") >= 0)
                                                    {
                                                        string tableno = tempstr[2].Substring(tempstr[2].IndexOf("[[") + 3);
                                                        al.Add("PRTF(BOLD1,0)");
                                                        al.Add("PRTF(FONT,0)");
                                                        al.Add(DcConfig.getmsg("2451") + "#: " + tableno);
                                                        printstring = tempstr[2].Substring(0, tempstr[2].IndexOf("[[") - 1);
                                                    }
                                                    al.Add("PRTF(BOLD1,0)");
                                                    al.Add("PRTF(FONT,1)");
                                                    al.Add("< " + printstring + " >");

                                                }
                                                else
                                                    if (tempstr[2].IndexOf("[[") >= 0)
                                                    {
                                                        // The name is cut before the "[[" marker and the
                                                        // table number is not printed, matching the normal
                                                        // branch's layout for this case.
                                                        string idstr1 = "    ";
                                                        al.Add("PRTF(BOLD1,1)");
                                                        al.Add("PRTF(FONT,1)");
                                                        string tempstr1 = tempstr[2].Substring(0, tempstr[2].IndexOf("[[") - 1);
                                                        al.Add(idstr1 + qtstr + " " + tempstr1 + byinfo);
                                                        if (!string.IsNullOrEmpty(tempstr[9]) & kitchenDualLang)
                                                        {
                                                            al.Add("PRTF(BOLD1,0)");
                                                            al.Add("PRTF(FONT,0)");
                                                            al.Add(idstr1 + "  " + tempstr[9]);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        string idstr1 = "    ";
                                                        al.Add("PRTF(BOLD1,1)");
                                                        al.Add("PRTF(FONT,1)");
                                                        // The same three-space versus one-space gap rule
                                                        // applies here. It is keyed on position 6 and
                                                        // converted without an empty check.
                                                        if (Convert.ToInt32(tempstr[6]) > 1)
                                                        {
                                                            al.Add(idstr1 + qtstr + "   " + tempstr[2] + byinfo);
                                                        }
                                                        else
                                                        {
                                                            al.Add(idstr1 + qtstr + " " + tempstr[2] + byinfo);
                                                        }
                                                        if (!string.IsNullOrEmpty(tempstr[9]) & kitchenDualLang)
                                                        {
                                                            al.Add("PRTF(BOLD1,0)");
                                                            al.Add("PRTF(FONT,0)");
                                                            al.Add(idstr1 + "  " + tempstr[9]);
                                                        }
                                                    }
                                            }
                                            else
                                            {
                                                al.Add(qtstr + " " + tempstr[2]);
                                                if (!string.IsNullOrEmpty(tempstr[9]) & kitchenDualLang)
                                                {
                                                    al.Add("PRTF(BOLD1,0)");
                                                    al.Add("PRTF(FONT,0)");
                                                    al.Add("  " + tempstr[9]);
                                                }
                                            }
                                            // The closing markers undo the font, beltypewh and
                                            // bold opened at the start of this layout.
                                            al.Add("PRTF(BOLD1,0)");
                                            al.Add("PRTF(FONT,0)");
                                            al.Add("PRTF(" + beltypewh + ",0)");
                                        }
                                    }

                                }
                            }
                            // Each ticket ends with InsertTail. Without a sale date, the group
                            // key's first 8 characters stand in the sale date slot and the next 5
                            // in the check number slot, the same split used in the example above.
                            if (_saledate != "")
                                InsertTail(al, custinfo, _tablename, _saledate, _check_no);
                            else
                                InsertTail(al, custinfo, ((string[])ze[0])[12], cusl.Substring(0, 8), cusl.Substring(8, 5));
                        }
                    }
                    else if (makeoption == 1)
                    {
                        // makeoption 1 with a sale date prints every row of the station on one
                        // ticket, with a single header and a single tail.
                        if (_saledate != "")
                        {
                            InsertHeader(printbasname, _tablename, _saledate + _check_no, al, Rush, isReprint, isUpdate);
                            if (AllCanceled)
                            {
                                al.Add("PRTF(" + beltypewh + ",1)");
                                al.Add("PRTF(FONT,1)");
                                al.Add(DcConfig.getmsg("5337"));
                                al.Add("PRTF(FONT,0)");
                                al.Add("PRTF(" + beltypewh + ",0)");
                            }
                            // baseprtid holds the position 3 id of the row group currently being
                            // printed. It is read from the first row, so an empty row list throws
                            // here and ends in the catch.
                            string baseprtid = ((string[])ints[0])[3];
                            // loopin counts rows from 1, so after a row is printed ints[loopin] is
                            // the next row. This feeds the blank-line check below.
                            int loopin = 0;
                            foreach (string[] tempstr in ints)
                            {
                                loopin++;
                                double qt = 0;
                                string qtstr = "";
                                string byinfo = "";
                                if (tempstr.Length > 8 && !string.IsNullOrEmpty(tempstr[8]))
                                {
                                    byinfo = " *";
                                }
                                if (!string.IsNullOrEmpty(tempstr[1]))
                                {
                                    qt = clsUtil.str2float(tempstr[1]);
                                    if (qt != 0)
                                    {
                                        qtstr = qt.ToString();
                                    }
                                }
                                if (tempstr.Length == 10 || tempstr.Length == 13)
                                {
                                    if (!string.IsNullOrEmpty(tempstr[tempstr.Length - 3]) && tempstr[tempstr.Length - 3] == "1")
                                    {
                                        if (qt != 0)
                                        {
                                            qtstr = qt.ToString(sqtyformat);
                                        }
                                        if (!string.IsNullOrEmpty(unit) & unit != "")
                                        {
                                            qtstr = qtstr + " " + unit;
                                        }
                                    }
                                }
                                // The normal branch here mirrors makeoption 0, with two
                                // differences: the AddChangePrintMsg threshold, and an extra
                                // two-space indent for position 6 values above 1.
                                if (qt >= 0 & AllCanceled == false)
                                {

                                    if (string.IsNullOrEmpty(tempstr[2]))
                                    {
                                        if (belcolor != "")
                                        {
                                            al.Add("PRTF(" + belcolor + ",1)");
                                        }
                                        al.Add("PRTF(FONT,1)");
                                        string idstr = "    ";
                                        al.Add(idstr + tempstr[5]);
                                        al.Add("PRTF(FONT,0)");
                                        al.Add("PRTF(" + belcolor + ",0)");
                                    }
                                    else
                                    {
                                        if (tempstr[4] == "0")
                                        {
                                            // Here the change message is added when position 6 is
                                            // empty or below 2, compared with below 1 in
                                            // makeoption 0.
                                            if (string.IsNullOrEmpty(tempstr[6]) || Convert.ToInt32(tempstr[6]) < 2)
                                            {
                                                AddChangePrintMsg(al, tempstr, ordList, beltypewh);
                                            }
                                            // Position 6 above 1 indents the table line, the name
                                            // and the second-language name by two spaces, and this
                                            // indent is passed into aligndoubleleft.
                                            string idstr = "";
                                            if (!string.IsNullOrEmpty(tempstr[6]) && Convert.ToInt32(tempstr[6]) > 1)
                                            {
                                                idstr = "  ";
                                            }
                                            if (qt == 0 && belcolor != "")
                                            {
                                                al.Add("PRTF(" + belcolor + ",1)");
                                            }
                                            al.Add("PRTF(FONT,1)");
                                            al.Add("PRTF(BOLD1,1)");
                                            if (tempstr[2].IndexOf("[[") >= 0)
                                            {
                                                string tempstr1 = tempstr[2].Substring(0, tempstr[2].IndexOf("[[") - 1);
                                                string tableno = tempstr[2].Substring(tempstr[2].IndexOf("[[") + 3);
                                                al.Add("PRTF(BOLD1,0)");
                                                al.Add("PRTF(FONT,0)");
                                                // The table line carries the same indent as its
                                                // item, so an indented row keeps its table line
                                                // under it.
                                                al.Add(idstr + DcConfig.getmsg("2451") + "#: " + tableno);
                                                al.Add("PRTF(FONT,1)");
                                                al.Add("PRTF(BOLD1,1)");
                                                al.Add(aligndoubleleft(qtstr, idstr + tempstr1, PRTMAXWITH));
                                                if (!string.IsNullOrEmpty(tempstr[9]) & kitchenDualLang)
                                                {
                                                    al.Add("PRTF(FONT,0)");
                                                    al.Add("PRTF(BOLD1,0)");
                                                    al.Add(aligndoubleleft(" ", idstr + tempstr[9], PRTMAXWITH));
                                                }
                                            }
                                            else
                                            {
                                                al.Add(aligndoubleleft(qtstr, idstr + tempstr[2], PRTMAXWITH));
                                                if (!string.IsNullOrEmpty(tempstr[9]) & kitchenDualLang)
                                                {
                                                    al.Add("PRTF(FONT,0)");
                                                    al.Add("PRTF(BOLD1,0)");
                                                    al.Add(aligndoubleleft(" ", idstr + tempstr[9], PRTMAXWITH));
                                                }
                                            }
                                            al.Add("PRTF(BOLD1,0)");
                                            al.Add("PRTF(FONT,0)");
                                            al.Add("PRTF(" + belcolor + ",0)");
                                        }
                                        else
                                        {
                                            if (tempstr[4].Equals("1"))
                                            {
                                                AddChangePrintMsg(al, tempstr, ordList, beltypewh);
                                            }
                                            // idstr starts empty and is set to four spaces only
                                            // for the space-joined layouts inside the next
                                            // condition.
                                            string idstr = "";
                                            if (qt == 0 && belcolor != "")
                                            {
                                                al.Add("PRTF(" + belcolor + ",1)");
                                            }
                                            al.Add("PRTF(FONT,1)");
                                            al.Add("PRTF(BOLD1,1)");
                                            // This condition also needs position 4 to convert
                                            // above 0. Since "0" itself was handled above, this
                                            // only excludes text such as "00" or "-1", which fall
                                            // back to quantity, space and text.
                                            if (tempstr[2] != null && tempstr[2] != "" && Convert.ToInt32(tempstr[4]) > 0)
                                            {
                                                idstr = "    ";
                                                if (tempstr[4] == "1")
                                                {
                                                    string printstring = tempstr[2];
                                                    // For a "1" code, bold and font are turned off
                                                    // before the optional table line, and then only the
                                                    // font is turned back on for the bracketed name.
                                                    al.Add("PRTF(BOLD1,0)");
                                                    al.Add("PRTF(FONT,0)");
                                                    if (tempstr[2].IndexOf("[[") >= 0)
                                                    {
                                                        string tableno = tempstr[2].Substring(tempstr[2].IndexOf("[[") + 3);
                                                        al.Add(DcConfig.getmsg("2451") + "#: " + tableno);
                                                        printstring = tempstr[2].Substring(0, tempstr[2].IndexOf("[[") - 1);
                                                    }
                                                    al.Add("PRTF(FONT,1)");
                                                    al.Add("< " + printstring + " >");
                                                    if (!string.IsNullOrEmpty(tempstr[9]) & kitchenDualLang)
                                                    {
                                                        al.Add("< " + tempstr[9] + " >");
                                                    }
                                                }
                                                else if (tempstr[2].IndexOf("[[") >= 0)
                                                {
                                                    // The name is cut before the "[[" marker and the
                                                    // table number is not printed. The line starts with
                                                    // the four-space idstr set above.
                                                    string tempstr1 = tempstr[2].Substring(0, tempstr[2].IndexOf("[[") - 1);
                                                    al.Add("PRTF(BOLD1,1)");
                                                    al.Add("PRTF(FONT,1)");
                                                    al.Add(idstr + qtstr + " " + tempstr1 + byinfo);
                                                    if (!string.IsNullOrEmpty(tempstr[9]) & kitchenDualLang)
                                                    {
                                                        al.Add("PRTF(FONT,0)");
                                                        al.Add("PRTF(BOLD1,0)");
                                                        al.Add(idstr + "  " + tempstr[9]);
                                                    }
                                                }
                                                else
                                                {
                                                    al.Add("PRTF(BOLD1,1)");
                                                    al.Add("PRTF(FONT,1)");
                                                    // Position 6 above 1 gives the three-space gap
                                                    // between quantity and name, as in the other
                                                    // layouts. It is converted without an empty check.
                                                    if (Convert.ToInt32(tempstr[6]) > 1)
                                                    {
                                                        al.Add(idstr + qtstr + "   " + tempstr[2] + byinfo);
                                                    }
                                                    else
                                                    {
                                                        al.Add(idstr + qtstr + " " + tempstr[2] + byinfo);
                                                    }
                                                    if (!string.IsNullOrEmpty(tempstr[9]) & kitchenDualLang)
                                                    {
                                                        al.Add("PRTF(FONT,0)");
                                                        al.Add("PRTF(BOLD1,0)");
                                                        al.Add(idstr + "  " + tempstr[9]);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Reached when position 4 converts to 0 or below.
                                                // The quantity and full text are joined with one
                                                // space, with no indent and no star.
                                                al.Add(qtstr + " " + tempstr[2]);
                                                if (!string.IsNullOrEmpty(tempstr[9]) & kitchenDualLang)
                                                {
                                                    al.Add("PRTF(FONT,0)");
                                                    al.Add("PRTF(BOLD1,0)");
                                                    al.Add("  " + tempstr[9]);
                                                }
                                            }
                                            al.Add("PRTF(BOLD1,0)");
                                            al.Add("PRTF(FONT,0)");
                                            al.Add("PRTF(" + belcolor + ",0)");

                                        }
                                    }
                                    // A blank line is added after a row when the next row has a
                                    // different position 3 id. For example, ids A, A, B put a
                                    // blank line between the second and third rows, and nothing
                                    // follows the last row. The check sits inside the normal
                                    // branch, so negative or cancelled rows never add a separator.
                                    if (loopin < ints.Count)
                                    {
                                        if (baseprtid != ((string[])ints[loopin])[3])
                                        {
                                            al.Add("");
                                        }
                                        baseprtid = ((string[])ints[loopin])[3];
                                    }
                                }
                                else
                                {
                                    // The negative or cancelled branch here matches makeoption 0:
                                    // the quantity is blanked for position 6 above 1, and the 5373
                                    // banner appears under the same conditions.
                                    if (tempstr[6] != "" && Convert.ToInt32(tempstr[6]) > 1) qtstr = "";
                                    if (AllCanceled == false &&
                                        Convert.ToInt32(tempstr[4]) < 2 && (string.IsNullOrEmpty(tempstr[6]) || Convert.ToInt32(tempstr[6]) < 2))
                                    {
                                        al.Add("PRTF(" + beltypewh + ",1)");
                                        al.Add("PRTF(FONT,1)");
                                        al.Add(DcConfig.getmsg("5373"));
                                        al.Add("PRTF(FONT,0)");
                                        al.Add("PRTF(" + beltypewh + ",0)");
                                    }
                                    // A row without item text prints position 5 with no indent, in
                                    // large font, between belcolor markers.
                                    if (string.IsNullOrEmpty(tempstr[2]))
                                    {
                                        if (belcolor != "")
                                        {
                                            al.Add("PRTF(" + belcolor + ",1)");
                                        }
                                        al.Add("PRTF(FONT,1)");
                                        al.Add(tempstr[5]);
                                        al.Add("PRTF(FONT,0)");
                                        al.Add("PRTF(" + belcolor + ",1)");
                                    }
                                    else
                                    {
                                        if (tempstr[4] == "0")
                                        {
                                            al.Add("PRTF(" + beltypewh + ",1)");
                                            al.Add("PRTF(FONT,1)");
                                            al.Add("PRTF(BOLD1,1)");
                                            // As in the normal branch, position 6 above 1 indents
                                            // the table line, the name and the second-language
                                            // name by two spaces.
                                            string idstr = "";
                                            if (!string.IsNullOrEmpty(tempstr[6]) && Convert.ToInt32(tempstr[6]) > 1)
                                            {
                                                idstr = "  ";
                                            }
                                            if (qt == 0 && belcolor != "")
                                            {
                                                al.Add("PRTF(" + belcolor + ",1)");
                                            }
                                            al.Add("PRTF(FONT,1)");
                                            al.Add("PRTF(BOLD1,1)");
                                            if (tempstr[2].IndexOf("[[") >= 0)
                                            {
                                                string tempstr1 = tempstr[2].Substring(0, tempstr[2].IndexOf("[[") - 1);
                                                string tableno = tempstr[2].Substring(tempstr[2].IndexOf("[[") + 3);
                                                al.Add("PRTF(BOLD1,0)");
                                                al.Add("PRTF(FONT,0)");
                                                al.Add(idstr + DcConfig.getmsg("2451") + "#: " + tableno);
                                                al.Add("PRTF(FONT,1)");
                                                al.Add("PRTF(BOLD1,1)");
                                                al.Add(aligndoubleleft(qtstr, idstr + tempstr1, PRTMAXWITH));
                                                if (!string.IsNullOrEmpty(tempstr[9]) & kitchenDualLang)
                                                {
                                                    al.Add("PRTF(FONT,0)");
                                                    al.Add("PRTF(BOLD1,0)");
                                                    al.Add(aligndoubleleft(" ", idstr + tempstr[9], PRTMAXWITH));
                                                }
                                            }
                                            else
                                            {
                                                al.Add(aligndoubleleft(qtstr, idstr + tempstr[2], PRTMAXWITH));
                                                if (!string.IsNullOrEmpty(tempstr[9]) & kitchenDualLang)
                                                {
                                                    al.Add("PRTF(FONT,0)");
                                                    al.Add("PRTF(BOLD1,0)");
                                                    al.Add(aligndoubleleft(" ", idstr + tempstr[9], PRTMAXWITH));
                                                }
                                            }
                                            al.Add("PRTF(BOLD1,0)");
                                            al.Add("PRTF(FONT,0)");
                                            al.Add("PRTF(" + beltypewh + ",0)");
                                        }
                                        else
                                        {
                                            al.Add("PRTF(" + beltypewh + ",1)");
                                            al.Add("PRTF(FONT,1)");
                                            al.Add("PRTF(BOLD1,1)");
                                            // Space-joined rows need non-empty text and a position
                                            // 4 above 0. Otherwise the plain quantity-and-text
                                            // line further down is used.
                                            if (tempstr[2] != null && tempstr[2] != "" && Convert.ToInt32(tempstr[4]) > 0)
                                            {
                                                string idstr1 = "    ";
                                                // A "1" code prints the optional table line in
                                                // normal font, then "< name >" and the wrapped
                                                // second-language name in large font.
                                                if (tempstr[4] == "1")
                                                {
                                                    string printstring = tempstr[2];
                                                    al.Add("PRTF(BOLD1,0)");
                                                    al.Add("PRTF(FONT,0)");
                                                    if (tempstr[2].IndexOf("[[") >= 0)
                                                    {
                                                        string tableno = tempstr[2].Substring(tempstr[2].IndexOf("[[") + 3);
                                                        al.Add(DcConfig.getmsg("2451") + "#: " + tableno);
                                                        printstring = tempstr[2].Substring(0, tempstr[2].IndexOf("[[") - 1);
                                                    }
                                                    al.Add("PRTF(FONT,1)");
                                                    al.Add("< " + printstring + " >");
                                                    if (!string.IsNullOrEmpty(tempstr[9]) & kitchenDualLang)
                                                    {
                                                        al.Add("< " + tempstr[9] + " >");
                                                    }
                                                }
                                                else if (tempstr[2].IndexOf("[[") >= 0)
                                                {
                                                    string tempstr1 = tempstr[2].Substring(0, tempstr[2].IndexOf("[[") - 1);
                                                    al.Add("PRTF(BOLD1,1)");
                                                    al.Add("PRTF(FONT,1)");
                                                    al.Add(idstr1 + qtstr + " " + tempstr1 + byinfo);
                                                    if (!string.IsNullOrEmpty(tempstr[9]) & kitchenDualLang)
                                                    {
                                                        al.Add("PRTF(FONT,0)");
                                                        al.Add("PRTF(BOLD1,0)");
                                                        al.Add(idstr1 + "  " + tempstr[9]);
                                                    }
                                                }
                                                else
                                                {
                                                    al.Add("PRTF(BOLD1,1)");
                                                    al.Add("PRTF(FONT,1)");
                                                    // Unlike the other layouts, the name line here
                                                    // always has a single space after the quantity.
                                                    // Position 6 instead changes the second-language
                                                    // indent.
                                                    al.Add(idstr1 + qtstr + " " + tempstr[2] + byinfo);
                                                    if (!string.IsNullOrEmpty(tempstr[9]) & kitchenDualLang)
                                                    {
                                                        al.Add("PRTF(FONT,0)");
                                                        al.Add("PRTF(BOLD1,0)");
                                                        // Position 6 above 1 indents the second-language
                                                        // name by four plus five spaces, nine in all.
                                                        // Otherwise it is indented by four plus two, six in
                                                        // all. The character literals are spaces added to
                                                        // the string one by one.
                                                        if (Convert.ToInt32(tempstr[6]) > 1)
                                                        {
                                                            al.Add(idstr1 + '\x0020' + '\x0020' + '\x0020' + '\x0020' + '\x0020' + tempstr[9]);
                                                        }
                                                        else
                                                        {
                                                            al.Add(idstr1 + '\x0020' + '\x0020' + tempstr[9]);
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                al.Add(qtstr + " " + tempstr[2]);
                                                if (!string.IsNullOrEmpty(tempstr[9]) & kitchenDualLang)
                                                {
                                                    al.Add("PRTF(FONT,0)");
                                                    al.Add("PRTF(BOLD1,0)");
                                                    al.Add("  " + tempstr[9]);
                                                }
                                            }
                                            al.Add("PRTF(BOLD1,0)");
                                            al.Add("PRTF(FONT,0)");
                                            al.Add("PRTF(" + beltypewh + ",0)");
                                        }
                                    }
                                }
                            } //ord list loop
                            // The single tail uses the shared _tablename, _saledate and _check_no,
                            // after every row has been printed.
                            InsertTail(al, custinfo, _tablename, _saledate, _check_no);
                        }
                        else  //prt menu label
                        {
                            // Without a sale date, makeoption 1 groups rows by position 10 + 11
                            // only, so rows with different position 3 ids share one ticket.
                            SortedList sl = new SortedList();
                            foreach (string[] op in ints)
                            {
                                if (!sl.Contains(op[10] + op[11]))
                                {
                                    ArrayList al1 = new ArrayList();
                                    al1.Add(op);
                                    sl.Add(op[10] + op[11], al1);
                                }
                                else
                                {
                                    ((ArrayList)sl[op[10] + op[11]]).Add(op);
                                }
                            }
                            foreach (string cusl in sl.Keys)
                            {
                                ArrayList ze = (ArrayList)sl[cusl];
                                // The whole group key is passed as the header id here, not a
                                // 13-character prefix, while the tail still splits it 8 and 5.
                                InsertHeader(printbasname, ((string[])ze[0])[12], cusl, al, Rush, isReprint, isUpdate);
                                if (AllCanceled)
                                {
                                    al.Add("PRTF(" + beltypewh + ",1)");
                                    al.Add("PRTF(FONT,1)");
                                    al.Add(DcConfig.getmsg("5337"));
                                    al.Add("PRTF(FONT,0)");
                                    al.Add("PRTF(" + beltypewh + ",0)");
                                }
                                // This loop differs from the other row loops: a zero quantity
                                // prints four spaces, the normal branch ignores AllCanceled, and
                                // the 5373 banner appears only for fully cancelled orders.
                                foreach (string[] tempstr in ze)
                                {
                                    double qt = 0;
                                    string qtstr = "";
                                    string byinfo = "";
                                    if (tempstr.Length > 8 && !string.IsNullOrEmpty(tempstr[8]))
                                    {
                                        byinfo = " *";
                                    }
                                    if (!string.IsNullOrEmpty(tempstr[1]))
                                    {
                                        qt = clsUtil.str2float(tempstr[1]);
                                        if (qt != 0)
                                        {
                                            qtstr = qt.ToString();
                                        }
                                        else
                                        {
                                            // A parsed quantity of 0 becomes four spaces here, so
                                            // zero rows keep a quantity column. An empty quantity
                                            // text still leaves qtstr empty.
                                            qtstr = "    ";
                                        }
                                    }
                                    if (tempstr.Length == 10 || tempstr.Length == 13)
                                    {
                                        if (!string.IsNullOrEmpty(tempstr[tempstr.Length - 3]) && tempstr[tempstr.Length - 3] == "1")
                                        {
                                            if (qt != 0)
                                            {
                                                qtstr = qt.ToString(sqtyformat);
                                            }
                                            if (!string.IsNullOrEmpty(unit) & unit != "")
                                            {
                                                qtstr = qtstr + " " + unit;
                                            }
                                        }
                                    }
                                    // Only the sign of the quantity is tested here, so rows of a
                                    // fully cancelled order with non-negative quantities still
                                    // print in the normal layout.
                                    if (qt >= 0)
                                    {
                                        // A row without item text prints position 5 with no
                                        // indent, between belcolor markers.
                                        if (string.IsNullOrEmpty(tempstr[2]))
                                        {
                                            if (belcolor != "")
                                            {
                                                al.Add("PRTF(" + belcolor + ",1)");
                                            }
                                            al.Add("PRTF(FONT,1)");
                                            al.Add(tempstr[5]);
                                            al.Add("PRTF(FONT,0)");
                                            al.Add("PRTF(" + belcolor + ",0)");
                                        }
                                        else
                                        {
                                            if (tempstr[4] == "0")
                                            {
                                                // For fully cancelled orders the beltypewh on marker
                                                // is skipped, although the matching off marker at
                                                // the end of the block is still added.
                                                if (!AllCanceled)
                                                {
                                                    al.Add("PRTF(" + beltypewh + ",1)");
                                                }
                                                al.Add("PRTF(FONT,1)");
                                                al.Add("PRTF(BOLD1,1)");
                                                // In this layout the name line comes first and the
                                                // table line follows it, indented four spaces, in
                                                // normal font. The other ticket layouts print the
                                                // table line first.
                                                if (tempstr[2].IndexOf("[[") >= 0)
                                                {
                                                    string tempstr1 = tempstr[2].Substring(0, tempstr[2].IndexOf("[[") - 1);
                                                    string tableno = tempstr[2].Substring(tempstr[2].IndexOf("[[") + 3);
                                                    al.Add(aligndoubleleft(qtstr, tempstr1, PRTMAXWITH));
                                                    al.Add("PRTF(BOLD1,0)");
                                                    al.Add("PRTF(FONT,0)");
                                                    al.Add("    " + DcConfig.getmsg("2451") + "#: " + tableno);
                                                }
                                                else
                                                {
                                                    al.Add(aligndoubleleft(qtstr, tempstr[2], PRTMAXWITH));
                                                }
                                                // The second-language name follows with a
                                                // three-space indent, whether or not a table suffix
                                                // was split off.
                                                if (!string.IsNullOrEmpty(tempstr[9]) & kitchenDualLang)
                                                {
                                                    al.Add("PRTF(FONT,0)");
                                                    al.Add("PRTF(BOLD1,0)");
                                                    al.Add("   " + tempstr[9]);
                                                }

                                                al.Add("PRTF(BOLD1,0)");
                                                al.Add("PRTF(FONT,0)");
                                                al.Add("PRTF(" + beltypewh + ",0)");
                                            }
                                            else
                                            {
                                                // The same AllCanceled rule holds for space-joined
                                                // rows: the style is not opened, but it is still
                                                // closed at the end.
                                                if (!AllCanceled)
                                                {
                                                    al.Add("PRTF(" + beltypewh + ",1)");
                                                }
                                                al.Add("PRTF(FONT,1)");
                                                al.Add("PRTF(BOLD1,1)");
                                                // As in makeoption 1, non-empty text and a position
                                                // 4 above 0 select the detailed layouts. Anything
                                                // else prints quantity, space and full text.
                                                if (tempstr[2] != null && tempstr[2] != "" && Convert.ToInt32(tempstr[4]) > 0)
                                                {
                                                    string idstr1 = "    ";
                                                    if (tempstr[4] == "1")
                                                    {
                                                        string printstring = tempstr[2];
                                                        al.Add("PRTF(BOLD1,0)");
                                                        al.Add("PRTF(FONT,0)");
                                                        if (tempstr[2].IndexOf("[[") >= 0)
                                                        {
                                                            string tableno = tempstr[2].Substring(tempstr[2].IndexOf("[[") + 3);
                                                            al.Add(DcConfig.getmsg("2451") + "#: " + tableno);
                                                            printstring = tempstr[2].Substring(0, tempstr[2].IndexOf("[[") - 1);
                                                        }
                                                        al.Add("PRTF(FONT,1)");
                                                        al.Add("< " + printstring + " >");
                                                        if (!string.IsNullOrEmpty(tempstr[9]) & kitchenDualLang)
                                                        {
                                                            al.Add("< " + tempstr[9] + " >");
                                                        }
                                                    }
                                                    else if (tempstr[2].IndexOf("[[") >= 0)
                                                    {
                                                        string tempstr1 = tempstr[2].Substring(0, tempstr[2].IndexOf("[[") - 1);
                                                        al.Add("PRTF(BOLD1,1)");
                                                        al.Add("PRTF(FONT,1)");
                                                        al.Add(idstr1 + qtstr + " " + tempstr1 + byinfo);
                                                        if (!string.IsNullOrEmpty(tempstr[9]) & kitchenDualLang)
                                                        {
                                                            al.Add("PRTF(FONT,0)");
                                                            al.Add("PRTF(BOLD1,0)");
                                                            al.Add(idstr1 + "  " + tempstr[9]);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        al.Add("PRTF(BOLD1,1)");
                                                        al.Add("PRTF(FONT,1)");
                                                        if (Convert.ToInt32(tempstr[6]) > 1)
                                                        {
                                                            al.Add(idstr1 + qtstr + "   " + tempstr[2] + byinfo);
                                                        }
                                                        else
                                                        {
                                                            al.Add(idstr1 + qtstr + " " + tempstr[2] + byinfo);
                                                        }
                                                        if (!string.IsNullOrEmpty(tempstr[9]) & kitchenDualLang)
                                                        {
                                                            al.Add("PRTF(FONT,0)");
                                                            al.Add("PRTF(BOLD1,0)");
                                                            al.Add(idstr1 + "  " + tempstr[9]);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Reached for text whose position 4 converts to 0 or
                                                    // below. No indent, star or second-language indent
                                                    // beyond two spaces is used.
                                                    al.Add(qtstr + " " + tempstr[2]);
                                                    if (!string.IsNullOrEmpty(tempstr[9]) & kitchenDualLang)
                                                    {
                                                        al.Add("PRTF(FONT,0)");
                                                        al.Add("PRTF(BOLD1,0)");
                                                        al.Add("  " + tempstr[9]);
                                                    }
                                                }

                                                al.Add("PRTF(BOLD1,0)");
                                                al.Add("PRTF(FONT,0)");
                                                al.Add("PRTF(" + beltypewh + ",0)");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // This banner uses the message for code 5373 and appears
                                        // for every negative row when the whole order is
                                        // cancelled. The other ticket layouts do the opposite and
                                        // print it only when the order is not fully cancelled.
                                        if (AllCanceled)
                                        {
                                            al.Add("PRTF(" + beltypewh + ",1)");
                                            al.Add("PRTF(FONT,1)");
                                            al.Add(DcConfig.getmsg("5373"));
                                            al.Add("PRTF(FONT,0)");
                                            al.Add("PRTF(" + beltypewh + ",1)");
                                        }
                                        if (string.IsNullOrEmpty(tempstr[2]))
                                        {
                                            if (belcolor != "")
                                            {
                                                al.Add("PRTF(" + belcolor + ",1)");
                                            }
                                            al.Add("PRTF(FONT,1)");
                                            al.Add(tempstr[5]);
                                            al.Add("PRTF(FONT,0)");
                                            al.Add("PRTF(" + belcolor + ",1)");
                                        }
                                        else
                                        {
                                            // Aligned rows follow the same name-then-table order
                                            // as the normal branch of this layout, but no
                                            // second-language line is added here.
                                            if (tempstr[4] == "0")
                                            {
                                                al.Add("PRTF(FONT,1)");
                                                if (!AllCanceled)
                                                {
                                                    al.Add("PRTF(" + beltypewh + ",1)");
                                                }
                                                al.Add("PRTF(BOLD1,1)");
                                                if (tempstr[2].IndexOf("[[") >= 0)
                                                {
                                                    string tempstr1 = tempstr[2].Substring(0, tempstr[2].IndexOf("[[") - 1);
                                                    string tableno = tempstr[2].Substring(tempstr[2].IndexOf("[[") + 3);
                                                    al.Add(aligndoubleleft(qtstr, tempstr1, PRTMAXWITH));
                                                    al.Add("PRTF(BOLD1,0)");
                                                    al.Add("PRTF(FONT,0)");
                                                    al.Add("    " + DcConfig.getmsg("2451") + "#: " + tableno);
                                                }
                                                else
                                                {
                                                    al.Add(aligndoubleleft(qtstr, tempstr[2], PRTMAXWITH));
                                                }
                                                al.Add("PRTF(BOLD1,0)");
                                                al.Add("PRTF(FONT,0)");
                                                al.Add("PRTF(" + beltypewh + ",0)");
                                            }
                                            else
                                            {
                                                al.Add("PRTF(FONT,1)");
                                                if (!AllCanceled)
                                                {
                                                    al.Add("PRTF(" + beltypewh + ",1)");
                                                }
                                                al.Add("PRTF(BOLD1,1)");
                                                // For codes other than "0", text holding a "(("
                                                // marker is split. The part before the marker, minus
                                                // one character, is the name, and the part from
                                                // three characters after the marker is printed as "<
                                                // note >". For example, "Noodle (( Less salt" gives
                                                // "Noodle" and "Less salt".
                                                if (tempstr[2] != null && tempstr[2] != "" && tempstr[2].IndexOf("((") >= 0)
                                                {
                                                    string idstr1 = "    ";
                                                    string tempstr1 = tempstr[2].Substring(0, tempstr[2].IndexOf("((") - 1);
                                                    string tempstr2 = tempstr[2].Substring(tempstr[2].IndexOf("((") + 3);
                                                    // The name part may itself carry a "[[" table
                                                    // suffix. It is split the same way, and the table
                                                    // line follows the name, indented four spaces.
                                                    if (tempstr1.IndexOf("[[") >= 0)
                                                    {
                                                        string tempstr11 = tempstr1.Substring(0, tempstr1.IndexOf("[[") - 1);
                                                        string tableno = tempstr1.Substring(tempstr1.IndexOf("[[") + 3);
                                                        al.Add(qtstr + " " + tempstr11);
                                                        al.Add("PRTF(BOLD1,0)");
                                                        al.Add("PRTF(FONT,0)");
                                                        al.Add(idstr1 + DcConfig.getmsg("2451") + "#: " + tableno);
                                                    }
                                                    else
                                                    {
                                                        al.Add(qtstr + " " + tempstr1);
                                                    }
                                                    al.Add("PRTF(BOLD1,0)");
                                                    al.Add("PRTF(FONT,1)");
                                                    // The note line is indented four spaces and printed
                                                    // in large, non-bold font after the name and any
                                                    // table line.
                                                    al.Add(idstr1 + "< " + tempstr2 + " >");
                                                }
                                                else
                                                {
                                                    // Text without a "((" marker is printed as quantity,
                                                    // a space and the full text, table suffix included.
                                                    al.Add(qtstr + " " + tempstr[2]);
                                                }

                                                al.Add("PRTF(BOLD1,0)");
                                                al.Add("PRTF(FONT,0)");
                                                al.Add("PRTF(" + beltypewh + ",0)");
                                            }
                                        }
                                    }

                                }
                                // Each menu-label group ends with a tail. Its table name comes
                                // from the first row's position 12, and the key's first 8 and next
                                // 5 characters go to the last two slots.
                                InsertTail(al, custinfo, ((string[])ze[0])[12], cusl.Substring(0, 8), cusl.Substring(8, 5));
                            } //for cusl end
                        }
                    }
                }
                else
                {
                    //newlable printing
                    SortedList sl = new SortedList();
                    // The MD210 path groups rows exactly as makeoption 0 does: by position 3 when
                    // a sale date is given, otherwise by position 10 + 11 + 3.
                    foreach (string[] op in ints)
                    {
                        if (_saledate != "")
                        {
                            if (!sl.ContainsKey(op[3]))
                            {
                                ArrayList al1 = new ArrayList();
                                al1.Add(op);
                                sl.Add(op[3], al1);
                            }
                            else
                            {
                                ((ArrayList)sl[op[3]]).Add(op);
                            }
                        }
                        else
                        {
                            if (!sl.ContainsKey(op[10] + op[11] + op[3]))
                            {
                                ArrayList al1 = new ArrayList();
                                al1.Add(op);
                                sl.Add(op[10] + op[11] + op[3], al1);
                            }
                            else
                            {
                                ((ArrayList)sl[op[10] + op[11] + op[3]]).Add(op);
                            }
                        }
                    }

                    // Every row becomes four lines: "N", a B-prefixed line carrying an id, an
                    // A-prefixed line carrying quantity and text, and "P1". No header, tail,
                    // cancel banner or style markers are used in this path.
                    foreach (string cusl in sl.Keys)
                    {
                        foreach (string[] tempstr in (ArrayList)sl[cusl])
                        {
                            // qt1 stays 0 when the quantity text is empty. Unlike the ticket
                            // paths, a zero quantity is printed here as "  0".
                            double qt1 = 0;
                            if (!string.IsNullOrEmpty(tempstr[1]))
                            {
                                qt1 = clsUtil.str2float(tempstr[1]);
                            }
                            if (_saledate != "")
                            {
                                al.Add("N");
                                // With a sale date, the B line carries _saledate followed by
                                // _check_no for every row, whatever group it is in.
                                al.Add("B100,10,0,3,1,5,50,B,\"" + _saledate + _check_no + "\"");
                                // The quantity is left-padded to three characters but never cut.
                                // For example, 2 becomes "  2" and 12.5 stays "12.5", followed by
                                // a space and the item text, which keeps any [[ suffix.
                                al.Add("A100,100,0,4,1,1,N,\"" + qt1.ToString().PadLeft(3, ' ') + " " + tempstr[2] + "\"");
                                al.Add("P1");
                            }
                            else
                            {
                                al.Add("N");
                                // Without a sale date, the B line carries the first 13 characters
                                // of the group key, so the key must be at least that long.
                                al.Add("B100,10,0,3,1,5,50,B,\"" + cusl.Substring(0, 13) + "\"");
                                al.Add("A100,100,0,4,1,1,N,\"" + qt1.ToString().PadLeft(3, ' ') + " " + tempstr[2] + "\"");
                                al.Add("P1");
                            }

                        }
                    }
                }

                // SortedList.Add throws on a key that already exists, so a second call for the
                // same cukey on the same copysl is caught and logged. The list stored by the first
                // call is left unchanged.
                copysl.Add(cukey, al);
            }
            catch (Exception e)
            {
                // The log entry carries the station key and the full exception text. The exception
                // is not rethrown, so callers only see the missing copysl entry.
                clsUtil.writeerrlog("[Kitchen Print Error] " + cukey + " : " + e.ToString());
            }

        }
    }
}
