/*
 * Static helpers shared by the POS code: appSettings lookups, string-to-number and string-to-date
 * conversions, byte counts in the receipt printer's code page, the current employee, and five
 * named loggers. The conversions never throw on bad text. Numbers fall back to 0, and dates fall
 * back to DateTime.MinValue or null. An employee number stored with setempno takes the place of
 * the configured EMPNO until it is cleared with null. getempname reads the name from the database
 * through clsDBProcess.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Text;

namespace ZENMETOR.Util
{
    public static class clsUtil
    {
        private static readonly Log4NetLogger s_errlog = new Log4NetLogger("Error");
        private static readonly Log4NetLogger s_infolog = new Log4NetLogger("Info");
        private static readonly Log4NetLogger s_creditlog = new Log4NetLogger("Credit");
        private static readonly Log4NetLogger s_securitylog = new Log4NetLogger("Security");
        private static readonly Log4NetLogger s_applog = new Log4NetLogger("POPs");

        // 현재 작업 직원 (보안 승인으로 바뀔 수 있음). null 이면 POS 에 로그인한 직원.
        private static string m_strEmpNo;

        private static string Setting(string key)
        {
            // A missing key gives "" instead of null, so the password properties, getposid and
            // getServerEmpno never return null.
            return ConfigurationManager.AppSettings[key] ?? "";
        }

        public static string m_strSystemPassword { get { return Setting("SystemPassword"); } }
        public static string m_strAdminPassword { get { return Setting("AdminPassword"); } }

        public static Log4NetLogger L4NLogger { get { return s_applog; } }

        #region 변환
        public static double str2float(object value)
        {
            double d;
            // Convert.ToString turns null into "", which fails to parse and gives 0.
            // NumberStyles.Any accepts group separators, a currency symbol and an exponent, so
            // "1,234.5" gives 1234.5 in a culture that uses ',' for grouping.
            return double.TryParse(Convert.ToString(value), NumberStyles.Any, CultureInfo.CurrentCulture, out d) ? d : 0;
        }

        public static int str2int32(string value)
        {
            int i;
            // With NumberStyles.Any, "1,000" gives 1000 and "2.0" gives 2, but a non-zero fraction
            // such as "2.5" fails the parse and gives 0.
            return int.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out i) ? i : 0;
        }

        // 중량 수량: CF118 6 번 항목의 소수 자리로 표시
        public static string str2qty(string value)
        {
            // The decimal count comes from setting CF118 item 6. For example, "2.5" with a setting
            // of 3 gives "2.500". A missing or non-numeric setting gives "N0", which rounds to a
            // whole number.
            return str2float(value).ToString("N" + str2int32(clsConfig.codevals("CF118", 6)));
        }

        // yyyyMMdd(HHmmss) 또는 현재 문화권 날짜 문자열. 변환 실패시 DateTime.MinValue
        public static DateTime str2datetime(string value)
        {
            DateTime d;
            // The 8-digit and 14-digit compact forms are read with the invariant culture first.
            // Any other text is parsed with the current culture.
            if (DateTime.TryParseExact(value, new[] { "yyyyMMdd", "yyyyMMddHHmmss" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)
                || DateTime.TryParse(value, out d))
                return d;
            return DateTime.MinValue;
        }

        // SQL 문에 넣을 날짜 문자열 'yyyy-MM-dd HH:mm:ss'. 날짜가 아니면 null
        public static string ToSQLDatetime(string value)
        {
            DateTime d;
            // The output is formatted with the invariant culture, so digits and separators stay
            // fixed even when the input was read in the current culture.
            return DateTime.TryParse(value, out d) ? d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : null;
        }

        // 영수증 프린터 (raw path) 의 코드 페이지로 센다: 글자당 1 바이트 (Mono 의 Encoding.Default 는 UTF-8)
        private static readonly Encoding PrinterEncoding = Encoding.GetEncoding(1256);

        public static int GetByteLen(string value)
        {
            return PrinterEncoding.GetByteCount(value ?? "");
        }

        // 바이트 수로 자르기 (글자 단위)
        public static string GetByteLen(string value, int maxBytes)
        {
            // value must not be null here, unlike the one-argument overload.
            int bytes = 0, i = 0;
            for (; i < value.Length; i++)
            {
                bytes += PrinterEncoding.GetByteCount(value.Substring(i, 1));
                // The loop stops at the first character that would go over maxBytes, so the result
                // is the longest prefix that fits. For example, with "abcd" and maxBytes 3, the
                // count reaches 4 at i = 3 and "abc" is returned. With a maxBytes of 0 the result
                // is "".
                if (bytes > maxBytes) break;
            }
            return value.Substring(0, i);
        }
        #endregion

        #region POS / 직원
        public static string getposid()
        {
            return Setting("POSID");
        }

        public static string getIniPosID()
        {
            return getposid();
        }

        public static string getServerEmpno()
        {
            return Setting("EMPNO");
        }

        public static string getempno()
        {
            // A null override falls back to the EMPNO setting.
            return m_strEmpNo ?? getServerEmpno();
        }

        public static void setempno(string empno)
        {
            // Pass null to return to the employee who logged in to the POS.
            m_strEmpNo = empno;
        }

        public static string getempname()
        {
            return getempname(getempno());
        }

        public static string getempname(string empcode)
        {
            // The employee code is sent as parameter @p0, with null sent as "". The scalar result
            // of the database function is returned.
            return clsDBProcess.DBSelect(clsDBProcess.Command("SELECT dbo.F_GETEMPNAME(@p0)", empcode ?? ""));
        }
        #endregion

        #region 로그
        public static void writeerrlog(string message)
        {
            // Only this log is written as Error; the other three write Information entries.
            s_errlog.AppendLog(message, Log4NetLogger.LogType.Error);
        }

        public static void writeinfolog(string message)
        {
            s_infolog.AppendLog(message, Log4NetLogger.LogType.Information);
        }

        public static void writecreditlog(string message)
        {
            s_creditlog.AppendLog(message, Log4NetLogger.LogType.Information);
        }

        public static void writesecuritylog(string message)
        {
            s_securitylog.AppendLog(message, Log4NetLogger.LogType.Information);
        }
        #endregion
    }
}
