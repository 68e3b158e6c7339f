using ZENMETOR.Util;
using POPs;
using System;
using System.Collections;
using System.Data;

namespace POPsAPI.Common
{
    public partial class OrdCommon
    {
        /// <summary>
        /// Scans the given tender names case-insensitively and stops at the first one that
        /// qualifies. CASH always qualifies. CARD, CHECK, GIFTCARD, INHOUSE and POINT qualify only
        /// when their position (12 through 16) of the CF110 setting is "1", and unknown names are
        /// ignored. When a tender qualifies, three entries are queued. In every case the list is
        /// inserted at index 0 of m_prtal, and with no qualifying name that list is empty. Example:
        /// ("card","cash") with position 12 not "1" skips CARD, then CASH sets the flag.
        /// </summary>
        public void CASHOPEN(params string[] _types)
        {
            // Holds this call's entries; it stays empty unless a tender qualifies.
            ArrayList _alstr = new ArrayList();
            // Set by the first qualifying tender and never reset, so once it is true the remaining
            // names are not examined.
            bool acceptedTypes = false;
            foreach (string k in _types)
            {
                // ToUpper makes "cash", "Cash" and "CASH" match the same case label; a null entry
                // in _types would throw here.
                switch (k.ToUpper())
                {
                    case "CASH":
                        acceptedTypes = true;
                        break;
                    case "CARD":
                        // Only the exact string "1" at the given position enables the tender; any
                        // other value leaves the flag unchanged.
                        if (clsConfig.codevals("CF110", 12) == "1")
                        {
                            acceptedTypes = true;
                        }
                        break;
                    case "CHECK":
                        if (clsConfig.codevals("CF110", 13) == "1")
                        {
                            acceptedTypes = true;
                        }
                        break;
                    case "GIFTCARD":
                        if (clsConfig.codevals("CF110", 14) == "1")
                        {
                            acceptedTypes = true;
                        }
                        break;
                    case "INHOUSE":
                        if (clsConfig.codevals("CF110", 15) == "1")
                        {
                            acceptedTypes = true;
                        }
                        break;
                    case "POINT":
                        if (clsConfig.codevals("CF110", 16) == "1")
                        {
                            acceptedTypes = true;
                        }
                        break;
                }
                // Leaves the loop at the first qualifying tender, since later names cannot change
                // the outcome.
                if (acceptedTypes)
                {
                    break;
                }
            }
            if (acceptedTypes)
            {
                // The three entries are added in this fixed order and travel together as one
                // group.
                _alstr.Add("CHECK");
                _alstr.Add("PRTF(CASH)");
                _alstr.Add("     ");
            }
            // Index 0 places this group ahead of everything already in m_prtal.
            m_prtal.Insert(0, _alstr);
        }

        /// <summary>
        /// Reprints every payment row of the sale with no sno filter and tim_adj false by
        /// delegating to the full overload below, passing remBalance and vncode through unchanged.
        /// </summary>
        public void RePrintChecks(string _hdate, string _hno, Models.Enum.PrintTypeEnum _enmPrintType, double remBalance, string vncode)
        {
            // Passing "" as _sno makes the callee skip its sno condition, so all sale_ac rows for
            // the date and number are read.
            RePrintChecks(_hdate, _hno, "", false, _enmPrintType, remBalance, vncode);
        }

        /// <summary>
        /// Reprints payment slips for one sale keyed by _hdate and _hno, optionally narrowed to one
        /// sno. Each sale_ac row becomes a PAYINFO filled from its columns and from the CF143
        /// setting. ReGenCheck then builds the slip and Printout emits it, with the caller's
        /// _enmPrintTarget passed through unchanged. In INDIVISUAL mode every row prints. In
        /// ALL_IN_ONE mode only rows with APPTYPE "1" or "3" and PAY_TYPE PY101 print.
        /// </summary>
        public void RePrintChecks(string _hdate, string _hno, string _sno, bool tim_adj, Models.Enum.PrintTypeEnum _enmPrintType, PrintTarget _enmPrintTarget)
        {
            POPs.BILLPRINTOPT billPrintOPT;
            // Position 6 of CF120 selects the layout once per call: "1" gives ALL_IN_ONE, anything
            // else INDIVISUAL, and the choice applies to every row.
            if (clsConfig.codevals("CF120", 6) == "1")
            {
                billPrintOPT = POPs.BILLPRINTOPT.ALL_IN_ONE;
            }
            else
            {
                billPrintOPT = POPs.BILLPRINTOPT.INDIVISUAL;
            }
            DataTable _dt = new DataTable();
            // Single quotes in each key are doubled so the value stays inside its SQL string
            // literal; for example O'B becomes O''B.
            String sql = "select * from sale_ac where hdate = '" + _hdate.Replace("'", "''") + "' and hno = '" + _hno.Replace("'", "''") + "'";
            // An empty _sno adds no sno condition, so every row for the sale is returned.
            if (_sno != "")
            {
                sql = sql + " AND sno = '" + _sno.Replace("'", "''") + "' ";
            }
            // Rows are processed only when DBSelect returns 0; any other result skips all
            // printing, but the table is still disposed at the end.
            if (clsDBProcess.DBSelect(sql, _dt, true, true) == 0)
            {
                // Read once per sale and shared by every row. The condition excludes customer code
                // 10000000, so a sale carrying that code yields no customer row here.
                string CustomerCode = (clsDBProcess.DBSelect("select customer_code from sale_h where hdate = '" + _hdate.Replace("'", "''") + "' and hno = '" + _hno.Replace("'", "''") + "' and customer_code !='10000000'", true));
                foreach (DataRow m_dr in _dt.Rows)
                {
                    Models.PAYINFO payinfo = new Models.PAYINFO();
                    // Amounts are stored as text and converted with str2float before being placed
                    // on the PAYINFO.
                    payinfo.dpayed = clsUtil.str2float(m_dr["APPAMT"].ToString());
                    payinfo.strappno = m_dr["COMPANYNO"].ToString();
                    payinfo.strTroutID = m_dr["APPNO"].ToString();
                    payinfo.strcardno = m_dr["IDSTR"].ToString();
                    payinfo.strcodeCP = m_dr["CARDCOMPANY_CODE"].ToString();
                    payinfo.strcpname = m_dr["CARDCOMPANY_NAME"].ToString();
                    payinfo.strcustomercode = CustomerCode;
                    payinfo.CustomerName = m_dr["IN_NAME"].ToString();
                    payinfo.strcardexpdate = m_dr["EXPDATE"].ToString();
                    payinfo.dpayedsvr = clsUtil.str2float(m_dr["TIP_AMT"].ToString());
                    payinfo.dCashPaid = clsUtil.str2float(m_dr["CASH_PAID"].ToString());
                    // Only the exact value "S" in CARDSWIP marks the row as swiped.
                    payinfo.Swiped = m_dr["CARDSWIP"].ToString() == "S";
                    // Merchant, terminal and vncode come from the CF143 setting at reprint time
                    // rather than from the stored row.
                    payinfo.MerchantID = clsConfig.codevals("CF143", 5);
                    payinfo.TerminalID = clsConfig.codevals("CF143", 3);
                    payinfo.vncode = clsConfig.codevals("CF143", 1);
                    // Every reprinted row is labelled Completion and APPROVAL, whatever its stored
                    // state.
                    payinfo.TranType = "Completion";
                    payinfo.TranStatus = "APPROVAL";
                    payinfo.TenderType = m_dr["FIELD4"].ToString();
                    payinfo.strappdate = m_dr["APPDATE"].ToString();
                    // FIELD13 is the default entry method; the VN105 branch below replaces it with
                    // FIELD9.
                    payinfo.EntryMethod = m_dr["FIELD13"].ToString();
                    // The same FIELD columns carry different data depending on vncode, so each
                    // code maps its own columns.
                    if (payinfo.vncode == "VN105")
                    {
                        payinfo.BatchNum = m_dr["FIELD8"].ToString();
                        payinfo.EntryMethod = m_dr["FIELD9"].ToString();
                        payinfo.AVS = m_dr["FIELD10"].ToString();
                        payinfo.CVV2 = m_dr["FIELD11"].ToString();
                    }
                    if (payinfo.vncode == "VN103")
                    {
                        // For VN103 the auth code is read from COMPANYNO, the same column that
                        // fills strappno above.
                        payinfo.AuthCode = m_dr["COMPANYNO"].ToString();

                        // The invoice column depends on print type. A MERCHANTNCUSTOMER print of a
                        // CHIP row reads FIELD10, and other MERCHANT or MERCHANTNCUSTOMER prints
                        // read FIELD19. Customer and other prints read FIELD10. Example: MERCHANT
                        // with a SWIPED row takes FIELD19.
                        if (_enmPrintType == Models.Enum.PrintTypeEnum.MERCHANTNCUSTOMER && m_dr["FIELD13"].ToString() == "CHIP")
                        {
                            payinfo.InvoiceNum = m_dr["FIELD10"].ToString();
                        }
                        else if(_enmPrintType == Models.Enum.PrintTypeEnum.MERCHANT || _enmPrintType == Models.Enum.PrintTypeEnum.MERCHANTNCUSTOMER)
                        {
                            payinfo.InvoiceNum = m_dr["FIELD19"].ToString();
                        }
                        else
                        {
                            // Customer or other
                            payinfo.InvoiceNum = m_dr["FIELD10"].ToString();
                        }
                    }
                    // In INDIVISUAL mode prtTF is set to "T" before each row is printed.
                    if (billPrintOPT == BILLPRINTOPT.INDIVISUAL)
                    {
                        prtTF = "T";
                        // A PY104 row is rendered under the fixed name "INHOUSE"; every other row
                        // uses the name codeval returns for its PAY_TYPE.
                        if (m_dr["PAY_TYPE"].ToString() == "PY104")
                        {
                            Printout(ReGenCheck(_hdate, _hno, "INHOUSE", payinfo, tim_adj, _enmPrintType, _enmPrintTarget));
                        }
                        else
                        {
                            Printout(ReGenCheck(_hdate, _hno, clsConfig.codeval(m_dr["PAY_TYPE"].ToString()), payinfo, tim_adj, _enmPrintType, _enmPrintTarget));
                        }
                    }
                    else
                    {
                        // ALL_IN_ONE mode prints only rows with APPTYPE "1" or "3" and PAY_TYPE
                        // PY101, and sets prtTF only after such a print.
                        if (m_dr["APPTYPE"].ToString() == "1" || m_dr["APPTYPE"].ToString() == "3")
                        {
                            if (m_dr["PAY_TYPE"].ToString() == "PY101")
                            {
                                Printout(ReGenCheck(_hdate, _hno, clsConfig.codeval(m_dr["PAY_TYPE"].ToString()), payinfo, tim_adj, _enmPrintType, _enmPrintTarget));
                                prtTF = "T";
                            }
                        }
                    }
                }
            }
            // Reached whether or not the query succeeded.
            _dt.Dispose();
        }
        /// <summary>
        /// Reprints a sale's payment slips. For any print type other than CUSTOMERRECEIPT, it skips
        /// rows that have recall_end set or a nonzero cancel_sno. It reads sale_h.tamt to sign the
        /// amounts and picks vncode per row from PAY_TYPE. INDIVISUAL mode prints each row with
        /// explicit MERCHANT or CUSTOMER targets. ALL_IN_ONE mode prints qualifying rows with
        /// target EMPTY inside the loop, then prints one final slip built from the first row
        /// through MakeFinalCheck.
        /// </summary>
        public void RePrintChecks(string _hdate, string _hno, string _sno, bool tim_adj, Models.Enum.PrintTypeEnum _enmPrintType, double remBalance, string vncode)
        {
            POPs.BILLPRINTOPT billPrintOPT;
            if (clsConfig.codevals("CF120", 6) == "1")
            {
                billPrintOPT = POPs.BILLPRINTOPT.ALL_IN_ONE;
            }
            else
            {
                billPrintOPT = POPs.BILLPRINTOPT.INDIVISUAL;
            }
            DataTable _dt = new DataTable();
            // Built the same way as the other overload, with quotes doubled in each key.
            String sql = " select * from sale_ac where hdate = '" + _hdate.Replace("'", "''") + "' and hno = '" + _hno.Replace("'", "''") + "' ";
            if (_enmPrintType != Models.Enum.PrintTypeEnum.CUSTOMERRECEIPT)
            {
                // Customer receipt reprints keep every row; the other print types drop rows with
                // recall_end set or a nonzero cancel_sno.
                sql += " and recall_end is null and cancel_sno = 0 ";
            }
            if (_sno != "")
            {
                sql = sql + " AND sno = '" + _sno.Replace("'", "''") + "' ";
            }
            if (clsDBProcess.DBSelect(sql, _dt, true, true) == 0)
            {
                // Same customer lookup as the other overload, done once per sale.
                string CustomerCode = (clsDBProcess.DBSelect("select customer_code from sale_h where hdate = '" + _hdate.Replace("'", "''") + "' and hno = '" + _hno.Replace("'", "''") + "' and customer_code !='10000000'", true));
                // The header total becomes dorgbal on every PAYINFO; a negative total flips
                // positive amounts below.
                string blance = (clsDBProcess.DBSelect("select tamt from sale_h where hdate = '" + _hdate.Replace("'", "''") + "' and hno = '" + _hno.Replace("'", "''") + "' ", true));
                foreach (DataRow m_dr in _dt.Rows)
                {
                    // A fresh PAYINFO per row keeps one row's values from carrying into the next.
                    Models.PAYINFO payinfo = new Models.PAYINFO();
                    payinfo.dorgbal = clsUtil.str2float(blance);
                    // When the sale total is negative and APPAMT is positive, dpayed is negated to
                    // match the sale's sign. Example: tamt -25.00 with APPAMT 25.00 gives -25.00,
                    // and APPAMT -25.00 stays -25.00.
                    if (payinfo.dorgbal < 0 && clsUtil.str2float(m_dr["APPAMT"].ToString()) > 0)
                    {
                        payinfo.dpayed = clsUtil.str2float(m_dr["APPAMT"].ToString()) * -1;
                    }
                    else
                    {
                        payinfo.dpayed = clsUtil.str2float(m_dr["APPAMT"].ToString());
                    }
                    payinfo.strappno = m_dr["COMPANYNO"].ToString();
                    payinfo.strTroutID = m_dr["APPNO"].ToString();
                    payinfo.strcardno = m_dr["IDSTR"].ToString();
                    payinfo.strcodeCP = m_dr["CARDCOMPANY_CODE"].ToString();
                    payinfo.strcpname = m_dr["CARDCOMPANY_NAME"].ToString();
                    payinfo.strcustomercode = CustomerCode;
                    payinfo.CustomerName = m_dr["IN_NAME"].ToString();
                    payinfo.strcardexpdate = m_dr["EXPDATE"].ToString();
                    payinfo.dpayedsvr = clsUtil.str2float(m_dr["TIP_AMT"].ToString());
                    payinfo.dCashPaid = clsUtil.str2float(m_dr["CASH_PAID"].ToString());
                    // CASH_CHANGE fills dchange here, which the other overload does not set.
                    payinfo.dchange = clsUtil.str2float(m_dr["CASH_CHANGE"].ToString());
                    payinfo.Swiped = m_dr["CARDSWIP"].ToString() == "S";
                    payinfo.MerchantID = clsConfig.codevals("CF143", 5);
                    payinfo.TerminalID = clsConfig.codevals("CF143", 3);

                    // PY103 rows take the caller's vncode and PY101 rows take the CF143 value.
                    // Every other type gets "", which skips all the vendor-specific mappings
                    // below.
                    if (m_dr["PAY_TYPE"].ToString()== "PY103")
                    {
                        payinfo.vncode = vncode;
                        
                    }
                    else if (m_dr["PAY_TYPE"].ToString() == "PY101")
                    {
                        payinfo.vncode = clsConfig.codevals("CF143", 1);
                    }
                    else
                    {
                        payinfo.vncode = "";
                    }
                    payinfo.TranType = "Completion";
                    payinfo.TranStatus = "APPROVAL";
                    payinfo.strappdate = m_dr["APPDATE"].ToString();
                    payinfo.TenderType = m_dr["FIELD4"].ToString();
                    payinfo.strappdate = m_dr["APPDATE"].ToString();
                    // For VN105 the merchant ID comes from the row's FIELD7, replacing the CF143
                    // value set above.
                    if (payinfo.vncode == "VN105")
                    {
                        payinfo.MerchantID = m_dr["FIELD7"].ToString();
                        payinfo.BatchNum = m_dr["FIELD8"].ToString();
                        payinfo.EntryMethod = m_dr["FIELD9"].ToString();
                        payinfo.AVS = m_dr["FIELD10"].ToString();
                        payinfo.CVV2 = m_dr["FIELD11"].ToString();
                    }
                    if (payinfo.vncode == "VN102")
                    {
                        payinfo.EntryMethod = m_dr["FIELD13"].ToString();
                    }
                    // For VN103, FIELD13 selects one of three layouts: CHIP reads the chip fields,
                    // SWIPED or CHIP FALLBACK/SWIPED reads the swipe fields, and any other value
                    // is treated as neither chip nor swiped.
                    if (payinfo.vncode == "VN103")
                    {
                        payinfo.EntryMethod = m_dr["FIELD13"].ToString();
                        // This match is exact and case-sensitive, while the swiped test below
                        // upper-cases first, so "swiped" reaches the swipe branch but "chip" falls
                        // to the final else.
                        if (payinfo.EntryMethod == "CHIP")
                        {
                            payinfo.Chip = true;
                            // Swiped is forced false even when CARDSWIP was "S", so a chip row
                            // never prints as swiped.
                            payinfo.Swiped = false;
                            payinfo.ApplicationLabel = m_dr["FIELD12"].ToString();
                            payinfo.AID = m_dr["FIELD11"].ToString();
                            payinfo.TVR = m_dr["FIELD20"].ToString();
                            payinfo.IAD = m_dr["FIELD18"].ToString();
                            payinfo.TSI = m_dr["FIELD19"].ToString();
                            payinfo.ARC = m_dr["FIELD16"].ToString();
                            payinfo.CVM = m_dr["FIELD17"].ToString();
                            payinfo.AuthCode = m_dr["COMPANYNO"].ToString();
                            payinfo.InvoiceNum = m_dr["FIELD10"].ToString();
                            payinfo.MerchantID = m_dr["FIELD9"].ToString();
                        }
                        else if (payinfo.EntryMethod.ToUpper() == "SWIPED" || payinfo.EntryMethod == "CHIP FALLBACK/SWIPED")
                        {
                            payinfo.Chip = false;
                            payinfo.Swiped = true;
                            payinfo.AuthCode = m_dr["COMPANYNO"].ToString();
                            // This test is case-sensitive. A lowercase "swiped" enters the branch
                            // through ToUpper but matches neither inner test, leaving InvoiceNum
                            // unset and MerchantID at the CF143 value.
                            if (payinfo.EntryMethod == "SWIPED")
                            {
                                // A non-empty FIELD19 selects the FIELD19 and FIELD20 pair;
                                // otherwise FIELD10 and FIELD9 are used.
                                if (m_dr["FIELD19"].ToString() != "")
                                {
                                    payinfo.InvoiceNum = m_dr["FIELD19"].ToString();
                                    payinfo.MerchantID = m_dr["FIELD20"].ToString();
                                }
                                else
                                {
                                    payinfo.InvoiceNum = m_dr["FIELD10"].ToString();
                                    payinfo.MerchantID = m_dr["FIELD9"].ToString();
                                }
                            }
                            // Fallback rows take the invoice from FIELD10 and the merchant ID from
                            // FIELD9.
                            if (payinfo.EntryMethod == "CHIP FALLBACK/SWIPED")
                            {
                                if (_enmPrintType == Models.Enum.PrintTypeEnum.MERCHANT)
                                {
                                    payinfo.InvoiceNum = m_dr["FIELD10"].ToString();
                                    payinfo.MerchantID = m_dr["FIELD9"].ToString();
                                }
                                else
                                {
                                    payinfo.InvoiceNum = m_dr["FIELD10"].ToString();
                                    payinfo.MerchantID = m_dr["FIELD9"].ToString();
                                }
                            }
                        }
                        else
                        {
                            // Neither chip nor swiped: the same FIELD19-first rule as SWIPED rows
                            // applies.
                            payinfo.Chip = false;
                            payinfo.Swiped = false;
                            payinfo.AuthCode = m_dr["COMPANYNO"].ToString();
                            if (m_dr["FIELD19"].ToString() != "")
                            {
                                payinfo.InvoiceNum = m_dr["FIELD19"].ToString();
                                payinfo.MerchantID = m_dr["FIELD20"].ToString();
                            }
                            else
                            {
                                payinfo.InvoiceNum = m_dr["FIELD10"].ToString();
                                payinfo.MerchantID = m_dr["FIELD9"].ToString();
                            }
                        }
                    }

                    // In INDIVISUAL mode, PY104 prints once under "INHOUSE" with target EMPTY.
                    // Every other row prints a customer copy, preceded by a merchant copy for
                    // PY101 rows with APPTYPE "1" or "2". Example: PY101 with APPTYPE "1" prints
                    // twice, merchant then customer.
                    if (billPrintOPT == BILLPRINTOPT.INDIVISUAL)
                    {
                        if (m_dr["PAY_TYPE"].ToString() == "PY104")
                        {
                            Printout(ReGenCheck(_hdate, _hno, "INHOUSE", payinfo, tim_adj, _enmPrintType, Common.OrdCommon.PrintTarget.EMPTY));
                        }
                        else
                        {
                            if (m_dr["APPTYPE"].ToString() == "1" || m_dr["APPTYPE"].ToString() == "2")
                            {
                                if (m_dr["PAY_TYPE"].ToString() == "PY101")
                                {
                                    Printout(ReGenCheck(_hdate, _hno, clsConfig.codeval(m_dr["PAY_TYPE"].ToString()), payinfo, tim_adj, _enmPrintType, Common.OrdCommon.PrintTarget.MERCHANT));
                                }
                            }

                            if (m_dr["PAY_TYPE"].ToString() == "PY101")
                            {
                                // The PY101 customer copy passes the mapped name with "1"
                                // appended, so ReGenCheck gets a different name than for the
                                // merchant copy.
                                Printout(ReGenCheck(_hdate, _hno, clsConfig.codeval(m_dr["PAY_TYPE"].ToString()) + "1", payinfo, tim_adj, _enmPrintType, Common.OrdCommon.PrintTarget.CUSTOMER));
                            }
                            else
                            {
                                Printout(ReGenCheck(_hdate, _hno, clsConfig.codeval(m_dr["PAY_TYPE"].ToString()), payinfo, tim_adj, _enmPrintType, Common.OrdCommon.PrintTarget.CUSTOMER));
                            }
                        }
                    }
                    else
                    {
                        // In ALL_IN_ONE mode the loop prints only PY101 rows with APPTYPE "1" or
                        // "2", with target EMPTY; the combined slip follows after the loop.
                        if (m_dr["APPTYPE"].ToString() == "1" || m_dr["APPTYPE"].ToString() == "2")
                        {
                            if (m_dr["PAY_TYPE"].ToString() == "PY101")
                            {
                                Printout(ReGenCheck(_hdate, _hno, clsConfig.codeval(m_dr["PAY_TYPE"].ToString()), payinfo, tim_adj, _enmPrintType, Common.OrdCommon.PrintTarget.EMPTY));
                            }
                        }
                    }
                }
                // After the loop, ALL_IN_ONE mode fills one PAYINFO from the first row only and
                // prints it through MakeFinalCheck. With no rows the PAYINFO keeps its defaults
                // and MakeFinalCheck is still called.
                if (billPrintOPT == BILLPRINTOPT.ALL_IN_ONE)
                {
                    Models.PAYINFO payinfo = new Models.PAYINFO();
                    if (_dt.Rows.Count > 0)
                    {
                        payinfo.dorgbal = clsUtil.str2float(blance);
                        // Same sign rule as in the loop, applied to the first row's APPAMT.
                        if (payinfo.dorgbal < 0 && clsUtil.str2float(_dt.Rows[0]["APPAMT"].ToString()) > 0)
                        {
                            payinfo.dpayed = clsUtil.str2float(_dt.Rows[0]["APPAMT"].ToString()) * -1;
                        }
                        else
                        {
                            payinfo.dpayed = clsUtil.str2float(_dt.Rows[0]["APPAMT"].ToString());
                        }
                        payinfo.strappno = _dt.Rows[0]["COMPANYNO"].ToString();
                        payinfo.strTroutID = _dt.Rows[0]["APPNO"].ToString();
                        payinfo.strcardno = _dt.Rows[0]["IDSTR"].ToString();
                        payinfo.strcodeCP = _dt.Rows[0]["CARDCOMPANY_CODE"].ToString();
                        payinfo.strcpname = _dt.Rows[0]["CARDCOMPANY_NAME"].ToString();
                        payinfo.strcustomercode = CustomerCode;
                        payinfo.CustomerName = _dt.Rows[0]["IN_NAME"].ToString();
                        payinfo.strcardexpdate = _dt.Rows[0]["EXPDATE"].ToString();
                        payinfo.dpayedsvr = clsUtil.str2float(_dt.Rows[0]["TIP_AMT"].ToString());
                        payinfo.dCashPaid = clsUtil.str2float(_dt.Rows[0]["CASH_PAID"].ToString());
                        payinfo.dchange = clsUtil.str2float(_dt.Rows[0]["CASH_CHANGE"].ToString());
                        payinfo.Swiped = _dt.Rows[0]["CARDSWIP"].ToString() == "S";
                        payinfo.MerchantID = clsConfig.codevals("CF143", 5);
                        payinfo.TerminalID = clsConfig.codevals("CF143", 3);
                        if (_dt.Rows[0]["PAY_TYPE"].ToString() == "PY103")
                        {
                            payinfo.vncode = vncode;

                        }
                        else if (_dt.Rows[0]["PAY_TYPE"].ToString() == "PY101")
                        {
                            payinfo.vncode = clsConfig.codevals("CF143", 1);

                        }
                        else
                        {
                            payinfo.vncode = "";
                        }
                        payinfo.TranType = "Completion";
                        payinfo.TranStatus = "APPROVAL";
                        payinfo.strappdate = _dt.Rows[0]["APPDATE"].ToString();
                        payinfo.TenderType = _dt.Rows[0]["FIELD4"].ToString();
                        payinfo.strappdate = _dt.Rows[0]["APPDATE"].ToString();

                        // Unlike the per-row loop, this VN105 branch also reads InvoiceNum from
                        // FIELD12.
                        if (payinfo.vncode == "VN105")
                        {
                            payinfo.MerchantID = _dt.Rows[0]["FIELD7"].ToString();
                            payinfo.BatchNum = _dt.Rows[0]["FIELD8"].ToString();
                            payinfo.EntryMethod = _dt.Rows[0]["FIELD9"].ToString();
                            payinfo.AVS = _dt.Rows[0]["FIELD10"].ToString();
                            payinfo.CVV2 = _dt.Rows[0]["FIELD11"].ToString();
                            payinfo.InvoiceNum = _dt.Rows[0]["FIELD12"].ToString();
                        }
                        if (payinfo.vncode == "VN102")
                        {
                            payinfo.EntryMethod = _dt.Rows[0]["FIELD13"].ToString();
                        }
                        if (payinfo.vncode == "VN103")
                        {
                            payinfo.EntryMethod = _dt.Rows[0]["FIELD13"].ToString();
                            if (payinfo.EntryMethod == "CHIP")
                            {
                                payinfo.Chip = true;
                                payinfo.Swiped = false;
                                payinfo.ApplicationLabel = _dt.Rows[0]["FIELD12"].ToString();
                                payinfo.AID = _dt.Rows[0]["FIELD11"].ToString();
                                payinfo.TVR = _dt.Rows[0]["FIELD20"].ToString();
                                payinfo.IAD = _dt.Rows[0]["FIELD18"].ToString();
                                payinfo.TSI = _dt.Rows[0]["FIELD19"].ToString();
                                payinfo.ARC = _dt.Rows[0]["FIELD16"].ToString();
                                payinfo.CVM = _dt.Rows[0]["FIELD17"].ToString();
                                payinfo.AuthCode = _dt.Rows[0]["COMPANYNO"].ToString();
                                payinfo.InvoiceNum = _dt.Rows[0]["FIELD10"].ToString();
                                payinfo.MerchantID = _dt.Rows[0]["FIELD9"].ToString();
                            }
                            else if (payinfo.EntryMethod == "SWIPED" || payinfo.EntryMethod == "CHIP FALLBACK/SWIPED")
                            {
                                payinfo.Chip = false;
                                payinfo.Swiped = true;
                                payinfo.AuthCode = _dt.Rows[0]["COMPANYNO"].ToString();
                                if (payinfo.EntryMethod == "SWIPED")
                                {
                                    if (_dt.Rows[0]["FIELD19"].ToString() != "")
                                    {
                                        payinfo.InvoiceNum = _dt.Rows[0]["FIELD19"].ToString();
                                        payinfo.MerchantID = _dt.Rows[0]["FIELD20"].ToString();
                                    }
                                    else
                                    {
                                        payinfo.InvoiceNum = _dt.Rows[0]["FIELD10"].ToString();
                                        payinfo.MerchantID = _dt.Rows[0]["FIELD9"].ToString();
                                    }
                                }
                                if (payinfo.EntryMethod == "CHIP FALLBACK/SWIPED")
                                {

                                    if (_enmPrintType == Models.Enum.PrintTypeEnum.MERCHANT)
                                    {
                                        payinfo.InvoiceNum = _dt.Rows[0]["FIELD10"].ToString();
                                        payinfo.MerchantID = _dt.Rows[0]["FIELD9"].ToString();
                                    }
                                    else
                                    {
                                        payinfo.InvoiceNum = _dt.Rows[0]["FIELD10"].ToString();
                                        payinfo.MerchantID = _dt.Rows[0]["FIELD9"].ToString();
                                    }

                                }
                            }
                            else
                            {
                                payinfo.Chip = false;
                                payinfo.Swiped = false;
                                payinfo.AuthCode = _dt.Rows[0]["COMPANYNO"].ToString();
                                if (_dt.Rows[0]["FIELD19"].ToString() != "")
                                {
                                    payinfo.InvoiceNum = _dt.Rows[0]["FIELD19"].ToString();
                                    payinfo.MerchantID = _dt.Rows[0]["FIELD20"].ToString();
                                }
                                else
                                {
                                    payinfo.InvoiceNum = _dt.Rows[0]["FIELD10"].ToString();
                                    payinfo.MerchantID = _dt.Rows[0]["FIELD9"].ToString();
                                }

                            }
                        }
                    }
                    // MakeFinalCheck fills this list, which is then printed as one unit.
                    ArrayList _alstr = new ArrayList();

                    // Receives the empty list to fill and the first-row PAYINFO; both boolean
                    // arguments are fixed at true.
                    MakeFinalCheck(_hdate, _hno, _alstr, payinfo, true, _enmPrintType, true);
                    Printout(_alstr);
                }
            }
            // Reached on every path after the query, including when DBSelect does not return 0.
            _dt.Dispose();
        }
    }
}
