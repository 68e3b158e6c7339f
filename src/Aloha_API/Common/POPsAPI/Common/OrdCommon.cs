/*
 * Works out surcharge and delivery charge amounts and their taxes from configuration codes and the
 * shared transaction info in m_tinfo, and builds a print block for split check amounts.
 * GetApplySurchargeType chooses how a surcharge applies and writes the rate or amount it chose
 * into m_tinfo, which CalcChargeAndTax then reads, so for surcharges the type has to be decided
 * first. StartCalcDelivery goes through CalcDeliveryAndTax to CalcChargeAndTax, and adds the
 * delivery charge and its tax to the caller's running totals. CalcChargeAndTax also stores a
 * per-tax breakdown back on m_tinfo.
 */
using ZENMETOR.Util;
using System;
using System.Collections;
using System.Collections.Generic;
namespace POPsAPI.Common
{
	public partial class OrdCommon
    {
        /// <summary>
        /// Returns a two-element array: index 0 is the charge and index 1 is its total tax. For
        /// example, a delivery charge with AMOUNT_CHARGE and dDelCharge 3 gives [3, sum of TAX1 to
        /// TAX3 on 3].
        /// </summary>
        private double[] CalcChargeAndTax(APPLY_CHARGE _applychargeType, double _dSubTotal, CHARGE_TYPE _chargeType)
        {
            var list = new double[2];
            double num = 0.0;
            bool flag = _chargeType == CHARGE_TYPE.SURCHARGE;
            if (flag)
            {
                // For a surcharge, the AMOUNT_CHARGE bit picks the fixed dSurcharge. Otherwise
                // dSurcharge_Rate is taken, to be used as a percent.
                num = ((_applychargeType & APPLY_CHARGE.AMOUNT_CHARGE) == APPLY_CHARGE.AMOUNT_CHARGE) ? m_tinfo.dSurcharge : m_tinfo.dSurcharge_Rate;
            }
            else
            {
                // A delivery charge always starts from dDelCharge, whatever flags are passed.
                num = m_tinfo.dDelCharge;
            }
            double num2 = 0.0;
            // AMOUNT_CHARGE is tested before PERCENT_CHARGE and EXCEPT, so it wins when several
            // bits are set. If none of the three is set, the charge stays 0.
            bool flag2 = (_applychargeType & APPLY_CHARGE.AMOUNT_CHARGE) == APPLY_CHARGE.AMOUNT_CHARGE;
            if (flag2)
            {
                num2 = num;
            }
            else
            {
                bool flag3 = (_applychargeType & APPLY_CHARGE.PERCENT_CHARGE) == APPLY_CHARGE.PERCENT_CHARGE;
                if (flag3)
                {
                    // For example, a subtotal of 40 at a rate of 10 gives 4.
                    num2 = CalcPerValue(_dSubTotal, num);
                }
                else
                {
                    bool flag4 = (_applychargeType & APPLY_CHARGE.EXCEPT) == APPLY_CHARGE.EXCEPT;
                    if (flag4)
                    {
                        num2 = 0.0;
                    }
                }
            }
            list[0] = num2;
            // Each call starts a fresh list holding the keys TAX1 to TAX3. SortedList.Add throws
            // on a duplicate key, so each key is added only once here.
            var sortedList = new SortedList<string, double>();
            switch (_chargeType)
            {
                case CHARGE_TYPE.SURCHARGE:
                    // Field 5 of each tax code is the flag checked for surcharges, and field 6 the
                    // one checked for delivery charges.
                    ApplyTaxCheck(num2, "CF101", "TAX1", 5, ref sortedList);
                    ApplyTaxCheck(num2, "CF102", "TAX2", 5, ref sortedList);
                    ApplyTaxCheck(num2, "CF103", "TAX3", 5, ref sortedList);
                    // Kept on m_tinfo so the per-tax split is available after the call. Any other
                    // charge type leaves both lists alone and gives a tax of 0, since the list
                    // stays empty.
                    m_tinfo.slstSurchargeTaxs = sortedList;
                    break;
                case CHARGE_TYPE.DELIVERY_CHARGE:
                    ApplyTaxCheck(num2, "CF101", "TAX1", 6, ref sortedList);
                    ApplyTaxCheck(num2, "CF102", "TAX2", 6, ref sortedList);
                    ApplyTaxCheck(num2, "CF103", "TAX3", 6, ref sortedList);
                    m_tinfo.slstDeliveryChargeTax = sortedList;
                    break;
            }
            list[1] = CalcTax(num2, sortedList);
            return list;
        }
        /// <summary>
        /// The total comes only from the list values; _dValue does not enter it.
        /// </summary>
        private double CalcTax(double _dValue, SortedList<string, double> _slstTaxValue)
        {
            double num = 0.0;
            foreach (double num2 in _slstTaxValue.Values)
            {
                num += num2;
            }
            return num;
        }
        private void ApplyTaxCheck(double _dValue, string _strFullCode, string _strTaxKey, int _intFieldIndex, ref SortedList<string, double> slstTax)
        {
            // A tax applies only when the flag field is neither empty nor "0". Its rate is read
            // from field 2 of the same code, e.g. a charge of 3.00 at rate "10" adds 0.30.
            var flag = clsConfig.codevals(_strFullCode, _intFieldIndex) != "" && clsConfig.codevals(_strFullCode, _intFieldIndex) != "0";
            if (flag)
            {
                // Every key gets an entry either way, so the breakdown always lists TAX1 to TAX3.
                slstTax.Add(_strTaxKey, CalcPerValue(_dValue, clsUtil.str2float(clsConfig.codevals(_strFullCode, 2))));
            }
            else
            {
                slstTax.Add(_strTaxKey, 0.0);
            }
        }
        private double CalcPerValue(double _dValue, double _dPer)
        {
            // Treats _dPer as a percent: 200 at 5 gives 10.
            return _dValue * (_dPer / 100.0);
        }
        /// <summary>
        /// Decides how a surcharge is applied and, for the percent and amount cases it finds,
        /// writes the rate or amount into m_tinfo. Without setting "1" in field 4 of CF118 the
        /// result is NONE_CHARGE.
        /// </summary>
        private APPLY_CHARGE GetApplySurchargeType(double tPrice)
        {
            var aPPLY_CHARGE = APPLY_CHARGE.NONE_CHARGE;
            var flag = clsConfig.codevals("CF118", 4) != "1";
            APPLY_CHARGE result;
            if (flag)
            {
                result = aPPLY_CHARGE;
            }
            else
            {
                // A surcharge basis code on m_tinfo takes precedence over the order-type defaults
                // below.
                bool flag2 = !string.IsNullOrEmpty(m_tinfo.strSurcharge_Rate_Bas) && !string.IsNullOrEmpty(m_tinfo.strSurcharge_Rate_Bas.Trim());
                if (flag2)
                {
                    // "T1000" keeps the dSurcharge already on m_tinfo as a manual amount and sets
                    // no value.
                    bool flag3 = m_tinfo.strSurcharge_Rate_Bas.Equals("T1000");
                    if (flag3)
                    {
                        aPPLY_CHARGE = (APPLY_CHARGE.AMOUNT_CHARGE | APPLY_CHARGE.MANUAL);
                    }
                    else
                    {
                        // Field 1 of the basis code, a rate, is preferred over field 2, an amount.
                        // If both are empty there is no surcharge.
                        string num = clsConfig.codevals(m_tinfo.strSurcharge_Rate_Bas, 1);
                        string text = clsConfig.codevals(m_tinfo.strSurcharge_Rate_Bas, 2);
                        bool flag4 = !string.IsNullOrEmpty(num);
                        if (flag4)
                        {
                            m_tinfo.dSurcharge_Rate = clsUtil.str2float(num);
                            aPPLY_CHARGE = (APPLY_CHARGE.PERCENT_CHARGE | APPLY_CHARGE.MANUAL);
                        }
                        else
                        {
                            bool flag5 = !string.IsNullOrEmpty(text);
                            if (flag5)
                            {
                                m_tinfo.dSurcharge = clsUtil.str2float(text);
                                aPPLY_CHARGE = (APPLY_CHARGE.AMOUNT_CHARGE | APPLY_CHARGE.MANUAL);
                            }
                            else
                            {
                                aPPLY_CHARGE = APPLY_CHARGE.NONE_CHARGE;
                            }
                        }
                    }
                }
                else
                {
                    string text2 = string.Empty;
                    // This reads the class member m_takeProcess. Values other than DINEIN, TAKEOUT
                    // and DELIVERY, or null, leave the code empty, and the result stays
                    // NONE_CHARGE.
                    string text3 = m_takeProcess;
                    if (text3 != null)
                    {
                        if (!(text3 == "DINEIN"))
                        {
                            if (!(text3 == "TAKEOUT"))
                            {
                                if (text3 == "DELIVERY")
                                {
                                    text2 = "CF114";
                                }
                            }
                            else
                            {
                                text2 = "CF112";
                            }
                        }
                        else
                        {
                            text2 = "CF111";
                        }
                    }
                    bool flag6 = !string.IsNullOrEmpty(text2);
                    if (flag6)
                    {
                        // Field 13 is a price limit, and 0 means no limit. The surcharge settings
                        // apply only while tPrice is at or below it.
                        double num2 = clsUtil.str2float(clsConfig.codevals(text2, 13));
                        bool flag7 = num2 == 0.0 || num2 >= tPrice;
                        if (flag7)
                        {
                            // Field 15 names another code whose field 1 holds the rate; it is
                            // preferred over the fixed amount in field 14.
                            string text4 = clsConfig.codevals(text2, 15);
                            string text5 = clsConfig.codevals(text2, 14);
                            bool flag8 = !string.IsNullOrEmpty(text4);
                            if (flag8)
                            {
                                try
                                {
                                    m_tinfo.dSurcharge_Rate = clsUtil.str2float(clsConfig.codevals(text4, 1));
                                    // The other value is zeroed so only one basis is left set on
                                    // m_tinfo.
                                    m_tinfo.dSurcharge = 0.0;
                                    aPPLY_CHARGE = ((m_tinfo.dSurcharge_Rate <= 0.0) ? APPLY_CHARGE.NONE_CHARGE : (APPLY_CHARGE.PERCENT_CHARGE | APPLY_CHARGE.AUTO));
                                }
                                catch (Exception)
                                {
                                    // If reading or converting the configuration throws, the
                                    // result falls back to no surcharge.
                                    aPPLY_CHARGE = APPLY_CHARGE.NONE_CHARGE;
                                }
                            }
                            else
                            {
                                bool flag9 = !string.IsNullOrEmpty(text5);
                                if (flag9)
                                {
                                    try
                                    {
                                        m_tinfo.dSurcharge = clsUtil.str2float(text5);
                                        m_tinfo.dSurcharge_Rate = 0.0;
                                        aPPLY_CHARGE = ((m_tinfo.dSurcharge <= 0.0) ? APPLY_CHARGE.NONE_CHARGE : (APPLY_CHARGE.AMOUNT_CHARGE | APPLY_CHARGE.AUTO));
                                    }
                                    catch (Exception)
                                    {
                                        aPPLY_CHARGE = APPLY_CHARGE.NONE_CHARGE;
                                    }
                                }
                                else
                                {
                                    aPPLY_CHARGE = APPLY_CHARGE.NONE_CHARGE;
                                }
                            }
                        }
                        else
                        {
                            // The price is above a nonzero limit, e.g. limit 50 and price 60. AUTO
                            // | EXCEPT without AMOUNT_CHARGE makes CalcChargeAndTax give a charge
                            // of 0.
                            aPPLY_CHARGE = (APPLY_CHARGE.AUTO | APPLY_CHARGE.EXCEPT);
                        }
                    }
                }
                result = aPPLY_CHARGE;
            }
            return result;
        }

        /// <summary>
        /// 계산하기 직전, 반드시 tPrice에 결과 값을 구하는 로직이 있어야 합니다.
        /// </summary>
		public void StartCalcDelivery(ref double tprice, ref double alltax, string m_takeProcess = "")
        {
            // Nothing is added when tprice is zero or negative.
            bool flag = tprice <= 0.0;
            if (!flag)
            {
                // The parameter hides the class member of the same name. With the default "" no
                // delivery charge is added.
                bool flag2 = !m_takeProcess.Equals("DELIVERY");
                if (!flag2)
                {
                    var array = CalcDeliveryAndTax(tprice);
                    // Both values pass through clsConfig.clacformatapply_price with code "110"
                    // before they are stored and added.
                    m_tinfo.dDelCharge = clsConfig.clacformatapply_price("110", array[0]);
                    m_tinfo.dDelChargeTax = clsConfig.clacformatapply_price("110", array[1]);
                    // Both running totals are updated through ref, so the caller's values change.
                    tprice += m_tinfo.dDelCharge;
                    alltax += m_tinfo.dDelChargeTax;
                }
            }
        }
        /// <summary>
        /// Returns [delivery charge, delivery tax] from CalcChargeAndTax with AMOUNT_CHARGE, so
        /// tPrice does not affect the amount, only whether a lookup runs.
        /// </summary>
        private double[] CalcDeliveryAndTax(double tPrice)
        {
            bool flag = !string.IsNullOrEmpty(clsConfig.codevals("CF114", 13));
            if (flag)
            {
                // A charge is looked up only when CF114 field 13 is set and tPrice is below it.
                // Otherwise the dDelCharge already on m_tinfo is used.
                bool flag2 = tPrice < clsUtil.str2float(clsConfig.codevals("CF114", 13));
                if (flag2)
                {
                    // The lookup is skipped for a check opened by selection or when there is no
                    // EmpCode. dDelCharge then keeps its current value.
                    bool flag3 = !m_tinfo.IsFromSelCheck && !string.IsNullOrEmpty(m_tinfo.EmpCode);
                    if (flag3)
                    {
                        // Takes the delivery charge of the zip code stored for the customer whose
                        // code is EmpCode, with single quotes doubled in the SQL literal.
                        string sSQL = "SELECT DELIVERY_EMPCHARGE FROM ZIP WHERE ZIP_CODE = (SELECT DELZIP_CODE     \t\t\t     FROM CUSTOMER_CRM \t     \t\t\t WHERE CUSTOMER_CODE = '" + m_tinfo.EmpCode.Replace("'", "''") + "') ";
                        m_tinfo.dDelCharge = clsUtil.str2float(clsDBProcess.DBSelect(sSQL, true));
                    }
                    // The returned array is not used. The call still refreshes
                    // slstDeliveryChargeTax, which the next line computes again.
                    CalcChargeAndTax(APPLY_CHARGE.AMOUNT_CHARGE, tPrice, CHARGE_TYPE.DELIVERY_CHARGE);
                }
            }
            return CalcChargeAndTax(APPLY_CHARGE.AMOUNT_CHARGE, tPrice, CHARGE_TYPE.DELIVERY_CHARGE);
        }
        /// <summary>
        /// Appends printer commands to _al: a "CHECK" marker, the check number in font 2, then the
        /// split lines centred between two separator lines, ending with a line feed and a cut.
        /// </summary>
        public void Print_SplitAmt(string check_num, ArrayList alSplit, ArrayList _al)
        {
            _al.Add("CHECK");
            _al.Add("PRTF(FONT,2)");
            // The check number is masked and aligned within half of PRTMAXWITH.
            _al.Add(aligndouble("Check# " + MaskCheckNo(check_num), "", PRTMAXWITH / 2));
            _al.Add("PRTF(FONT,0)");
            _al.Add("PRTF(BOLD1,0)");
            _al.Add(line);
            _al.Add("PRTF(ALIGN,C)");
            // Split entries are added as they are, in list order, under the centre-align command.
            foreach (object obj in alSplit)
            {
                _al.Add(obj);
            }
            _al.Add(line);
            _al.Add("PRTF(LINEFEED,5)");
            _al.Add("PRTF(CUT,F)");
        }
    }
}
