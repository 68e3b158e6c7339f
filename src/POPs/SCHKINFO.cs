namespace POPs
{
    // 결제(정산)할 계산서 하나: SalesRepository.InsertFinalPay / InsertCashPayment
    public class SCHKINFO
    {
        public string tab_code { get; set; }
        public string saledate { get; set; }
        public string check_num { get; set; }
        public string customercode { get; set; }
        public string regempcode { get; set; }
        public string pagerNo { get; set; }
    }

    // 영수증 출력 방식(CF120/6): 1 이면 한 장에 모두(LARGE = ALL_IN_ONE), 아니면 결제별(SMALL = INDIVISUAL)
    public enum BILLPRINTOPT
    {
        SMALL = 0,
        LARGE = 1,
        INDIVISUAL = SMALL,
        ALL_IN_ONE = LARGE
    }

    public enum SettleType
    {
        ORDER
    }
}
