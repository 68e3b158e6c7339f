
/*
 * Returns the last four digits of a card. A four-character value that parses as an int is returned
 * unchanged. Otherwise the value is decrypted with a fixed key and its last four characters are
 * returned, or the whole result if it is four or fewer characters.
 */
namespace POPsAPI.Common
{
    public static class CreditInfo
    {
        public static string creditlast4digit(string value)
        {
            if(value.Length == 4)
            {
                int n;
                bool isNumeric = int.TryParse(value, out n);
                if(isNumeric)
                {
                    return value;
                }
            }
            string cardNumber = "";
            cardNumber = ZENMETOR.Util.EncryptDecrypt.DecryptString(value, "CARD_KEY_PLACEHOLDER");
            if (cardNumber.Length > 4)
            {
                return cardNumber.Substring(cardNumber.Length - 4, 4);
            }
            return cardNumber;
        }
    }
}
