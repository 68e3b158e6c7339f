// Stands in for the card processors' hosts behind the PayPlus payment library (Elavon, Precidia, PAX POSLink,
// Datacap, MerchantWarehouse). Billing services are not rebuilt: every host declines / does not settle unless a
// test calls PaymentHost.SetApproval(true). Approved batch totals are computed from the CardInfo the caller sent.
using System.Globalization;
using System.Threading;

namespace PayPlus
{
    public static class PaymentHost
    {
        static volatile bool approves;
        static int reference;

        // 테스트 전용: 호스트가 승인/정산하게 한다 (설정이나 제품 코드에서는 호출하지 않음)
        public static void SetApproval(bool approve)
        {
            approves = approve;
        }

        internal static bool Approves { get { return approves; } }

        internal static string NextReference()
        {
            return Interlocked.Increment(ref reference).ToString("D6");
        }

        internal static int Count(string value)
        {
            int n;
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? n : 0;
        }

        internal static decimal Amount(string value)
        {
            decimal d;
            return decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out d) ? d : 0m;
        }

        internal static string Money(decimal value)
        {
            return value.ToString("0.00", CultureInfo.InvariantCulture);
        }

        internal static ResponseResult Declined(string code, string text)
        {
            return new ResponseResult { ResultCode = code, ResultTxt = text, ErrorMessage = text, ProcessTransCode = "OK", ProcessTransMsg = text };
        }

        // 정산 응답: 건수/금액은 CardInfo 의 매입/반품 건수·금액에서 계산
        internal static ResponseResult Settled(CardInfo card, string code, string text)
        {
            int cc = Count(card.CreditPurchaseCount), cr = Count(card.CreditReturnCount);
            int dc = Count(card.DebitPurchaseCount), dr = Count(card.DebitReturnCount);
            decimal ca = Amount(card.CreditPurchaseAmount), cra = Amount(card.CreditReturnAmount);
            decimal da = Amount(card.DebitPurchaseAmount), dra = Amount(card.DebitReturnAmount);
            string count = (cc + cr + dc + dr).ToString(CultureInfo.InvariantCulture);
            string net = Money(ca - cra + da - dra);
            string reference = NextReference();
            return new ResponseResult
            {
                ResultCode = code, ResultTxt = text, ErrorMessage = "", ProcessTransCode = "OK", ProcessTransMsg = text,
                TransactionID = reference, RefNum = reference, AuthCode = reference, BatchNum = card.BatchNo ?? reference,
                HostTraceNum = reference, HostCode = code, HostResponse = text, HostMessage = text, ExtData = "", ExtraData = "",
                Timestamp = card.TranDate ?? System.DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture),
                MerchantID = card.MerchantNumber, TerminalID = card.TerminalID,
                TotalItemCount = count, TotalAmount = net, BatchMainCount = count, BatchMainAmount = net, ApprovedAmount = net,
                CreditCount = (cc + cr).ToString(CultureInfo.InvariantCulture), CreditAmount = Money(ca - cra),
                DebitCount = (dc + dr).ToString(CultureInfo.InvariantCulture), DebitAmount = Money(da - dra),
                CCSaleCount = cc.ToString(CultureInfo.InvariantCulture), CCSaleAmount = Money(ca),
                CCRefundCount = cr.ToString(CultureInfo.InvariantCulture), CCRefundAmount = Money(cra),
                DCSaleCount = dc.ToString(CultureInfo.InvariantCulture), DCSaleAmount = Money(da),
                DCRefundCount = dr.ToString(CultureInfo.InvariantCulture), DCRefundAmount = Money(dra),
                EBTCount = "0", EBTAmount = Money(0m), GiftCount = "0", GiftAmount = Money(0m), LoyaltyCount = "0", LoyaltyAmount = Money(0m),
                CashCount = "0", CashAmount = Money(0m), CHECKCount = "0", CHECKAmount = Money(0m)
            };
        }
    }
}
