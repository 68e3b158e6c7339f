// Stands in for the PayPlus payment library's data classes (request CardInfo, answer ResponseResult, enums).
namespace PayPlus
{
    public enum Tender_Type { TENDER_CREDIT }

    public enum BatchTranType { BATCHCLOSE }

    public class CardInfo
    {
        public string m_tenderType { get; set; }
        public string m_tranType { get; set; }
        public BatchTranType m_batchTranType { get; set; }
        public string MerchantNumber { get; set; }
        public string MerchantName { get; set; }
        public string MerchantSiteID { get; set; }
        public string UserID { get; set; }
        public string PIN { get; set; }
        public string IP { get; set; }
        public string Port { get; set; }
        public string ComPort { get; set; }
        public string HostName { get; set; }
        public string MacAddress { get; set; }
        public string SecureDeviceID { get; set; }
        public string TerminalID { get; set; }
        public string TerminalName { get; set; }
        public string OperationMode { get; set; }
        public string CaptureSignature { get; set; }
        public string TranDate { get; set; }
        public string ECRRefNum { get; set; }
        public string BatchNo { get; set; }
        public string BatchItemCount { get; set; }
        public string NetBatchTotal { get; set; }
        public string CreditPurchaseCount { get; set; }
        public string CreditPurchaseAmount { get; set; }
        public string CreditReturnCount { get; set; }
        public string CreditReturnAmount { get; set; }
        public string DebitPurchaseCount { get; set; }
        public string DebitPurchaseAmount { get; set; }
        public string DebitReturnCount { get; set; }
        public string DebitReturnAmount { get; set; }
    }

    public class ResponseResult
    {
        public string ResultCode { get; internal set; }
        public string ResultTxt { get; internal set; }
        public string ErrorCode { get; internal set; }
        public string ErrorName { get; internal set; }
        public string ErrorMessage { get; internal set; }
        public string ProcessTransCode { get; internal set; }
        public string ProcessTransMsg { get; internal set; }
        public string TransactionID { get; internal set; }
        public string RefNum { get; internal set; }
        public string AuthCode { get; internal set; }
        public string ApprovedAmount { get; internal set; }
        public string BatchNum { get; internal set; }
        public string Timestamp { get; internal set; }
        public string MerchantID { get; internal set; }
        public string TerminalID { get; internal set; }
        public string HostTraceNum { get; internal set; }
        public string HostCode { get; internal set; }
        public string HostResponse { get; internal set; }
        public string HostMessage { get; internal set; }
        public string ExtData { get; internal set; }
        public string ExtraData { get; internal set; }
        public string TotalItemCount { get; internal set; }
        public string TotalAmount { get; internal set; }
        public string BatchMainCount { get; internal set; }
        public string BatchMainAmount { get; internal set; }
        public string CreditCount { get; internal set; }
        public string CreditAmount { get; internal set; }
        public string DebitCount { get; internal set; }
        public string DebitAmount { get; internal set; }
        public string CCSaleCount { get; internal set; }
        public string CCSaleAmount { get; internal set; }
        public string CCRefundCount { get; internal set; }
        public string CCRefundAmount { get; internal set; }
        public string DCSaleCount { get; internal set; }
        public string DCSaleAmount { get; internal set; }
        public string DCRefundCount { get; internal set; }
        public string DCRefundAmount { get; internal set; }
        public string EBTCount { get; internal set; }
        public string EBTAmount { get; internal set; }
        public string GiftCount { get; internal set; }
        public string GiftAmount { get; internal set; }
        public string LoyaltyCount { get; internal set; }
        public string LoyaltyAmount { get; internal set; }
        public string CashCount { get; internal set; }
        public string CashAmount { get; internal set; }
        public string CHECKCount { get; internal set; }
        public string CHECKAmount { get; internal set; }
    }
}
