using SMSGateway;

namespace POPsAPI.Senders
{
    public static class SMSSender
    {
        // senderNumber: 발신 번호 (SR102 2), senderName: 발신자 이름 (매장명)
        public static void SendSMS(string senderNumber, string phone, string senderName, string message)
        {
            SmsGatewayClient.Send(senderNumber, senderName, phone, message);
        }
    }
}
