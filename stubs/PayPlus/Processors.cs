// Stands in for the PayPlus processor classes (ProcessElavon, ProcessPrecidia, ProcessPOSLink, ProcessDatacap,
// ProcessMerchantWarehouse). They answer declined / not settled unless a test called PaymentHost.SetApproval(true).
using System.Xml.Linq;

namespace PayPlus
{
    public class ProcessElavon
    {
        public ResponseResult ProcessTransaction(CardInfo card)
        {
            return PaymentHost.Approves ? PaymentHost.Settled(card, "0", "SCHEDULED FOR SETTLEMENT") : PaymentHost.Declined("1", "SETTLEMENT DECLINED");
        }
    }

    public class ProcessPrecidia
    {
        public ResponseResult ProcessTransaction(CardInfo card)
        {
            return PaymentHost.Approves ? PaymentHost.Settled(card, "APPROVED", "BATCH CLOSED") : PaymentHost.Declined("DECLINED", "BATCH NOT CLOSED");
        }
    }

    public class ProcessMerchantWarehouse
    {
        public ResponseResult ProcessTransaction(CardInfo card)
        {
            if (!PaymentHost.Approves) return PaymentHost.Declined("FAILED", "Settlement declined by host");
            ResponseResult rsp = PaymentHost.Settled(card, "SUCCESS", "SUCCESS");
            rsp.BatchNum = rsp.TotalItemCount; // MerchantWarehouse 는 거래 건수를 돌려준다
            return rsp;
        }
    }

    public class ProcessPOSLink
    {
        static string host, mode, comPort;
        CardInfo batch;

        // 타임아웃/레인 ID 는 실제 단말 통신에만 쓰인다
        public static void SetCommunication(string hostIP, string timeOut, string commMode, string port, string lane)
        {
            host = hostIP; mode = commMode; comPort = port;
        }

        public void ProcessBatch(CardInfo card)
        {
            batch = card;
        }

        public ResponseResult SettleCredit()
        {
            if (string.IsNullOrEmpty(mode) || (string.IsNullOrEmpty(host) && string.IsNullOrEmpty(comPort)))
                return new ResponseResult { ProcessTransCode = "ERROR", ProcessTransMsg = "Communication setting is missing" };
            if (batch == null || batch.m_batchTranType != BatchTranType.BATCHCLOSE)
                return new ResponseResult { ProcessTransCode = "ERROR", ProcessTransMsg = "No batch request" };
            return new ResponseResult { ProcessTransCode = "OK", ProcessTransMsg = "OK" };
        }

        public ResponseResult GetBatchResponse()
        {
            if (batch == null) return null;
            return PaymentHost.Approves ? PaymentHost.Settled(batch, "000000", "OK") : PaymentHost.Declined("000100", "DECLINE");
        }
    }

    // Datacap 는 XML (RStream) 문자열로 응답한다
    public class ProcessDatacap
    {
        public string GetBatchSummary(CardInfo card)
        {
            if (!PaymentHost.Approves) return Reply("Declined", "BATCH SUMMARY DECLINED", null);
            ResponseResult r = PaymentHost.Settled(card, "000000", "OK");
            return Reply("Success", "OK", new XElement("BatchSummary",
                new XElement("OperatorID", card.ECRRefNum), new XElement("BatchNo", r.BatchNum),
                new XElement("BatchItemCount", r.TotalItemCount), new XElement("NetBatchTotal", r.TotalAmount),
                new XElement("CreditPurchaseCount", r.CCSaleCount), new XElement("CreditPurchaseAmount", r.CCSaleAmount),
                new XElement("CreditReturnCount", r.CCRefundCount), new XElement("CreditReturnAmount", r.CCRefundAmount),
                new XElement("DebitPurchaseCount", r.DCSaleCount), new XElement("DebitPurchaseAmount", r.DCSaleAmount),
                new XElement("DebitReturnCount", r.DCRefundCount), new XElement("DebitReturnAmount", r.DCRefundAmount)));
        }

        public string CloseBatch(CardInfo card)
        {
            if (!PaymentHost.Approves) return Reply("Declined", "BATCH CLOSE DECLINED", null);
            ResponseResult r = PaymentHost.Settled(card, "000000", "OK");
            return Reply("Success", "BATCH CLOSED", new XElement("BatchClose", new XElement("BatchNo", r.BatchNum),
                new XElement("BatchItemCount", r.TotalItemCount), new XElement("NetBatchTotal", r.TotalAmount)));
        }

        static string Reply(string status, string text, XElement body)
        {
            return new XElement("RStream", new XElement("CmdResponse", new XElement("ResponseOrigin", "Processor"),
                new XElement("CmdStatus", status), new XElement("TextResponse", text)), body).ToString();
        }
    }
}
