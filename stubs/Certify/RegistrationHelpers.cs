// Stands in for RegistrationHelpers (the product's key-generation library): only the date format and the
// licence-target enum are used; no key is generated here.
using System;
using System.Globalization;

namespace RegistrationHelpers
{
    public static class Util
    {
        public static string DateTimeToString(DateTime value)
        {
            return value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }

    public class POPsGenerateKeyData
    {
        // Models.Enum.PosTypeEnum 의 같은 이름 멤버에 대응
        public enum LicenseForEnum
        {
            Mobile,
            Kitchen,
            Waitlist
        }
    }
}
