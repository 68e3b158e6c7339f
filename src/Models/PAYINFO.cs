/*
 * One payment's data in three groups: terminal response fields kept as strings, card and approval
 * details with the str prefix, and amounts as doubles with the d prefix.
 */
namespace Models
{
    // 결제 정보: 결제 화면/카드사 응답이 채우고 영수증과 매출 저장이 읽는다
    public class PAYINFO
    {
        public string vncode { get; set; }
        public string TenderType { get; set; }
        public string TranType { get; set; }
        public string TranStatus { get; set; }
        public string EntryMethod { get; set; }
        public bool Swiped { get; set; }
        public bool Chip { get; set; }
        public string CustomerName { get; set; }
        public string MerchantID { get; set; }
        public string TerminalID { get; set; }
        public string InvoiceNum { get; set; }
        public string BatchNum { get; set; }
        public string AuthCode { get; set; }
        /// <summary>
        /// ApprovedAmount and Cashback are kept as received text, separate from the numeric dpayed
        /// and dCashback below.
        /// </summary>
        public string ApprovedAmount { get; set; }
        public string Cashback { get; set; }
        public string Gratuity { get; set; }
        public string RefundReason { get; set; }
        public string AVS { get; set; }
        public string CVV2 { get; set; }
        public string CVM { get; set; }
        public string AID { get; set; }
        public string ARC { get; set; }
        public string IAD { get; set; }
        public string TSI { get; set; }
        public string TVR { get; set; }
        public string ApplicationLabel { get; set; }

        public string strTroutID { get; set; }
        public string strappdate { get; set; }
        public string strappno { get; set; }
        public string strcardno { get; set; }
        public string strcardname { get; set; }
        public string strcardexpdate { get; set; }
        public string strcodeCP { get; set; }
        public string strcpname { get; set; }
        public string strcompanyno { get; set; }
        public string strcustomercode { get; set; }

        /// <summary>
        /// The example program sets dorgbal and dpayed to the same total for an exact cash payment;
        /// every amount left unset is 0.
        /// </summary>
        public double dorgbal { get; set; }
        public double dpayed { get; set; }
        public double dpayedsvr { get; set; }
        public double dpayedvat { get; set; }
        /// <summary>
        /// dchange, dafterbal, shortage and cashover are not derived here; whatever fills the
        /// object must set them itself.
        /// </summary>
        public double dchange { get; set; }
        public double dafterbal { get; set; }
        public double dCashPaid { get; set; }
        public double dCashback { get; set; }
        public double shortage { get; set; }
        public double cashover { get; set; }
    }
}
