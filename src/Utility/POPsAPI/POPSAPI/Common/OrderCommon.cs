/*
 * Formats order items from a DataSet into printer command rows appended to a shared
 * List<string[]>, in an item-and-amount layout and two two-line layouts. Item_Print2 and
 * Item_2Line_Print2 first call Item_Print2_GetDataSet, which copies input tables 1 to 4 into a SQL
 * Server temp table and reads back one sorted, partly merged table. Item_2Line_Print walks the raw
 * input tables instead. Each printer walks rows in order, prints a seat header whenever the seat
 * number changes, and adds one discount line per discounted item. The output list is the only
 * state the methods share with the caller, and each call appends to it without clearing it.
 */
using System;
using System.Collections.Generic;
using Models.Enum;
using POPsAPI.Helper;
using ZENMETOR.Util;
using System.Data.SqlClient;
using System.Data;
using System.Text;

namespace POPsAPI.Common
{
    public partial class OrdCommon
    {
        /// <summary>
        /// Prints one line per merged item with quantity, name and total amount, followed by its
        /// second-language name, its sub and modifier rows, and at most one discount line per SNO.
        /// The kind of row is chosen from LNO and NAME1: LNO "0" with a NAME1 is a main item, a
        /// non-zero LNO with a NAME1 is a sub item, and anything else is a NAME-only row. _printer
        /// decides which dual-language flag applies.
        /// </summary>
        public void Item_Print2(DataSet _da, List<string[]> _arr, PrintTypeEnum _enmPrintType, string _printer)
        {
            // The builder is created over _arr. Only main item lines go through it; every other
            // line is added to _arr directly.
            ReceiptBuilder<PrintXP.POSPrinter.DocumentPrinter> receiptBuilder = new ReceiptBuilder<PrintXP.POSPrinter.DocumentPrinter>(_arr);

            bool receiptDualLang;
            bool orderDualLang;
            DataSet ds;            

            // If the merged data set cannot be loaded, the method returns before anything is
            // appended, not even the header.
            if (!this.Item_Print2_GetDataSet(_da, out receiptDualLang, out orderDualLang, out ds))
                return;

            string amtformat = "";
            // amtformat receives the numeric format string stored under code "110", and every
            // amount below is formatted with it.
            clsConfig.getformat("110", ref amtformat);

            // The header is added only once the data is known to be available, and before any item
            // line.
            PrintOrderHeader(_arr, "Amount");

            // The p_dc_* variables hold one pending discount line and the SNO it belongs to.
            // p_dc_seat is the seat of the last printed main item; it is kept across rows so the
            // seat header appears once per run of equal seats.
            string p_dc_sno = string.Empty;
            string p_dc_name1 = string.Empty;
            string p_dc_name2 = string.Empty;
            string p_dc_seat = string.Empty;

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // A pending discount is added when the SNO changes, so it prints below the item's
                // sub and modifier rows, which share its SNO. Example: an item with SNO 4, DC_AMT
                // 1.5 and QTY 2 stores -3 in the configured format, and that line is added when
                // the first SNO 5 row arrives.
                if (!string.IsNullOrEmpty(p_dc_sno) && dr["sno"].ToString() != p_dc_sno)
                {
                    _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                            this.Str2Content(
                                p_dc_name1
                                , p_dc_name2)));
                    p_dc_sno = string.Empty;
                    p_dc_name1 = string.Empty;
                    p_dc_name2 = string.Empty;
                }

                // The quantity text is the parsed number. Weight items use clsUtil.str2qty on the
                // raw value instead.
                string qtyTmp = clsUtil.str2float(dr["QTY"].ToString()).ToString();

                if (dr["WEIGHTCHK"].ToString() == "1")
                    qtyTmp = clsUtil.str2qty(dr["QTY"].ToString()); ;

                if (dr["lno"].ToString() == "0" && dr["name1"] != null && dr["name1"].ToString() != "")
                {
                    string fnm1 = string.Empty;
                    if (dr["qty"] == null)
                    {
                        fnm1 = "  " + dr["name1"].ToString().Trim();
                    }
                    else
                    {
                        fnm1 = dr["name1"].ToString().Trim();
                    }
                    string fnm2 = dr["name2"].ToString().Trim();
                    string amtTemp = string.Empty;

                    // Weight items multiply the part of the price above MPRICE by the quantity and
                    // add MPRICE once: PRICE 12, MPRICE 2 and QTY 0.5 give (12 - 2) * 0.5 + 2 = 7.
                    // Other items use PRICE * QTY, so 3 at 2.5 gives 7.5.
                    if (dr["WEIGHTCHK"].ToString() == "1")
                        amtTemp = ((clsUtil.str2float(dr["PRICE"].ToString()) - clsUtil.str2float(dr["MPRICE"].ToString())) * clsUtil.str2float(dr["QTY"]) + clsUtil.str2float(dr["MPRICE"].ToString())).ToString(amtformat);
                    else
                        amtTemp = (clsUtil.str2float(dr["PRICE"].ToString()) * clsUtil.str2float(dr["QTY"])).ToString(amtformat);

                    // The column check lets data sets without seat_no print with no seat headers
                    // at all.
                    if (dr.Table.Columns.Contains("seat_no") && dr["seat_no"] != null 
                        && dr["seat_no"].ToString().Trim().Length > 0)
                    {
                        // The header prints only when the seat differs from that of the last
                        // printed main item, so consecutive items on seat 2 share one header.
                        if (p_dc_seat != dr["seat_no"].ToString())
                        {
                            _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("2451") + " #: " + dr["seat_no"].ToString()));
                        }

                        // Seated quantities lose their leading blanks and get exactly two spaces,
                        // which indents them under the seat header.
                        qtyTmp = ("  ") + qtyTmp.TrimStart();
                        p_dc_seat = dr["seat_no"].ToString();
                    }

                    // The quantity, formatted by RecpForm2 with -3, is joined to the name on the
                    // left, and the amount goes on the right.
                    receiptBuilder.AddDoubleAlignmentRichString(
                        this.RecpForm2(qtyTmp, -3) + fnm1,
                        amtTemp,
                        1,
                        1);
                    if (fnm2 != "")
                    {
                        // Second names print only for printer "O" with the order flag set, or
                        // printer "R" with the receipt flag set. Any other _printer value never
                        // prints them.
                        if ((orderDualLang && _printer == "O") || (receiptDualLang && _printer == "R"))
                        {
                            _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", RecpForm(" ", fnm2, false)));
                        }
                    }
                }
                else if (dr["lno"].ToString() != "0" && dr["name1"] != null && dr["name1"].ToString() != "")
                {
                    // Sub item rows, such as those copied from input table 3, print under the main
                    // item with no amount. They are indented six spaces when QTY is empty and two
                    // otherwise.
                    if (string.IsNullOrEmpty(dr["qty"].ToString()))
                    {
                        _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", RecpForm(" ", "      " + dr["NAME1"].ToString(), false)));
                    }
                    else
                    {
                        _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", RecpForm(" ", "  " + dr["NAME1"].ToString(), false)));
                    }

                    // Same dual-language rule as for the main item, indented two spaces.
                    if (dr["name2"] != null && dr["name2"].ToString() != "")
                    {
                        if ((orderDualLang && _printer == "O") || (receiptDualLang && _printer == "R"))
                        {
                            _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", RecpForm(" ", "  " + dr["NAME2"].ToString(), false)));
                        }
                    }
                }
                else
                {
                    // NAME-only rows, which include the modifier rows copied from input tables 2
                    // and 4, print six spaces in. The price is added on the right only when the
                    // row still carries a PRICE; merged modifier rows come back with a blank one.
                    if (string.IsNullOrEmpty(dr["qty"].ToString()))
                    {
                        if (string.IsNullOrEmpty(dr["PRICE"].ToString()))
                        {
                            _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", RecpForm(" ", "      " + dr["NAME"].ToString(), false)));
                        }
                        else
                        {
                            _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(RecpForm(" ", "      " + dr["NAME"].ToString(), false), dr["PRICE"].ToString())));
                        }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(dr["PRICE"].ToString()))
                        {
                            _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", RecpForm(" ", "      " + dr["NAME"].ToString(), false)));
                        }
                        else
                        {
                            _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(RecpForm(" ", "      " + dr["NAME"].ToString(), false), dr["PRICE"].ToString())));
                        }
                    }
                }

                // A blank or zero DC_AMT means no discount. Weight items use DC_AMT as the whole
                // discount, while others multiply it by QTY. Each discounted row overwrites the
                // pending line, so only the last one within an SNO is printed.
                if (clsUtil.str2float(string.IsNullOrEmpty(dr["DC_AMT"].ToString()) ? "0" : dr["DC_AMT"].ToString()) != 0)
                {
                    string tmp = "";   

                    if (dr["WEIGHTCHK"].ToString() == "1")
                    {
                        p_dc_name1 = "\t" + dr["NAME"].ToString() + "  " + tmp;
                        p_dc_name2 = "-" + clsUtil.str2float(dr["DC_AMT"]).ToString(amtformat);
                    }
                    else
                    {
                        p_dc_name1 = "\t" + dr["NAME"].ToString() + "  " + tmp;
                        p_dc_name2 = "-" + (clsUtil.str2float(dr["DC_AMT"]) * clsUtil.str2float(dr["QTY"])).ToString(amtformat);
                    }

                    p_dc_sno = dr["sno"].ToString();
                }
            }

            // The last discount has no following SNO to trigger it, so it is added after the loop.
            if (!string.IsNullOrEmpty(p_dc_sno))
            {
                _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                        this.Str2Content(
                            p_dc_name1
                            , p_dc_name2)));
            }

            // Releases the merged data set that Item_Print2_GetDataSet built for this call.
            ds.Dispose();
        }

        /// <summary>
        /// Prints each input table 1 row as a name-and-amount line, straight from the raw tables
        /// without the merge. Weight items and quantities other than 1 and -1 also get a
        /// quantity-times-price line. Under each item come its table 2 rows matched by SNO and LNO,
        /// its table 3 rows matched by SNO with their table 4 rows, and then its own table 4 rows.
        /// Its discount line follows at once rather than being deferred.
        /// </summary>
        public void Item_2Line_Print(DataSet da, List<string[]> _arr, PrintTypeEnum _enmPrintType)
        {
            // This row is added even when table 1 has no rows.
            _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE1", ""));
            string amtformat = "";
            clsConfig.getformat("110", ref amtformat);
            string p_seat_no = "";

            foreach (DataRow dr in da.Tables[1].Rows)
            {
                double qty = clsUtil.str2float(dr["QTY"].ToString());
                string name1 = dr["name1"].ToString();                

                string amt;
                // The amount is PRICE * QTY for every item here, weight items included; this
                // layout has no MPRICE handling as Item_Print2 has.
                amt = (clsUtil.str2float(dr["PRICE"].ToString()) * clsUtil.str2float(dr["QTY"])).ToString(amtformat);

                // Seat handling works as in Item_Print2, except that the name rather than the
                // quantity is re-indented by two spaces.
                if (dr.Table.Columns.Contains("seat_no") && !string.IsNullOrEmpty(dr["seat_no"].ToString()) 
                    && dr["seat_no"].ToString().Trim().Length > 0)
                {
                    if (p_seat_no != dr["seat_no"].ToString())
                    {
                        _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("2451") + " #: " + dr["seat_no"].ToString()));
                    }

                    name1 = "  " + name1.TrimStart();
                    p_seat_no = dr["seat_no"].ToString();
                }

                // Weight items always get the second line, with true passed to RecpForm_2Line.
                // Among other items, QTY 3 gets a second line, while QTY 1 or -1 prints the name
                // line only.
                if (dr["WEIGHTCHK"].ToString() == "1")
                {
                    _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", (Str2Content(name1, amt))));
                    _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", RecpForm_2Line(qty, clsUtil.str2float(dr["PRICE"]).ToString(amtformat), true)));
                }
                else if (clsUtil.str2float(dr["QTY"].ToString()) != 1 && clsUtil.str2float(dr["QTY"].ToString()) != -1)
                {
                    _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", (Str2Content(name1, amt))));
                    _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", RecpForm_2Line(qty, clsUtil.str2float(dr["PRICE"]).ToString(amtformat), false)));
                }
                else
                {
                    _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", (Str2Content(name1, amt))));
                }

                // A lookup that throws, for example because the table is absent, is caught, so the
                // item's remaining lines still print.
                try
                {
                    foreach (DataRow dr1 in da.Tables[2].Select(" sno = " + dr["SNO"] + "and lno = " + dr["LNO"]))
                    {
                        _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", "     " + dr1["NAME"].ToString()));
                    }
                }
                catch { }

                try
                {
                    foreach (DataRow dr1 in (da.Tables[3].Select("sno = " + dr["SNO"])))
                    {
                        // level 2
                        _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", "     " + dr1["NAME1"].ToString()));

                        try
                        {
                            // Table 4 rows print only when clsConfig.codevals("CF121", 11) returns
                            // "0". The same check gates the nested lookup here and the item-level
                            // lookup below.
                            if (clsConfig.codevals("CF121", 11) == "0")
                            {
                                // Level 3 rows are matched on the LNO and SNO of the level 2 row,
                                // not of the item.
                                foreach (DataRow dr2 in (da.Tables[4].Select("lno = " + dr1["lno"] + "and sno = " + dr1["sno"])))
                                {
                                    // level 3
                                    _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", "     " + dr2["NAME"].ToString()));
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
                        // The item's own table 4 rows are matched on the item's SNO and LNO.
                        foreach (DataRow dr3 in (da.Tables[4].Select(" sno = " + dr["SNO"] + "and lno = " + dr["LNO"])))
                        {
                            _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", "     " + dr3["NAME"].ToString()));
                        }
                    }
                }
                catch { }

                // The discount prints straight after the item's sub rows, indented 16 spaces. It
                // is DC_AMT alone for weight items and DC_AMT * QTY otherwise.
                if (clsUtil.str2float(string.IsNullOrEmpty(dr["DC_AMT"].ToString()) ? "0" : dr["DC_AMT"].ToString()) != 0)
                {
                    string tmp = "";
                    
                    if (dr["WEIGHTCHK"].ToString() == "1")
                    {
                   
                         _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", RecpForm("                " + dr["NAME"].ToString() + "  " + tmp, "-" + clsUtil.str2float(dr["DC_AMT"]).ToString(amtformat), false)));
                    }
                    else
                    {
                        _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", RecpForm("                " + dr["NAME"].ToString() + "  " + tmp, "-" + (clsUtil.str2float(dr["DC_AMT"]) * clsUtil.str2float(dr["QTY"])).ToString(amtformat), false)));
                    }
                }           
            }
        }

        /// <summary>
        /// Two-line layout over the merged data set from Item_Print2_GetDataSet. Main items get a
        /// name-and-amount line and, for weight items or quantities other than 1 and -1, a
        /// quantity-times-price line. Sub and modifier rows print their name three spaces in.
        /// Discounts are deferred per SNO as in Item_Print2.
        /// </summary>
        public void Item_2Line_Print2(DataSet da, List<string[]> _arr, PrintTypeEnum _enmPrintType)
        {
            // This row is added before the data set is loaded, so it stays in _arr even when
            // loading fails.
            _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE1", ""));

            bool receiptDualLang;
            bool orderDualLang;
            DataSet ds;

            if (!this.Item_Print2_GetDataSet(da, out receiptDualLang, out orderDualLang, out ds))
                return;

            string amtformat = "";
            clsConfig.getformat("110", ref amtformat);

            string p_dc_sno = string.Empty;
            string p_dc_name1 = string.Empty;
            string p_dc_name2 = string.Empty;
            string p_seat_no = string.Empty;

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // Same deferred discount flush as in Item_Print2, with three extra leading spaces
                // to match this layout's indent.
                if (p_dc_sno != string.Empty && dr["sno"].ToString() != p_dc_sno)
                {
                    _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                            this.Str2Content(
                                "   " + p_dc_name1
                                , p_dc_name2)));
                    p_dc_sno = string.Empty;
                    p_dc_name1 = string.Empty;
                    p_dc_name2 = string.Empty;
                }

                if (dr["lno"].ToString() == "0" && dr["name1"] != null && dr["name1"].ToString() != "")
                {
                    // Merged quantities are summed, so two separate single rows of the same item
                    // at QTY 1 arrive here as QTY 2 and get the quantity-times-price line.
                    double qty = clsUtil.str2float(dr["QTY"].ToString());
                    string name1 = dr["name1"].ToString();
                    // Weight items are also priced as PRICE * QTY here; MPRICE is not used.
                    string amt = (clsUtil.str2float(dr["PRICE"].ToString()) * clsUtil.str2float(dr["QTY"])).ToString(amtformat);

                    if (dr.Table.Columns.Contains("seat_no") && dr["seat_no"] != null 
                        && dr["seat_no"].ToString().Trim().Length > 0)
                    {
                        if (p_seat_no != dr["seat_no"].ToString())
                        {
                            _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("2451") + " #: " + dr["seat_no"].ToString()));;
                        }

                        name1 = ("  ") + name1.TrimStart();
                        p_seat_no = dr["seat_no"].ToString();
                    }

                    if (dr["WEIGHTCHK"].ToString() == "1")
                    {
                        _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", (Str2Content("   " + name1, amt))));
                        _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", RecpForm_2Line(qty, clsUtil.str2float(dr["PRICE"]).ToString(amtformat), true)));
                    }
                    else if (clsUtil.str2float(dr["QTY"].ToString()) != 1 && clsUtil.str2float(dr["QTY"].ToString()) != -1)
                    {
                        _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", (Str2Content("   " + name1, amt))));
                        _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", RecpForm_2Line(qty, clsUtil.str2float(dr["PRICE"]).ToString(amtformat), false)));
                    }
                    else
                    {
                        _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", (Str2Content("   " + name1, amt))));
                    }
                }
                else if (dr["lno"].ToString() != "0" && dr["name1"] != null && dr["name1"].ToString() != "")
                {
                    // Sub items print NAME1 and NAME-only rows print NAME, both three spaces in
                    // and with no price.
                    _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", "   " + dr["NAME1"].ToString()));
                }
                else
                {
                    _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", "   " + dr["NAME"].ToString()));
                }

                // The discount is stored, not printed, and is added when the SNO changes or after
                // the loop. The amount rule is the same as in Item_Print2.
                if (clsUtil.str2float(string.IsNullOrEmpty(dr["DC_AMT"].ToString()) ? "0" : dr["DC_AMT"].ToString()) != 0)
                {
                    string tmp = "";

                    if (dr["WEIGHTCHK"].ToString() == "1")
                    {
                        p_dc_name1 = "\t" + dr["NAME"].ToString() + "  " + tmp;
                        p_dc_name2 = "-" + clsUtil.str2float(dr["DC_AMT"]).ToString(amtformat);
                    }
                    else
                    {
                        p_dc_name1 = "\t" + dr["NAME"].ToString() + "  " + tmp;
                        p_dc_name2 = "-" + (clsUtil.str2float(dr["DC_AMT"]) * clsUtil.str2float(dr["QTY"])).ToString(amtformat);
                    }

                    p_dc_sno = dr["sno"].ToString();
                }
            }

            // Adds the last pending discount, which no later SNO change can trigger.
            if (p_dc_sno != string.Empty)
            {
                _arr.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                        this.Str2Content(
                            "   " + p_dc_name1
                            , p_dc_name2)));
            }

            ds.Dispose();
        }

        /// <summary>
        /// Reads the two dual-language flags and fills ds with one sorted table merged from input
        /// tables 1 to 4 through a single SQL batch. It returns true only when
        /// clsDBProcess.DBSelect returns 0. Every input value is sent as a command parameter named
        /// by a per-table prefix plus the row index, so names do not collide across tables.
        /// </summary>
        private bool Item_Print2_GetDataSet(DataSet _da, out bool receiptDualLang, out bool orderDualLang, out DataSet ds)
        {
            // Dual language is on when the config value is "1": CF120 for receipts and CF121 for
            // orders, both read at index 15.
            receiptDualLang = clsConfig.codevals("CF120", 15) == "1" ? true : false;
            orderDualLang = clsConfig.codevals("CF121", 15) == "1" ? true : false;

            /////////////////////// 통합소트 데이타셋 생성 시작./////////////////////////
            ds = new DataSet();
            StringBuilder qry = new StringBuilder();

            // A temp table whose name starts with # exists only for the connection's session. Its
            // columns cover all four input tables, so each insert fills only the columns its table
            // has and leaves the rest NULL.
            qry.AppendLine("CREATE TABLE dbo.#TMP_RINFO");
            qry.AppendLine("(");
            qry.AppendLine("    QTY numeric(11,3), NAME1 nvarchar(256), NAME2 nvarchar(256), PRICE numeric(11,3),");
            qry.AppendLine("    LNO  int, DC_AMT numeric(11,3), NAME nvarchar(256),");
            qry.AppendLine("    FILED1 nvarchar(256), FILED2 nvarchar(256),");
            qry.AppendLine("    SNO  int, WEIGHTCHK varchar(1), SEAT_NO char(2), MPRICE numeric(11,3), IsEntertainer bit");
            qry.AppendLine(")");

            // One command collects the whole script and all its parameters; nothing is sent to the
            // server until DBSelect runs.
            SqlCommand command = new SqlCommand();

            int i = 0;

            // Input table 1 rows become the main item rows. This loop is not inside a try, so an
            // exception here propagates to the caller.
            foreach (DataRow dr in _da.Tables[1].Rows)
            {
                // Blank numeric fields are written back as 0 on the caller's rows, which changes
                // the input data set. This keeps the numeric temp columns from receiving empty
                // text.
                if (dr["QTY"] == null || dr["QTY"].ToString() == "")
                {
                    dr["QTY"] = 0;
                }
                if (dr["PRICE"] == null || dr["PRICE"].ToString() == "")
                {
                    dr["PRICE"] = 0;
                }
                if (dr["LNO"] == null || dr["LNO"].ToString() == "")
                {
                    dr["LNO"] = 0;
                }
                if (dr["DC_AMT"] == null || dr["DC_AMT"].ToString() == "")
                {
                    dr["DC_AMT"] = 0;
                }
                if (dr["SNO"] == null || dr["SNO"].ToString() == "")
                {
                    dr["SNO"] = 0;
                }

                string p5 = "";
                // SEAT_NO is optional; rows without it get an empty seat.
                if (dr.Table.Columns.Contains("SEAT_NO") && dr["SEAT_NO"] != null && dr["SEAT_NO"].ToString().Length > 0)
                {
                    p5 = dr["SEAT_NO"].ToString();
                }

                // The index i makes each row's parameter names unique; for example, the third row
                // uses @1name2 and @1qty2.
                string _key1 = "@1name" + i.ToString();
                string _key2 = "@2name" + i.ToString();
                string _key3 = "@3name" + i.ToString();
                string _key4 = "@1filed" + i.ToString();
                string _key5 = "@2filed" + i.ToString();
                string _key6 = "@weight" + i.ToString();
                string _key7 = "@1seat" + i.ToString();
                string _key8 = "@ent" + i.ToString();
                string _key9 = "@1qty" + i.ToString();
                string _key10 = "@1price" + i.ToString();
                string _key11 = "@1lno" + i.ToString();
                string _key12 = "@1dcamt" + i.ToString();
                string _key13 = "@1sno" + i.ToString();
                string _key14 = "@1mprice" + i.ToString();

                // Each table 1 row appends one INSERT statement to the script.
                qry.AppendLine("INSERT INTO #tmp_rinfo(QTY, NAME1, NAME2, PRICE, LNO, DC_AMT, NAME, FILED1, FILED2, SNO, WEIGHTCHK, SEAT_NO, MPRICE, IsEntertainer)");
                qry.AppendLine("VALUES (" + _key9 + ", " + _key1 + ", " + _key2 + ", " + _key10 + ", " + _key11 + ", " + _key12 + ", ");
                qry.AppendLine("" + _key3 + ", " + _key4 + ", " + _key5 + ", " + _key13 + ", " + _key6 + ", " + _key7 + ", " + _key14 + ", " + _key8 + ")");

                command.Parameters.AddWithValue(_key9, dr["QTY"]);
                command.Parameters.AddWithValue(_key10, dr["PRICE"]);
                command.Parameters.AddWithValue(_key11, dr["LNO"]);
                command.Parameters.AddWithValue(_key12, dr["DC_AMT"]);
                command.Parameters.AddWithValue(_key13, dr["SNO"]);
                command.Parameters.AddWithValue(_key14, dr["MPRICE"]);

                // The parameter's value is replaced by the trimmed text right after it is created,
                // so the text is what gets sent.
                command.Parameters.AddWithValue(_key1, System.Data.SqlDbType.NVarChar).Value = dr["NAME1"].ToString().Trim();
                command.Parameters.AddWithValue(_key2, System.Data.SqlDbType.NVarChar).Value = dr["NAME2"].ToString().Trim();
                command.Parameters.AddWithValue(_key3, System.Data.SqlDbType.NVarChar).Value = dr["NAME"].ToString().Trim();
                command.Parameters.AddWithValue(_key4, dr["FILED1"].ToString());
                command.Parameters.AddWithValue(_key5, dr["FILED2"].ToString());
                command.Parameters.AddWithValue(_key6, dr["WEIGHTCHK"].ToString());
                command.Parameters.AddWithValue(_key7, p5);
                command.Parameters.AddWithValue(_key8, dr["IsEntertainer"].ToString());

                i++;
            }

            // Table 2 rows are inserted with NULL QTY, an empty SEAT_NO, and only NAME, LNO and
            // SNO filled. An exception is logged and the rest of the script is still built.
            try
            {
                // i restarts at 0; the @Size prefix keeps these parameter names apart from table
                // 1's.
                i = 0;
                foreach (DataRow dr in _da.Tables[2].Rows)
                {
                    if (dr["LNO"] == null || dr["LNO"].ToString() == "")
                    {
                        dr["LNO"] = 0;
                    }
                    if (dr["SNO"] == null || dr["SNO"].ToString() == "")
                    {
                        dr["SNO"] = 0;
                    }

                    string _key = "@Sizename" + i.ToString();
                    string _keyLno = "@Sizelno" + i.ToString();
                    string _keySno = "@Sizesno" + i.ToString();

                    qry.AppendLine("insert into #tmp_rinfo(QTY, SEAT_NO, NAME, LNO, SNO)");
                    qry.AppendLine("values (null, N'', " + _key + ", " + _keyLno + ", " + _keySno + ")");

                    command.Parameters.AddWithValue(_keyLno, dr["LNO"]);
                    command.Parameters.AddWithValue(_keySno, dr["SNO"]);

                    command.Parameters.AddWithValue(_key, System.Data.SqlDbType.NVarChar).Value = dr["NAME"].ToString().Trim();
                    i++;
                }
            }
            catch (Exception ex) { clsUtil.L4NLogger.AppendLog("Item Print", Log4NetLogger.LogType.ERROR, ex); }

            try
            {
                i = 0;
                foreach (DataRow dr in _da.Tables[3].Rows)
                {
                    string seatno = "";
                    // A table 3 row takes the seat of the table 1 row with the same SNO. If
                    // several match, the last non-empty seat wins.
                    foreach (DataRow p in _da.Tables[1].Select("sno = '" + dr["SNO"] + "'"))
                    {
                        if (p.Table.Columns.Contains("SEAT_NO") && p["SEAT_NO"] != null && p["SEAT_NO"].ToString().Length > 0)
                        {
                            seatno = p["SEAT_NO"].ToString();
                        }
                    }

                    if (dr["QTY"] == null || dr["QTY"].ToString() == "")
                    {
                        dr["QTY"] = 0;
                    }
                    if (dr["PRICE"] == null || dr["PRICE"].ToString() == "")
                    {
                        dr["PRICE"] = 0;
                    }
                    if (dr["LNO"] == null || dr["LNO"].ToString() == "")
                    {
                        dr["LNO"] = 0;
                    }
                    if (dr["SNO"] == null || dr["SNO"].ToString() == "")
                    {
                        dr["SNO"] = 0;
                    }

                    // Table 3 rows keep QTY, PRICE and both names but carry no DC_AMT, WEIGHTCHK
                    // or MPRICE.
                    string _key1 = "@4name" + i.ToString(); ;
                    string _key2 = "@5name" + i.ToString();
                    string _key3 = "@2seat" + i.ToString();
                    string _key4 = "@2qty" + i.ToString();
                    string _key5 = "@2price" + i.ToString();
                    string _key6 = "@2lno" + i.ToString();
                    string _key7 = "@2sno" + i.ToString();

                    qry.AppendLine("insert into #tmp_rinfo(QTY, NAME1, NAME2, PRICE, LNO, SNO, SEAT_NO)");
                    qry.AppendLine("values (" + _key4 + ", " + _key1 + ", " + _key2 + ", " + _key5 + ", " + _key6 + ", " + _key7 + ", " + _key3 + ")");

                    command.Parameters.AddWithValue(_key4, dr["QTY"]);
                    command.Parameters.AddWithValue(_key5, dr["PRICE"]);
                    command.Parameters.AddWithValue(_key6, dr["LNO"]);
                    command.Parameters.AddWithValue(_key7, dr["SNO"]);

                    command.Parameters.AddWithValue(_key1, System.Data.SqlDbType.NVarChar).Value = dr["NAME1"].ToString().Trim();
                    command.Parameters.AddWithValue(_key2, System.Data.SqlDbType.NVarChar).Value = dr["NAME2"].ToString().Trim();
                    command.Parameters.AddWithValue(_key3, seatno);
                    i++;
                }
            }
            catch (Exception ex) { clsUtil.L4NLogger.AppendLog("Item Print", Log4NetLogger.LogType.ERROR, ex); }

            try
            {
                i = 0;
                // Table 4 rows go in exactly like table 2 rows, under the @6 prefix.
                foreach (DataRow dr in _da.Tables[4].Rows)
                {
                    if (dr["LNO"] == null || dr["LNO"].ToString() == "")
                    {
                        dr["LNO"] = 0;
                    }
                    if (dr["SNO"] == null || dr["SNO"].ToString() == "")
                    {
                        dr["SNO"] = 0;
                    }

                    string _key = "@6name" + i.ToString();
                    string _keyLno = "@6lno" + i.ToString();
                    string _keySno = "@6sno" + i.ToString();

                    qry.AppendLine("insert into #tmp_rinfo(QTY, SEAT_NO, NAME, LNO, SNO)");
                    qry.AppendLine("values (null, N'', " + _key + ", " + _keyLno + ", " + _keySno + ")");

                    command.Parameters.AddWithValue(_keyLno, dr["LNO"]);
                    command.Parameters.AddWithValue(_keySno, dr["SNO"]);

                    command.Parameters.AddWithValue(_key, System.Data.SqlDbType.NVarChar).Value = dr["NAME"].ToString().Trim();
                    i++;
                }
            }
            catch (Exception ex) { clsUtil.L4NLogger.AppendLog("Item Print", Log4NetLogger.LogType.ERROR, ex); }

            // The union keeps every row of an SNO that has more than one row, and keeps lone
            // weight rows unchanged. Lone non-weight rows with identical fields are collapsed into
            // one, summing QTY and taking the smallest SNO and the largest LNO. Example: lone rows
            // with SNO 3 and SNO 7 for the same item at QTY 1 become one row with SNO 3 and QTY 2.
            qry.AppendLine("SELECT * ");
            qry.AppendLine(" FROM (	/* Modifier or Combomenu 가진거 */ ");
            qry.AppendLine(" 	    SELECT SEAT_NO, SNO, LNO, NAME1, NAME2, NAME, PRICE, DC_AMT, WEIGHTCHK, QTY, FILED1, FILED2, MPRICE, IsEntertainer ");
            qry.AppendLine(" 		FROM #TMP_RINFO A ");
            qry.AppendLine(" 		WHERE EXISTS (SELECT SNO ");
            qry.AppendLine(" 					  FROM #TMP_RINFO B ");
            qry.AppendLine(" 					  WHERE A.SNO = B.SNO ");
            qry.AppendLine(" 					  GROUP BY SNO ");
            qry.AppendLine(" 					  HAVING COUNT(*) > 1) ");
            qry.AppendLine("");
            qry.AppendLine(" 		UNION ALL /* 아무것도 없는거1 (weight item)  */ ");
            qry.AppendLine(" 	    SELECT SEAT_NO, SNO, LNO, NAME1, NAME2, NAME, PRICE, DC_AMT, WEIGHTCHK, QTY, FILED1, FILED2, MPRICE, IsEntertainer ");
            qry.AppendLine(" 		FROM #TMP_RINFO A ");
            qry.AppendLine(" 		WHERE EXISTS (SELECT SNO ");
            qry.AppendLine(" 					  FROM #TMP_RINFO B ");
            qry.AppendLine(" 					  WHERE A.SNO = B.SNO ");
            qry.AppendLine(" 					  GROUP BY SNO ");
            qry.AppendLine(" 					  HAVING COUNT(*) = 1) ");
            // A lone row whose WEIGHTCHK or QTY is NULL matches none of the lone-row branches,
            // because comparisons with NULL are not true, and so it is left out.
            qry.AppendLine(" 		AND WEIGHTCHK = '1' ");
            qry.AppendLine("");
            // Positive and negative quantities are merged separately, so +2 and -1 of one item
            // stay two rows instead of becoming one row of +1.
            qry.AppendLine(" 		UNION ALL /* 아무것도 없는거2 (not weight item and qty > 0) */ ");
            qry.AppendLine(" 	    SELECT SEAT_NO, MIN(SNO), MAX(LNO), NAME1, NAME2, NAME, PRICE, DC_AMT, WEIGHTCHK, SUM(QTY), FILED1, FILED2, MPRICE, IsEntertainer ");
            qry.AppendLine(" 		FROM #TMP_RINFO A ");
            qry.AppendLine(" 		WHERE EXISTS (SELECT SNO ");
            qry.AppendLine(" 					  FROM #TMP_RINFO B ");
            qry.AppendLine(" 					  WHERE A.SNO = B.SNO ");
            qry.AppendLine(" 					  GROUP BY SNO ");
            qry.AppendLine(" 					  HAVING COUNT(*) = 1) ");
            qry.AppendLine(" 		AND WEIGHTCHK <> '1' ");
            qry.AppendLine(" 		AND qty >= 0 ");
            qry.AppendLine(" 		GROUP BY SEAT_NO, NAME1, NAME2, NAME, PRICE, DC_AMT, WEIGHTCHK, FILED1, FILED2, MPRICE, IsEntertainer ");
            qry.AppendLine("");
            qry.AppendLine(" 		UNION ALL /* 아무것도 없는거3 (not weight item and qty < 0) */ ");
            qry.AppendLine(" 	    SELECT SEAT_NO, MIN(SNO), MAX(LNO), NAME1, NAME2, NAME, PRICE, DC_AMT, WEIGHTCHK, SUM(QTY), FILED1, FILED2, MPRICE, IsEntertainer ");
            qry.AppendLine(" 		FROM #TMP_RINFO A ");
            qry.AppendLine(" 		WHERE EXISTS (SELECT SNO ");
            qry.AppendLine(" 					  FROM #TMP_RINFO B ");
            qry.AppendLine(" 					  WHERE A.SNO = B.SNO ");
            qry.AppendLine(" 					  GROUP BY SNO ");
            qry.AppendLine(" 					  HAVING COUNT(*) = 1) ");
            qry.AppendLine(" 		AND WEIGHTCHK <> '1' ");
            qry.AppendLine(" 		AND qty < 0 ");
            qry.AppendLine(" 		GROUP BY SEAT_NO, NAME1, NAME2, NAME, PRICE, DC_AMT, WEIGHTCHK, FILED1, FILED2, MPRICE, IsEntertainer ");
            qry.AppendLine(" ) A ");
            // Rows are grouped by seat and then by SNO, with LNO ordering the rows within an SNO;
            // NAME1 DESC breaks any remaining ties.
            qry.AppendLine(" ORDER BY SEAT_NO, SNO, LNO, NAME1 DESC ");
            qry.AppendLine("");
            // The drop runs in the same batch after the SELECT, so the table no longer exists when
            // the next call creates it again.
            qry.AppendLine("DROP TABLE dbo.#tmp_rinfo ");

            // The whole script runs as one command, and DBSelect fills ds from the SELECT result.
            // A non-zero return makes both callers stop before printing any item.
            command.CommandText = qry.ToString();

            /////////////////////// 통합소트 데이타셋 생성 끝./////////////////////////

            return clsDBProcess.DBSelect(command, ds, true) == 0 ? true : false;
        }
    }
}
