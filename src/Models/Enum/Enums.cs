namespace Models.Enum
{
    // 영수증 종류. 한 호출값이 같은 영수증의 두 구현으로 그대로 넘어간다:
    // OrdCommon.MakeFinalCheck 는 프린터 종류에 따라 Direct_MakeFinalCheck(드라이버: animalReceipt/plzRecieve/chargedInfo/refund)
    // 또는 MakeFinalCheck(직접 출력: Receipt/TipAdjust/Void/Refund) 로, RePrintChecks 는 설정(CF120/6)에 따라
    // Direct_MakeEachCheck(PRINT_SALE/PRINT_CANCEL/PRINT_NOSHOW/PRINT_REFUND) 와 MakeFinalCheck 로 보낸다.
    // 같은 자리의 이름은 같은 제목 메시지(1443/6047/5373·6048/원거래일 6259)를 찍으므로 같은 값이다.
    // 직접 출력 쌍둥이의 CHECK_PRINT/TIP_ADJUST/VOID/REFUND 는 "Receipt"/"Tip Adjust"/"Voided"/"Refund" 를 똑같이 찍는다.
    public enum PrintTypeEnum
    {
        PAYONLY = 1,    // 일반영수증
        CUSTOMER = 2,   // 고객용 영수증
        REFUND = 3,     // 환불 영수증
        REPRINT = 4,    // 재발행
        Receipt = 5,
        TipAdjust = 6,
        Void = 7,
        Refund = REFUND,
        refund = REFUND,
        PRINT_REFUND = REFUND,
        CHECK_PRINT = Receipt,
        animalReceipt = Receipt,
        PRINT_SALE = Receipt,
        TIP_ADJUST = TipAdjust,
        plzRecieve = TipAdjust,
        PRINT_CANCEL = TipAdjust,
        VOID = Void,
        chargedInfo = Void,
        PRINT_NOSHOW = Void,
        RePrint_Receipt = 8,
        RePrint_Refund = 9,
        Exchange = 10,
        NoSaleCredit = 11,
        MERCHANT = 12,
        MERCHANTNCUSTOMER = 13,
        CUSTOMERRECEIPT = 14,
        TOCHECK = 15,
        Orders = 16
    }

    // ORDER_H.SOURCE_TYPE. Window(콜센터 창구, BRANCH_CODE 기록) = 1 은 리포트의 SOURCE_TYPE = 1 조건과 같다.
    // 콜센터가 지점으로 보내는 주문(ORD_SENDER: Order)은 지점 주방표에 "(Call Center)" 로 찍히는 CALLCENTER 와 같은 값이다.
    public enum SourceTypeEnum
    {
        POS = 0,
        Window = 1,
        CALLCENTER = 2,
        Order = CALLCENTER,
        POPS_CLOUD = 3,
        POPSW_PLUS_WEB = 4,
        CONTACTLE_FRANCE_WEB = 5,
        MYPOPS_MOBILE = 6,
        POPSMARKETPLACE = 7,
        Zenmetor = 8
    }

    // POS.POSTYPE
    public enum PosTypeEnum
    {
        Mobile = 1,
        Kitchen = 2,
        Waitlist = 3
    }

    public enum ClientActiveEnum
    {
        Inactive,
        Active,
        Expired
    }

    // ORDER_RECEIVED.STATUS. 콜센터가 ORD_SENDER.StatusEnum 으로 받으므로 번호를 맞춘다 (Rejected, Complated, NotFound)
    public enum OrderSenderStatusEnum
    {
        Error = 2,
        OrderConfirmLocal = 4,
        OrderNotExist = 5
    }

    // ORDER_RECEIVED.STATUS; 상태가 없으면 Unknown
    public enum OrderStatusEnum
    {
        Unknown = -1
    }

    public enum PrintSizeEnum
    {
        Default,
        Option0,
        Option1,
        Option2
    }
}
