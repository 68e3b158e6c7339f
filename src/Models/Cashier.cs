/*
 * Two shapes of a cashier close-out: Cash_Out_Data carries display strings for a screen, and
 * CashierOutReport_N carries numeric amounts and counts for a report.
 */
namespace Models
{
    // 캐셔 마감 화면 값(표시용 문자열). CashierRepository.CashierOut 이 ref 로 받아 채운다
    public struct Cash_Out_Data
    {
        /// <summary>
        /// Because Cash_Out_Data is a struct, a method must receive it by ref for the caller to see
        /// the values it fills in; a plain argument would be a copy.
        /// </summary>
        public string CashBoxName { get; set; }
        /// <summary>
        /// Every member is a string, so amounts and counts arrive already formatted and must be
        /// parsed before any arithmetic.
        /// </summary>
        public string TotalAmt { get; set; }
        public string PosCash { get; set; }
        public string CashInAmt { get; set; }
        public string Cash { get; set; }
        /// <summary>
        /// The count members are spelled unevenly (Cash_count against Card_Count and the rest), and
        /// code that sets or reads them by name must use the exact spelling.
        /// </summary>
        public string Cash_count { get; set; }
        public string Card { get; set; }
        public string Card_Count { get; set; }
        public string Check { get; set; }
        public string Check_Count { get; set; }
        public string Coupon { get; set; }
        public string Coupon_Count { get; set; }
        public string Misu { get; set; }
        public string Misu_Count { get; set; }
        public string Point { get; set; }
        public string Point_Count { get; set; }
        public string Samt { get; set; }
        public string Person { get; set; }
        public string TableCnt { get; set; }
        public string DC_Amt { get; set; }
        public string Tip_Amt { get; set; }
        public string Scount { get; set; }
        public string Trate { get; set; }
        public string PayIn { get; set; }
        public string PayOut { get; set; }
        public string Diffamt { get; set; }
    }

    // 캐셔 마감 리포트 (ReportsRepository.MakeCashierOutReportData / CashierRepository.MakeReportsData)
    public class CashierOutReport_N
    {
        /// <summary>
        /// Unset string members stay null, and unset double members stay 0.
        /// </summary>
        public string CashierIn { get; set; }
        public string CashierOut { get; set; }

        /// <summary>
        /// cashinamt and CashInAmt differ only in case and are two separate properties in C#; a
        /// value written to one is not seen through the other.
        /// </summary>
        public double cashinamt { get; set; }
        public double CashInAmt { get; set; }
        public double CashOutAmt { get; set; }
        public double CashTotal { get; set; }
        public double CashPayIn { get; set; }
        public double CashPayOut { get; set; }
        public double CashRegister { get; set; }
        public double CashDifAmt { get; set; }
        public double CashDelShort { get; set; }
        public double CashCollections { get; set; }
        public double CharityAmt { get; set; }
        public double Pre_CharityAmt { get; set; }

        /// <summary>
        /// SalesTotal here and saletotal below are likewise two separate properties.
        /// </summary>
        public double SalesTotal { get; set; }
        public double itemTotal { get; set; }
        public double itemDC { get; set; }
        public double tax1 { get; set; }
        public double tax2 { get; set; }
        public double tax3 { get; set; }
        public double discount { get; set; }
        public double surcharge { get; set; }
        public double delcharge { get; set; }
        public double tip { get; set; }
        public double tip_adj { get; set; }

        public double saletotal { get; set; }
        public double abctotal { get; set; }
        public double etotal { get; set; }
        public double salecash { get; set; }
        /// <summary>
        /// Counts such as salecashcnt are doubles like the amounts they sit beside.
        /// </summary>
        public double salecashcnt { get; set; }
        public double salecard { get; set; }
        public double salecardcnt { get; set; }
        public double salecheck { get; set; }
        public double salecheckcnt { get; set; }
        public double salegift { get; set; }
        public double salegiftcnt { get; set; }
        public double salehouse { get; set; }
        public double salehousecnt { get; set; }
        public double salepoint { get; set; }
        public double salepointcnt { get; set; }

        /// <summary>
        /// The pre_ members repeat the names of the block above with a pre_ prefix; nothing in this
        /// class links the two blocks.
        /// </summary>
        public double pre_saletotal { get; set; }
        public double pre_abctotal { get; set; }
        public double pre_salecash { get; set; }
        public double pre_salecashcnt { get; set; }
        public double pre_salecard { get; set; }
        public double pre_salecardcnt { get; set; }
        public double pre_salecheck { get; set; }
        public double pre_salecheckcnt { get; set; }
        public double pre_salegift { get; set; }
        public double pre_salegiftcnt { get; set; }
        public double pre_salehouse { get; set; }
        public double pre_salehousecnt { get; set; }
        public double pre_salepoint { get; set; }
        public double pre_salepointcnt { get; set; }

        public double pending { get; set; }
        public double pendingcnt { get; set; }
        public double tpaidtotal { get; set; }
        public double trefundtotal { get; set; }
        public double tvoidtotal { get; set; }
        public double thousetotal { get; set; }

        /// <summary>
        /// giftAct and giftAdd each pair an amount with a cnt member, the same pattern as the house
        /// block below.
        /// </summary>
        public double giftAct { get; set; }
        public double giftActcnt { get; set; }
        public double giftAdd { get; set; }
        public double giftAddcnt { get; set; }

        public double housecash { get; set; }
        public double housecashcnt { get; set; }
        public double housecard { get; set; }
        public double housecardcnt { get; set; }
        public double housecheck { get; set; }
        public double housecheckcnt { get; set; }
    }
}
