/*
 * Turns order line items held in DataSets or DataTables into receipt text, appending each output
 * line to a caller-supplied ArrayList that also carries PRTF alignment directives. Item_Print and
 * Item_2Line_Print read main items from Tables[1], sub-items from Tables[2] and modifiers from
 * Tables[3], matched by sno and lno. Their "2" variants instead walk one flat table obtained from
 * Item_Print2_GetDataSet and tell rows apart by lno. The 2Line methods put name and total on one
 * line and may add a quantity and price line beneath it. The Order methods take a single DataTable
 * where LNO "0" marks a main item, and every method formats amounts with the format string loaded
 * for code "110".
 */
using System.Collections;
using System.Data;
using ZENMETOR.Util;

namespace POPsAPI.Common
{
    public partial class OrdCommon
    {
        #region Item Printing
        /// <summary>
        /// Appends a header and then, for each row of Tables[1], the item line, an optional second
        /// name, its sub-items, its modifiers and a discount line, in that order. printer decides
        /// whether second names print: "O" checks CF121 position 15 and "R" checks CF120 position
        /// 15. Any other printer value never prints them.
        /// </summary>
        private void Item_Print(DataSet da, ArrayList _al, Models.Enum.PrintTypeEnum _enmPrintType, string printer)
        {
            // Both flags are read once before the loop, and each is true only when its config
            // value is exactly "1".
            bool var_cfg_120_15 = clsConfig.codevals("CF120", 15) == "1";
            bool var_cfg_121_15 = clsConfig.codevals("CF121", 15) == "1";
            string formatstr = "";
            int chrcnt = 42;
            // getformat fills formatstr by ref and must run before any amount is formatted; with
            // an empty format, double.ToString falls back to its general format.
            clsConfig.getformat("110", ref formatstr);
            // Seat number of the previous row. A "Seat #" heading is emitted only when the seat
            // changes, so the same seat repeats its heading if its rows are not consecutive.
            string seatno = "";
            // The header row is centered, then alignment switches back to left for all item lines.
            _al.Add("PRTF(ALIGN,C)");
            _al.Add(RecpForm("QTY", "NAME", "AMOUNT", chrcnt));
            _al.Add(line);
            _al.Add("PRTF(ALIGN,L)");
            foreach (DataRow dr in da.Tables[1].Rows)
            {
                string qty;
                string name;
                string name2;
                string amount;
                double mamount = clsUtil.str2float(dr["QTY"].ToString());
                qty = mamount.ToString();
                name = dr["name1"].ToString();
                name2 = dr["name2"].ToString();
                amount = string.Empty;
                if (dr["weightchk"].ToString() == "1")
                {
                    // For weighed items, the part of PRICE above MPRICE scales with quantity and
                    // MPRICE is added once. Example: PRICE 5, MPRICE 1 and QTY 2 give (5 - 1) * 2
                    // + 1 = 9, where the else branch would give 10.
                    mamount = (clsUtil.str2float(dr["PRICE"].ToString()) - clsUtil.str2float(dr["MPRICE"].ToString())) * clsUtil.str2float(dr["QTY"]) + clsUtil.str2float(dr["MPRICE"].ToString());
                    amount = mamount.ToString(formatstr);
                }
                else
                {
                    mamount = clsUtil.str2float(dr["PRICE"].ToString()) * clsUtil.str2float(dr["QTY"]);
                    amount = mamount.ToString(formatstr);
                }
                // The column test lets tables without seat_no pass through. A DBNull seat converts
                // to an empty string and fails the test, so such rows get no heading and no
                // indent.
                if (dr.Table.Columns.Contains("seat_no") && !string.IsNullOrEmpty(dr["seat_no"].ToString()) && dr["seat_no"].ToString().Trim().Length > 0)
                {
                    if (seatno != dr["seat_no"].ToString())
                    {
                        _al.Add("Seat #: " + dr["seat_no"].ToString());
                    }
                    // Seated items get their quantity indented by two spaces so they sit under the
                    // seat heading.
                    qty = "  " + qty.TrimStart();
                    seatno = dr["seat_no"].ToString();
                }
                _al.Add(RecpForm(qty, name, amount, chrcnt));
                if (name2 != "")
                {
                    if ((var_cfg_121_15 && printer == "O") || (var_cfg_120_15 && printer == "R"))
                    {
                        _al.Add("     " + name2);
                    }
                }
                // Sub-items of this item are the Tables[2] rows with the same SNO. Any exception
                // here, such as a missing table, is swallowed, so the item still prints without
                // these lines.
                try
                {
                    foreach (DataRow drs in da.Tables[2].Select(("sno = " + dr["SNO"])))
                    {
                        _al.Add("\t" + drs["NAME1"]);
                        if (drs["NAME2"] != null && drs["NAME2"].ToString() != "")
                        {
                            if ((var_cfg_121_15 && printer == "O") || (var_cfg_120_15 && printer == "R"))
                            {
                                _al.Add("\t" + drs["NAME2"]);
                            }
                        }
                        try
                        {
                            // When CF121 position 11 is "0", each sub-item is followed by the
                            // Tables[3] modifiers that share its lno and sno.
                            if (clsConfig.codevals("CF121", 11) == "0")
                            {
                                foreach (DataRow drsmod in da.Tables[3].Select("lno = " + drs["lno"] + "and sno = " + drs["sno"]))
                                {
                                    _al.Add("\t" + drsmod["NAME"]);
                                }
                            }
                        }
                        catch { }
                    }
                }
                catch { }
                // Modifiers attached directly to the main item print after all of its sub-items.
                // They use the same CF121 position 11 setting, and errors are swallowed in the
                // same way.
                try
                {
                    if (clsConfig.codevals("CF121", 11) == "0")
                    {
                        foreach (DataRow drm in da.Tables[3].Select(" sno = " + dr["SNO"] + "and lno = " + dr["LNO"]))
                        {
                            _al.Add("\t" + drm["NAME"]);
                        }
                    }
                }
                catch { }
                // An empty DC_AMT counts as zero. Only items with a non-zero discount get an extra
                // line, showing NAME and a negated amount.
                if (clsUtil.str2float(string.IsNullOrEmpty(dr["DC_AMT"].ToString()) ? "0" : dr["DC_AMT"].ToString()) != 0)
                {
                    string deposit = "";
                    // Weighed items show DC_AMT once, while others multiply it by QTY. For
                    // example, DC_AMT 0.5 with QTY 3 prints 1.5 negated.
                    if (dr["WEIGHTCHK"].ToString() == "1")
                        _al.Add(RecpForm("", "    " + dr["NAME"] + "  " + deposit, "-" + clsUtil.str2float(dr["DC_AMT"]).ToString(formatstr), chrcnt));
                    else
                        _al.Add(RecpForm("", "    " + dr["NAME"] + "  " + deposit, "-" + (clsUtil.str2float(dr["DC_AMT"]) * clsUtil.str2float(dr["QTY"])).ToString(formatstr), chrcnt));
                }
            }
        }

        /// <summary>
        /// Uses the same receipt layout as Item_Print, but reads the single flat table m.Tables[0]
        /// produced by Item_Print2_GetDataSet, which also supplies the two second-name flags. If
        /// that call returns false, the method returns before adding anything, not even the header.
        /// Rows are classified by lno and name1: lno "0" with a name1 is a main item, any other lno
        /// with a name1 is a sub-item, and every remaining row prints NAME as a modifier.
        /// </summary>
        private void Item_Print2(DataSet da, ArrayList _al, Models.Enum.PrintTypeEnum _enmPrintType, string printer)
        {
            bool var_cfg_120_15 = false, var_cfg_121_15 = false; DataSet m = null;
            if (!Item_Print2_GetDataSet(da, out var_cfg_120_15, out var_cfg_121_15, out m))
            {
                return;
            }

            string formatstr = "";
            int chrcnt = 42;
            clsConfig.getformat("110", ref formatstr);
            _al.Add("PRTF(ALIGN,C)");
            _al.Add(RecpForm("QTY", "NAME", "AMOUNT", chrcnt));
            _al.Add(line);
            _al.Add("PRTF(ALIGN,L)");

            // Last printed seat number, used for seat headings in the same way as seatno in
            // Item_Print.
            string sSeatNo1 = "";

            // A discount line is held back in these two strings while OldModifier holds the sno it
            // belongs to. It is written when a row with a different sno arrives, or after the
            // loop, so it follows every sub-item and modifier of that item.
            string tnamestr_seat = "";
            string tamountstr_seat = "";
            string OldModifier = "";
            foreach (DataRow dr in m.Tables[0].Rows)
            {
                // The flush happens before the current row prints. Example: rows sno 1 main with a
                // DC_AMT, sno 1 modifier, then sno 2 main print as main 1, modifier, discount 1,
                // main 2.
                if (OldModifier != "" && dr["sno"].ToString() != OldModifier)
                {


                    _al.Add(RecpForm("", tnamestr_seat, tamountstr_seat, chrcnt));
                    OldModifier = "";
                    tnamestr_seat = "";
                    tamountstr_seat = "";


                }
                // The quantity text is computed for every row but is only printed for main items.
                string qty = clsUtil.str2float(dr["QTY"].ToString()).ToString();
                if (dr["lno"].ToString() == "0" && dr["name1"] != null && dr["name1"].ToString() != "")
                {
                    // Names are trimmed here, which Item_Print does not do.
                    string name = dr["name1"].ToString().Trim();
                    string name2 = dr["name2"].ToString().Trim();
                    string amount = string.Empty;
                    if (dr["WEIGHTCHK"].ToString() == "1")
                        amount = ((clsUtil.str2float(dr["PRICE"].ToString()) - clsUtil.str2float(dr["MPRICE"].ToString())) * clsUtil.str2float(dr["QTY"]) + clsUtil.str2float(dr["MPRICE"].ToString())).ToString(formatstr);
                    else
                        amount = (clsUtil.str2float(dr["PRICE"].ToString()) * clsUtil.str2float(dr["QTY"])).ToString(formatstr);
                    if (dr.Table.Columns.Contains("seat_no") && dr["seat_no"] != null && dr["seat_no"].ToString().Trim().Length > 0)
                    {
                        if (sSeatNo1 != dr["seat_no"].ToString())
                        {
                            _al.Add("Seat #: " + dr["seat_no"].ToString());
                        }
                        qty = "  " + qty.TrimStart();
                        sSeatNo1 = dr["seat_no"].ToString();
                    }
                    _al.Add(RecpForm(qty, name, amount, chrcnt));
                    if (name2 != "" && ((var_cfg_121_15 && printer == "O") || (var_cfg_120_15 && printer == "R")))
                    {
                        _al.Add("     " + name2);
                    }
                }
                else if (dr["lno"].ToString() != "0" && dr["name1"] != null && dr["name1"].ToString() != "")
                {
                    // A sub-item whose qty field is empty gets four extra spaces after the tab.
                    if (string.IsNullOrEmpty(dr["qty"].ToString()))
                    {
                        _al.Add("\t    " + dr["NAME1"]);
                    }
                    else
                        _al.Add("\t" + dr["NAME1"]);
                    if (dr["name2"] != null && dr["name2"].ToString() != "" && ((var_cfg_121_15 && printer == "O") || (var_cfg_120_15 && printer == "R")))
                    {
                        _al.Add("\t" + dr["NAME2"]);
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(dr["qty"].ToString()))
                    {
                        _al.Add("\t    " + dr["NAME"]);
                    }
                    else
                        _al.Add("\t" + dr["NAME"]);
                }
                // A later row of the same sno with a non-zero DC_AMT replaces the pending
                // discount, so at most one discount line prints per run of consecutive rows
                // sharing an sno.
                if (clsUtil.str2float(string.IsNullOrEmpty(dr["DC_AMT"].ToString()) ? "0" : dr["DC_AMT"].ToString()) != 0)
                {
                    string deposit = "";
                    if (dr["WEIGHTCHK"].ToString() == "1")
                    {
                        tnamestr_seat = "\t" + dr["NAME"] + "  " + deposit;
                        tamountstr_seat = "-" + clsUtil.str2float(dr["DC_AMT"]).ToString(formatstr);
                    }
                    else
                    {
                        tnamestr_seat = "\t" + dr["NAME"] + "  " + deposit;
                        tamountstr_seat = "-" + (clsUtil.str2float(dr["DC_AMT"]) * clsUtil.str2float(dr["QTY"])).ToString(formatstr);
                    }
                    OldModifier = dr["sno"].ToString();

                }
            }
            // Writes a discount still pending from the last sno group, which the in-loop flush
            // never reaches.
            if (OldModifier != "")
                _al.Add(RecpForm("", tnamestr_seat, tamountstr_seat, chrcnt));
            m.Dispose();
        }
        #endregion

        /// <summary>
        /// Prints a single DataTable under the usual header. LNO "0" rows become full lines with
        /// quantity, name1 and PRICE, and every other row becomes a name-only line indented four
        /// spaces. The amount column shows PRICE as stored, without multiplying by QTY.
        /// </summary>
        private void Item_Order_Print(DataTable da, ArrayList _al)
        {
            string formatstr = "";
            int chrcnt = 42;
            clsConfig.getformat("110", ref formatstr);
            _al.Add("PRTF(ALIGN,C)");
            _al.Add(RecpForm("QTY", "NAME", "AMOUNT", chrcnt));
            _al.Add(line);
            _al.Add("PRTF(ALIGN,L)");
            foreach (DataRow dr in da.Rows)
            {
                string qty = clsUtil.str2float(dr["QTY"].ToString()).ToString();
                string name = dr["name1"].ToString();
                string amount = clsUtil.str2float(dr["PRICE"].ToString()).ToString(formatstr);
                if (dr["LNO"].ToString() == "0")
                    _al.Add(RecpForm(qty, name, amount, chrcnt));
                else
                    _al.Add(RecpForm("", "    " + name, "", chrcnt));
            }
        }

        #region Item 2 line print
        /// <summary>
        /// Builds a two-line layout from Tables[1..3] with no header. Each item's name and total go
        /// on one aligndouble line, and RecpForm_2Line may add a quantity and unit price line below
        /// it. Sub-items, modifiers and discount lines follow as in Item_Print, but no second names
        /// are printed.
        /// </summary>
        private void Item_2Line_Print(DataSet da, ArrayList _al, Models.Enum.PrintTypeEnum _enmPrintType)
        {
            string formatstr = "";
            int chrcnt = 42;
            clsConfig.getformat("110", ref formatstr);

            string seatno = "";
            foreach (DataRow dr in da.Tables[1].Rows)
            {
                double qty = clsUtil.str2float(dr["QTY"].ToString());
                string name = dr["name1"].ToString();
                string amount;
                // The total here is PRICE times QTY for every item, including weighed ones; the
                // MPRICE formula of Item_Print is not applied.
                amount = (clsUtil.str2float(dr["PRICE"].ToString()) * clsUtil.str2float(dr["QTY"])).ToString(formatstr);
                if (dr.Table.Columns.Contains("seat_no") && !string.IsNullOrEmpty(dr["seat_no"].ToString()) && dr["seat_no"].ToString().Trim().Length > 0)
                {
                    if (seatno != dr["seat_no"].ToString())
                    {
                        _al.Add("Seat #: " + dr["seat_no"].ToString());
                    }
                    // In this layout the seat indent goes on the name, since the quantity moves to
                    // the second line.
                    name = "  " + name.TrimStart();
                    seatno = dr["seat_no"].ToString();
                }
                // Weighed items always get the second line, passed true. Other items get it only
                // when QTY is neither 1 nor -1. Example: QTY 3 and PRICE 2.5 put 7.5 on the first
                // line and build a second line from 3 and 2.5, while QTY 1 prints the first line
                // alone.
                if (dr["WEIGHTCHK"].ToString() == "1")
                {
                    _al.Add(aligndouble(name, string.Empty, amount, chrcnt));
                    _al.Add(RecpForm_2Line(qty, clsUtil.str2float(dr["PRICE"]).ToString(formatstr), true));
                }
                else if (clsUtil.str2float(dr["QTY"].ToString()) != 1 && clsUtil.str2float(dr["QTY"].ToString()) != -1)
                {
                    _al.Add(aligndouble(name, string.Empty, amount, chrcnt));
                    _al.Add(RecpForm_2Line(qty, clsUtil.str2float(dr["PRICE"]).ToString(formatstr), false));
                }
                else
                    _al.Add(aligndouble(name, string.Empty, amount, chrcnt));
                try
                {
                    foreach (DataRow drs in da.Tables[2].Select(("sno = " + dr["SNO"])))
                    {
                        _al.Add("\t" + drs["NAME1"]);
                        try
                        {
                            if (clsConfig.codevals("CF121", 11) == "0")
                            {
                                foreach (DataRow drsmod in da.Tables[3].Select("lno = " + drs["lno"] + "and sno = " + drs["sno"]))
                                {
                                    _al.Add("\t" + drsmod["NAME"]);
                                }
                            }
                        }
                        catch { }
                    }
                }
                catch { }
                try
                {
                    if (clsConfig.codevals("CF121", 11) == "0")
                    {
                        foreach (DataRow drm in da.Tables[3].Select(" sno = " + dr["SNO"] + "and lno = " + dr["LNO"]))
                        {
                            _al.Add("\t" + drm["NAME"]);
                        }
                    }
                }
                catch { }
                // The discount line works as in Item_Print, but the name is tab-indented instead
                // of using four spaces.
                if (clsUtil.str2float(string.IsNullOrEmpty(dr["DC_AMT"].ToString()) ? "0" : dr["DC_AMT"].ToString()) != 0)
                {
                    string deposit = "";
                    if (dr["WEIGHTCHK"].ToString() == "1")
                        _al.Add(RecpForm("", "\t" + dr["NAME"] + "  " + deposit, "-" + clsUtil.str2float(dr["DC_AMT"]).ToString(formatstr), chrcnt));
                    else
                        _al.Add(RecpForm("", "\t" + dr["NAME"] + "  " + deposit, "-" + (clsUtil.str2float(dr["DC_AMT"]) * clsUtil.str2float(dr["QTY"])).ToString(formatstr), chrcnt));
                }
            }
        }

        /// <summary>
        /// Applies the two-line layout to the flat table from Item_Print2_GetDataSet, returning
        /// with nothing added when that call returns false. Rows are classified by lno as in
        /// Item_Print2, and discount lines are deferred per sno in the same way. There is no header
        /// and no second-name line.
        /// </summary>
        private void Item_2Line_Print2(DataSet da, ArrayList _al, Models.Enum.PrintTypeEnum _enmPrintType)
        {
            bool var_cfg_120_15 = false, var_cfg_121_15 = false; DataSet m = null;
            if (!Item_Print2_GetDataSet(da, out var_cfg_120_15, out var_cfg_121_15, out m))
            {
                return;
            }

            string formatstr = "";
            int chrcnt = 42;
            clsConfig.getformat("110", ref formatstr);
            string tnamestr_seat = "";
            string tamountstr_seat = "";
            string OldModifier = "";
            string sSeatNo1 = "";
            foreach (DataRow dr in m.Tables[0].Rows)
            {
                // Writes the previous sno's pending discount before this row is printed, as
                // Item_Print2 does.
                if (OldModifier != "" && dr["sno"].ToString() != OldModifier)
                {
                    _al.Add(RecpForm("", tnamestr_seat, tamountstr_seat, chrcnt));
                    OldModifier = "";
                    tnamestr_seat = "";
                    tamountstr_seat = "";
                }
                if (dr["lno"].ToString() == "0" && dr["name1"] != null && dr["name1"].ToString() != "")
                {
                    double mqty = clsUtil.str2float(dr["QTY"].ToString());
                    string name = dr["name1"].ToString();
                    string mamount = (clsUtil.str2float(dr["PRICE"].ToString()) * clsUtil.str2float(dr["QTY"])).ToString(formatstr);
                    if (dr.Table.Columns.Contains("seat_no") && dr["seat_no"] != null && dr["seat_no"].ToString().Trim().Length > 0)
                    {
                        if (sSeatNo1 != dr["seat_no"].ToString())
                        {
                            _al.Add("Seat #: " + dr["seat_no"].ToString());
                        }
                        // The seat indent goes on the name, matching Item_2Line_Print.
                        name = "  " + name.TrimStart();
                        sSeatNo1 = dr["seat_no"].ToString();
                    }
                    // Follows the second-line rule of Item_2Line_Print: weighed items always get
                    // it, and other items get it unless QTY is 1 or -1.
                    if (dr["WEIGHTCHK"].ToString() == "1")
                    {
                        _al.Add(aligndouble(name, string.Empty, mamount, chrcnt));
                        _al.Add(RecpForm_2Line(mqty, clsUtil.str2float(dr["PRICE"]).ToString(formatstr), true));
                    }
                    else if (clsUtil.str2float(dr["QTY"].ToString()) != 1 && clsUtil.str2float(dr["QTY"].ToString()) != -1)
                    {
                        _al.Add(aligndouble(name, string.Empty, mamount, chrcnt));
                        _al.Add(RecpForm_2Line(mqty, clsUtil.str2float(dr["PRICE"]).ToString(formatstr), false));
                    }
                    else
                        _al.Add(aligndouble(name, string.Empty, mamount, chrcnt));
                }
                else if (dr["lno"].ToString() != "0" && dr["name1"] != null && dr["name1"].ToString() != "")
                {
                    // Sub-items print after a plain tab, with no extra indent when qty is empty.
                    _al.Add("\t" + dr["NAME1"]);
                }
                else
                {
                    _al.Add("\t" + dr["NAME"]);
                }
                // The discount is only stored here, not printed. A later non-zero DC_AMT in the
                // same sno replaces it.
                if (clsUtil.str2float(string.IsNullOrEmpty(dr["DC_AMT"].ToString()) ? "0" : dr["DC_AMT"].ToString()) != 0)
                {
                    string deposit = "";
                    if (dr["WEIGHTCHK"].ToString() == "1")
                    {
                        tnamestr_seat = "\t" + dr["NAME"] + "  " + deposit;
                        tamountstr_seat = "-" + clsUtil.str2float(dr["DC_AMT"]).ToString(formatstr);
                    }
                    else
                    {
                        tnamestr_seat = "\t" + dr["NAME"] + "  " + deposit;
                        tamountstr_seat = "-" + (clsUtil.str2float(dr["DC_AMT"]) * clsUtil.str2float(dr["QTY"])).ToString(formatstr);
                    }
                    OldModifier = dr["sno"].ToString();
                }
            }
            // Writes a discount still pending from the final sno group.
            if (OldModifier != "")
                _al.Add(RecpForm("", tnamestr_seat, tamountstr_seat, chrcnt));
            m.Dispose();
        }

        /// <summary>
        /// Builds a two-line layout for a single DataTable, with no header and no seat headings.
        /// Only LNO "0" rows get the name and total line; every other row prints as a tab-indented
        /// name with empty quantity and amount.
        /// </summary>
        private void Item_Order_2Line_Print(DataTable da, ArrayList _al)
        {
            string formatstr = "";
            int chrcnt = 42;
            clsConfig.getformat("110", ref formatstr);
            foreach (DataRow dr in da.Rows)
            {
                double qty = clsUtil.str2float(dr["QTY"].ToString());
                string name = dr["name1"].ToString();
                string amount = (clsUtil.str2float(dr["PRICE"].ToString()) * clsUtil.str2float(dr["QTY"])).ToString(formatstr);

                if (dr["LNO"].ToString() == "0")
                {
                    // Weighed items always get the second line, but other items need QTY above 1.
                    // A negative quantity such as -2 therefore prints on one line here, whereas
                    // Item_2Line_Print adds the second line for any QTY other than 1 or -1.
                    if (dr["WEIGHTCHK"].ToString() == "1")
                    {
                        _al.Add(aligndouble(name, string.Empty, amount, chrcnt));
                        _al.Add(RecpForm_2Line(qty, clsUtil.str2float(dr["PRICE"]).ToString(formatstr), true));
                    }
                    else if (clsUtil.str2float(dr["QTY"].ToString()) > 1)
                    {
                        _al.Add(aligndouble(name, string.Empty, amount, chrcnt));
                        _al.Add(RecpForm_2Line(qty, clsUtil.str2float(dr["PRICE"]).ToString(formatstr), false));
                    }
                    else
                        _al.Add(aligndouble(name, string.Empty, amount, chrcnt));

                }
                else
                    _al.Add(RecpForm("", "\t" + name, "", chrcnt));
            }
        }
        #endregion
    }
}
