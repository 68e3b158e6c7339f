namespace PrintXP.POSPrinter
{
    public static class EpsonESCCommand
    {
        public enum BarcodeType1 { EAN13, CODE39, CODE128 }

        // GS k m n d1..dn (m: 67 = EAN13, 69 = CODE39, 73 = CODE128 with code set B)
        public static string PrintBarcode1(BarcodeType1 type, string data)
        {
            char m = type == BarcodeType1.EAN13 ? (char)67 : type == BarcodeType1.CODE39 ? (char)69 : (char)73;
            if (type == BarcodeType1.CODE128) data = "{B" + data;
            return "\x1Dk" + m + (char)data.Length + data;
        }
    }
}
