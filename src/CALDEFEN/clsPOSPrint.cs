using PrintXP.POSPrinter;

namespace CALDEFEN
{
    // 공유 프린터 (\\server\printer) 로 raw 데이터를 보내는 프린터; 쓰기는 LPT 와 같다
    public class clsPOSPrint : LPTPOSPrinter
    {
        // CDP/CDPUSB = 고객 표시기 (자르기/줄바꿈 없음), SLIP = 전체 폭 용지
        public enum PRINTTYPE { NORMAL, LPT, USB, CDP, CDPUSB, IR, RCP, SLIP }

        public clsPOSPrint(string port, PRINTTYPE printType, string language) : base(port, printType, language) { }
    }
}
