/*
 * Mutable state of one open table or check. It holds identity strings, customer and pager details,
 * money totals and the discount, surcharge and delivery-charge figures. It also carries point and
 * gift card data.
 */
using System.Collections.Generic;

namespace POPs
{
    // 현재 테이블(계산서)의 금액·할인·부가요금 정보. OrdCommon.settinfo/gettinfo 로 주고받는다
    public class TABLEINFO
    {
        public string tablecode { get; set; }
        public string tablename { get; set; }
        public string saledate { get; set; }
        public string check_num { get; set; }
        public string strprocess { get; set; }
        /// <summary>
        /// numguest is a string, so a guest count must be parsed before use.
        /// </summary>
        public string numguest { get; set; }
        public string branch { get; set; }
        public bool IsFromSelCheck { get; set; }

        public string EmpCode { get; set; }
        public string EmpName { get; set; }
        public string CustomerName { get; set; }
        public string CustomerPhone { get; set; }
        public string CustomerEmail { get; set; }
        public string CarNumber { get; set; }
        public string PagerNo { get; set; }
        public string TablePagerNo { get; set; }
        public string TablePagerLabel { get; set; }
        public string Copoun { get; set; }
        public string DiscountBy { get; set; }

        /// <summary>
        /// All amounts start at 0 and nothing here recomputes them; setting SubTotal does not
        /// change Tax or TotalAmount.
        /// </summary>
        public double SubTotal { get; set; }
        public double Tax { get; set; }
        public double TotalAmount { get; set; }
        public double TipAmt { get; set; }

        /// <summary>
        /// dc_ratebas is a string kept beside the numeric discount fields.
        /// </summary>
        public double dcrate { get; set; }
        public double dcprice { get; set; }
        public double dccdprice { get; set; }
        public double dcall { get; set; }
        public string dc_ratebas { get; set; }

        public double dSurcharge { get; set; }
        public double dSurcharge_Rate { get; set; }
        public double dSurcharge_Tax { get; set; }
        public string strSurcharge_Rate_Bas { get; set; }
        // 부가요금 세금 계산(CalcChargeAndTax) 전에는 null: OrderRepository 는 null 이면 세금 0 으로 저장한다
        public SortedList<string, double> slstSurchargeTaxs { get; set; }
        public double dDelCharge { get; set; }
        public double dDelChargeTax { get; set; }
        /// <summary>
        /// Like slstSurchargeTaxs, this list is null until it is assigned; SortedList keeps its
        /// entries ordered by key.
        /// </summary>
        public SortedList<string, double> slstDeliveryChargeTax { get; set; }

        public string PointCustCode { get; set; }
        public double RemainPoint { get; set; }
        public string GiftCardNo { get; set; }
        public bool GiftSaletype { get; set; }
        public double GiftReAMT { get; set; }
        public double GiftBalance { get; set; }
    }
}
