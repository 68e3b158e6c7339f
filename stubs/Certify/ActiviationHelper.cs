// Stands in for POPsMiddleEast_Certify (licence / activation layer of the product). No key is made and no setting
// passes a check: an install without activation is unregistered (demo), the licence server always refuses and
// a certify key is never valid.
using System;
using System.Configuration;
using Models.Enum;
using POPsAuthService.Models;
using RegistrationHelpers;

namespace POPsMiddleEast_Certify.Helper
{
    public enum RegType
    {
        Demo = 0,
        DEMO = Demo,
        Trial = 1,
        CALL_CENTER = 2,
        CALL_CENTER_LOCAL = 3
    }

    public class ActivationInfo
    {
        public string Product_Key { get; private set; }
        public RegType Type { get; private set; }

        internal ActivationInfo(string productKey, RegType type)
        {
            Product_Key = productKey;
            Type = type;
        }
    }

    public static class ActiviationHelper
    {
        // 활성화 정보가 없으면 미등록(데모) 설치이다
        public static ActivationInfo GetInfo()
        {
            return new ActivationInfo(null, RegType.Demo);
        }

        public static POPsGenerateKeyData.LicenseForEnum ConvertPOSTypeToLicenseFor(PosTypeEnum? posType)
        {
            return (POPsGenerateKeyData.LicenseForEnum)Enum.Parse(typeof(POPsGenerateKeyData.LicenseForEnum), posType.ToString());
        }
    }

    public static class REST_Helper
    {
        // 라이선스 서버는 항상 거절한다: 키에 등록된 장치가 없다
        public static POPsData GetInfoByKey(string productKey)
        {
            return new POPsData();
        }

        public static string GetSignalREndPoint()
        {
            return ConfigurationManager.AppSettings["SignalREndPoint"];
        }
    }

    public static class CertifyKeyHelper
    {
        // 키 알고리즘이 없으므로 어떤 인증 번호도 유효하지 않다
        public static bool IsCertifyKeyValid(string certifyNumber, string companyName, string storeName, string deviceNumber, string productKey, POPsGenerateKeyData.LicenseForEnum licenseFor)
        {
            return false;
        }
    }
}
