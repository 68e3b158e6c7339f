/*
 * Builds delivery receipts as lists of text rows and sends them to the printer on the port
 * configured for "R00". PrintDeliveryDetails takes a list of sales given as (date, number) pairs
 * and finds the delivery employee for each. For each employee it loads their delivery rows through
 * LoadDeliveryData and prints only the rows in the list, then prints totals that the caller
 * supplies. PrintDeliverySummery loads each given employee's deliveries for one date and sums the
 * order counts and amounts itself. In both, the employee key "-1" means deliveries with no
 * employee code.
 */
using ZENMETOR.Util;
using POPsAPI.Helper;
using PrintXP.POSPrinter;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace POPsAPI.Common
{
    public partial class OrdCommon
    {
        /// <summary>
        /// Each key in sales_infos is matched against HDATE and each value against HNO. The four
        /// money arguments are printed exactly as passed and are not checked against the listed
        /// rows.
        /// </summary>
        public void PrintDeliveryDetails(List<KeyValuePair<string, string>> sales_infos,
            double ordersAmt, double paid, double shortage, double cashover)
        {
            string dms = "";
            // dms receives the number format for code "110", and every amount on this receipt is
            // formatted with it.
            clsConfig.getformat("110", ref dms);

            int count = 0;

            // Both builder and PrintLineInTwoLanguages append to lspop, so the order of calls is
            // the order on paper; the RemoveAt calls further down depend on this.
            List<string[]> lspop = new List<string[]>();
            var builder = new ReceiptBuilder<DocumentPrinter>(lspop);

            PrintLineInTwoLanguages(lspop, clsConfig.getprintmsg("6054"), 5, 5, Alignment.Middle);
            builder.AddEmptyLine();
            builder.AddLine();

            // When a second language is enabled, the label is printed alone on its own row and
            // then again with its value.
            if (PrintTranslation.CanPrintInSecondLanguage)
            {
                builder.AddDoubleAlignmentRichString(clsConfig.getprintmsg("6057"), "", 1, 1);
            }
            builder.AddDoubleAlignmentRichString(clsConfig.getprintmsg("6057"), string.Concat(" : ", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss")), 1, 1);
            builder.AddLine();

            //Print Tin No.
            if (PrintTIN(lspop))
            {
                // The extra separator is added only when PrintTIN returns true.
                builder.AddLine();
            }

            // Maps an employee code to a last name. Codes already present are skipped, so each
            // employee gets one section no matter how many of their sales are listed.
            Dictionary<string, string> employees = new Dictionary<string, string>();
            foreach (var sale in sales_infos)
            {
                // Single quotes in the date and number are doubled so each value stays inside its
                // SQL string literal.
                var query = string.Format(@" select SD.DEL_EMPCODE,E.LASTNAME  from SALE_DEL SD
                                              INNER JOIN EMPLOYEE E ON SD.DEL_EMPCODE=E.EMPLOYEE_CODE 
                                                 where SD.hdate='{0}' and SD.hno='{1}'", (sale.Key ?? "").Replace("'", "''"), (sale.Value ?? "").Replace("'", "''"));

                DataTable dt = new DataTable();
                clsDBProcess.DBSelect(query, dt, true, true);
                // An employee is recorded only when exactly one SALE_DEL row joined to EMPLOYEE
                // comes back; zero or several rows add nothing for that sale.
                if (dt.Rows.Count == 1)
                {
                    if (!employees.ContainsKey(dt.Rows[0][0].ToString()))
                    {
                        employees.Add(dt.Rows[0][0].ToString(), dt.Rows[0][1].ToString());
                    }
                }

                // The "-1" entry is added on the first pass, so it exists whenever sales_infos is
                // non-empty. With an empty list, no employee sections are printed.
                if (!employees.ContainsKey("-1"))
                {
                    employees.Add("-1", "[No Name]");
                }
            }

            foreach (var item in employees)
            {
                DataSet currentDs = null;
                // In details mode the rows are not filtered by date, so all of the employee's
                // deliveries come back and are narrowed below.
                currentDs = LoadDeliveryData(item.Key, false, null);
                if (currentDs.Tables["details"].Rows.Count > 0)
                {
                    builder.AddEmptyLine(2);
                    builder.AddRichString(item.Value, 3, 3, Alignment.Left, "");
                    builder.AddEmptyLine();
                    // A row is kept only if its HDATE and HNO, converted to text, equal both
                    // strings of some pair in sales_infos. The key text must therefore match
                    // HDATE's ToString form exactly.
                    var currentSales = currentDs.Tables["details"].Rows.Cast<DataRow>().Where(r => sales_infos.Contains(new KeyValuePair<string, string>(r["HDATE"].ToString(), r["HNO"].ToString()))).ToArray();

                    if (currentSales.Length == 0)
                    {
                        // Takes back the name header just written when none of this employee's
                        // deliveries are in the list. This relies on the three header calls above
                        // having added exactly four rows to lspop.
                        lspop.RemoveAt(lspop.Count - 1);
                        lspop.RemoveAt(lspop.Count - 1);
                        lspop.RemoveAt(lspop.Count - 1);
                        lspop.RemoveAt(lspop.Count - 1);
                    }
                    foreach (var emp in currentSales)
                    {
                        // Column 2 is TAMT. Only rows whose text is exactly "0" are skipped, and
                        // skipped rows are not counted in count.
                        if (emp[2].ToString() != "0")
                        {
                            // HDATE text and HNO text are joined with no separator to form the
                            // order reference.
                            builder.AddDoubleAlignmentRichString(clsConfig.getprintmsg("6056") + " : ", emp[0].ToString() + emp[1].ToString(), 1, 1);
                            // The amount is parsed with str2float and then reformatted with dms,
                            // so it prints the same way as the totals.
                            builder.AddDoubleAlignmentRichString(clsConfig.getprintmsg("1523") + " : ", clsUtil.str2float(emp[2].ToString()).ToString(dms), 1, 1);
                            count++;
                            builder.AddEmptyLine();
                        }
                    }
                }
            }

            builder.AddEmptyLine(2);
            builder.AddLine();
            builder.AddEmptyLine(2);

            // Unlike the other labels, the cash-over label does not come from getprintmsg. It is
            // Arabic when the printer language is "ARA" and English otherwise.
            string cashOver = string.Empty;
            if (clsConfig.GetPRTLang() == "ARA")
            {
                cashOver = "المبالغ الزائدة";
            }
            else
            {
                cashOver = "Total Cash Over";
            }
            if (PrintTranslation.CanPrintInSecondLanguage)
            {
                builder.AddDoubleAlignmentRichString(clsConfig.getprintmsg("6058"), "", 1, 1);
            }
            // Only the order count comes from this method's loop; the amounts below are the
            // caller's arguments.
            builder.AddDoubleAlignmentRichString(clsConfig.getprintmsg("6058") + " : ", count.ToString(), 1, 1);
            if (PrintTranslation.CanPrintInSecondLanguage)
            {
                builder.AddDoubleAlignmentRichString(clsConfig.getprintmsg("1868"), "", 1, 1);
            }
            builder.AddDoubleAlignmentRichString(clsConfig.getprintmsg("1868") + " : ", ordersAmt.ToString(dms), 1, 1);
            if (PrintTranslation.CanPrintInSecondLanguage)
            {
                builder.AddDoubleAlignmentRichString(clsConfig.getprintmsg("5536"), "", 1, 1);
            }
            builder.AddDoubleAlignmentRichString(clsConfig.getprintmsg("5536") + " : ", paid.ToString(dms), 1, 1);
            if (PrintTranslation.CanPrintInSecondLanguage)
            {
                builder.AddDoubleAlignmentRichString(cashOver, "", 1, 1);
            }
            builder.AddDoubleAlignmentRichString(cashOver + " : ", cashover.ToString(dms), 1, 1);
            if (PrintTranslation.CanPrintInSecondLanguage)
            {
                builder.AddDoubleAlignmentRichString(clsConfig.getprintmsg("6114"), "", 1, 1);
            }
            builder.AddDoubleAlignmentRichString(clsConfig.getprintmsg("6114") + " : ", shortage.ToString(dms), 1, 1);
            builder.AddEmptyLine(2);
            builder.AddRichString("-", 1, 1, Alignment.Left, "");
            // The complete list is sent in one PrintData call, and the printer object is disposed
            // afterwards.
            DocumentPrinter prtOrd = new DocumentPrinter(string.Format("{0}", clsConfig.GetPORT("R00")), 0, "R00");
            prtOrd.PrintData(lspop, 1);
            prtOrd.Dispose();
        }

        /// <summary>
        /// employees holds employee codes, and "-1" may be among them. date is matched against
        /// SALE_DEL.hdate. All totals on this receipt are computed from the loaded rows.
        /// </summary>
        public void PrintDeliverySummery(string[] employees, string date)
        {
            string dms = "";
            clsConfig.getformat("110", ref dms);

            int count = 0;
            double amount = 0;
            double cashOver = 0;

            List<string[]> lspop = new List<string[]>();
            var builder = new ReceiptBuilder<DocumentPrinter>(lspop);

            PrintLineInTwoLanguages(lspop, clsConfig.getprintmsg("6055"), 5, 5, Alignment.Middle);
            builder.AddEmptyLine();
            builder.AddLine();

            if (PrintTranslation.CanPrintInSecondLanguage)
            {
                builder.AddDoubleAlignmentRichString(clsConfig.getprintmsg("6057"), "", 1, 1);
            }
            builder.AddDoubleAlignmentRichString(clsConfig.getprintmsg("6057"), string.Concat(" : ", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss")), 1, 1);
            builder.AddLine();

            foreach (string item in employees)
            {
                string query = string.Format("select LASTNAME from EMPLOYEE where EMPLOYEE_CODE='{0}'", (item ?? "").Replace("'", "''"));
                // When the lookup gives an empty string, the header below prints "[No Name]"
                // instead.
                string name = clsDBProcess.DBSelect(query, true);
                DataSet currentDs = null;
                currentDs = LoadDeliveryData(item, true, date);
                // The check uses the table named "summary", while the lines below read Tables[0].
                // These are the same table when the query returns a single result set.
                if (currentDs.Tables["summary"].Rows.Count > 0)
                {
                    builder.AddEmptyLine(2);
                    builder.AddRichString(name == "" ? "[No Name]" : name, 3, 3, Alignment.Left, "");
                    builder.AddEmptyLine();
                    string ordsCount = currentDs.Tables[0].Rows.Count.ToString();
                    string amt = currentDs.Tables[0].Rows.Cast<DataRow>().Sum(i => double.Parse(i[2].ToString())).ToString(dms) ?? "0";
                    amt = clsUtil.str2float(amt).ToString(dms);

                    string cashOverAmt = currentDs.Tables[0].Rows.Cast<DataRow>().Sum(i => double.Parse(i[1].ToString())).ToString(dms) ?? "0";

                    builder.AddDoubleAlignmentRichString(clsConfig.getprintmsg("6276") + " : ", ordsCount, 1, 1);
                    builder.AddDoubleAlignmentRichString(clsConfig.getprintmsg("5536") + " : ", amt, 1, 1);
                    // ordsCount is the number of deliveries, one row per SALE_DEL match for the
                    // employee on that date.
                    count += int.Parse(ordsCount);
                    // The grand total adds the rounded, printed subtotals, so it always equals the
                    // sum of the amounts shown per employee.
                    amount += clsUtil.str2float(amt);
                    cashOver += clsUtil.str2float(cashOverAmt);
                    builder.AddEmptyLine();
                }
            }

            builder.AddEmptyLine(2);
            builder.AddLine();
            builder.AddEmptyLine(2);
            if (PrintTranslation.CanPrintInSecondLanguage)
            {
                builder.AddDoubleAlignmentRichString(clsConfig.getprintmsg("6058"), "", 1, 1);
            }
            builder.AddDoubleAlignmentRichString(clsConfig.getprintmsg("6058") + " : ", count.ToString(), 1, 1);
            if (PrintTranslation.CanPrintInSecondLanguage)
            {
                builder.AddDoubleAlignmentRichString(clsConfig.getprintmsg("1868"), "", 1, 1);
            }
            // amount is the running sum from the loop, printed with the same dms format.
            builder.AddDoubleAlignmentRichString(clsConfig.getprintmsg("1868") + " : ", amount.ToString(dms), 1, 1);
            builder.AddEmptyLine(2);
            builder.AddRichString("-", 1, 1, Alignment.Left, "");
            DocumentPrinter prtOrd = new DocumentPrinter(string.Format("{0}", clsConfig.GetPORT("R00")), 0, "R00");
            prtOrd.PrintData(lspop, 1);
            prtOrd.Dispose();
        }
        /// <summary>
        /// Returns delivery rows with columns HDATE, HNO and TAMT in that order, and callers read
        /// them by index. With summery true, rows are limited to date and the table is named
        /// "summary"; otherwise all dates are returned and the table is named "details". For "-1",
        /// rows with a null or empty DEL_EMPCODE are selected. A null employee or date is sent as
        /// an empty string.
        /// </summary>
        private DataSet LoadDeliveryData(string pEmployee, bool summery, string date)
        {
            DataSet ds = new DataSet();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            if (summery)
            {
                if (pEmployee == "-1")
                {
                    cmd.CommandText =
                   @"    select DC.HDATE, DC.HNO, H.TAMT from SALE_DEL DC 
                                                    INNER JOIN SALE_H H ON DC.HDATE = H.HDATE and DC.HNO = H.HNO
                                                    where (DEL_EMPCODE is null or DEL_EMPCODE = '') and DC.hdate = @date";
                    cmd.Parameters.AddWithValue("@date", date ?? "");
                }
                else
                {
                    cmd.CommandText =
                   @"    select DC.HDATE, DC.HNO, H.TAMT from SALE_DEL DC 
                                                    INNER JOIN SALE_H H ON DC.HDATE = H.HDATE and DC.HNO = H.HNO
                                                    where DC.DEL_EMPCODE = @emp and DC.hdate = @date";
                    cmd.Parameters.AddWithValue("@emp", pEmployee ?? "");
                    cmd.Parameters.AddWithValue("@date", date ?? "");
                }
                clsDBProcess.DBSelect(cmd, ds, true);
                // Renaming the last table lets callers look it up by name, whatever name DBSelect
                // gave it.
                ds.Tables.Cast<DataTable>().Last().TableName = "summary";
                return ds;
            }
            if (pEmployee == "-1")
            {
                cmd.CommandText =
                string.Format(@"    select DC.HDATE, DC.HNO, H.TAMT from SALE_DEL DC 
                                                    INNER JOIN SALE_H H ON DC.HDATE = H.HDATE and DC.HNO = H.HNO
                                                    where (DEL_EMPCODE is null or DEL_EMPCODE = '')");
            }
            else
            {
                cmd.CommandText =
               @"    select DC.HDATE, DC.HNO, H.TAMT from SALE_DEL DC 
                                                    INNER JOIN SALE_H H ON DC.HDATE = H.HDATE and DC.HNO = H.HNO
                                                    where DC.DEL_EMPCODE = @emp ";
                cmd.Parameters.AddWithValue("@emp", pEmployee ?? "");
            }
            clsDBProcess.DBSelect(cmd, ds, true);
            // The same renaming gives PrintDeliveryDetails the "details" table it reads.
            ds.Tables.Cast<DataTable>().Last().TableName = "details";
            return ds;
        }
    }
}
