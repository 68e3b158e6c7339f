namespace ZENMETOR.Util
{
    // 숫자 입력창(F_BAS_QTY)과 수량/금액 표시(FN_Qty_Display)의 종류
    public enum BASQTY { QTY, AMT_0, AMT_1, BASEAMT, PWD }

    // 메세지창(F_BAS_MESSAGE)의 버튼 구성
    public enum MsgBtn { OK, OKCANCEL }
}
