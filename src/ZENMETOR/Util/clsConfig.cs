/*
 * Reads settings straight from the database on every call, with no cache. Private helpers build
 * parameterised commands through clsDBProcess.Command and return either a scalar string or an
 * array of rows. Because clsDBProcess logs errors instead of throwing, a failed or empty lookup
 * comes back as an empty string or an empty array. Many lookups are limited to this POS through
 * clsUtil.getposid. Column and language names are joined into the SQL text, while key values
 * travel as @p0, @p1 parameters.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;

namespace ZENMETOR.Util
{
    // 설정값: BAS_D (코드/서식), MESSAGE (언어별 문구), POS (이 POS), POSUNIT (이 POS 의 장치), BTN_LAYOUT (버튼 배치).
    // 실행 중 테스트가 넣는 행도 보이도록 캐시하지 않는다.
    public static class clsConfig
    {
        /// <summary>
        /// Returns the first column of the first row as text.
        /// </summary>
        private static string Select(string sql, params object[] values)
        {
            return clsDBProcess.DBSelect(clsDBProcess.Command(sql, values));
        }

        /// <summary>
        /// Select with no filter returns every row of the table as an array; failures are only
        /// logged by clsDBProcess, not reported here.
        /// </summary>
        private static DataRow[] Rows(string sql, params object[] values)
        {
            DataTable dt = new DataTable();
            clsDBProcess.DBSelect(clsDBProcess.Command(sql, values), dt);
            return dt.Select();
        }

        #region BAS_D
        // "CF120", 3 -> BAS_D('CF','120').FILED3
        public static string codevals(string code, int index)
        {
            // The first two characters are BASH_CODE and the rest BASD_CODE; a null or shorter
            // code returns empty without a query.
            return code == null || code.Length < 3 ? "" : codevals(code.Substring(0, 2), code.Substring(2), "FILED" + index);
        }

        // ("SU", "101", "NAME") -> BAS_D('SU','101').NAME
        public static string codevals(string bashCode, string basdCode, string column)
        {
            return Select("SELECT " + column + " FROM BAS_D WHERE BASH_CODE = @p0 AND BASD_CODE = @p1", bashCode, basdCode);
        }

        public static string codeval(string code)
        {
            // Same split as codevals, reading the NAME column.
            return code == null || code.Length < 3 ? "" : codevals(code.Substring(0, 2), code.Substring(2), "NAME");
        }

        // 서식 FMnnn: FILED1 = 표시 서식 문자열, FILED2 = 입력 자릿수, FILED3 = 소수 자릿수, FILED4 = 소수 처리 구분. 0 = 있음, -1 = 없음
        public static int getformat(string id, ref string format, out int decUnit, out int decQty, out string decType)
        {
            // Receives one string[] per result row; only the first row is used.
            ArrayList al = new ArrayList();
            decUnit = 0;
            decQty = 0;
            decType = "";
            // A query error or no matching FM row returns -1 and leaves format unchanged, with
            // decUnit and decQty 0 and decType empty.
            if (clsDBProcess.DBSelect(clsDBProcess.Command("SELECT FILED1, FILED2, FILED3, FILED4 FROM BAS_D WHERE BASH_CODE = 'FM' AND BASD_CODE = @p0", id), al) != 0 || al.Count == 0)
                return -1;
            string[] row = (string[])al[0];
            format = row[0];
            decUnit = clsUtil.str2int32(row[1]);
            decQty = clsUtil.str2int32(row[2]);
            decType = row[3];
            return 0;
        }

        /// <summary>
        /// For callers that need only the format string; the status and decimal values are dropped.
        /// </summary>
        public static void getformat(string id, ref string format)
        {
            int decUnit, decQty;
            string decType;
            getformat(id, ref format, out decUnit, out decQty, out decType);
        }

        // 서식 id 의 소수 자릿수로 반올림
        public static double clacformatapply_price(string id, double value)
        {
            // Reads FILED3 of FM plus id and rounds half away from zero: with 2 digits, 0.125
            // becomes 0.13 where banker's rounding would give 0.12.
            return Math.Round(value, clsUtil.str2int32(codevals("FM" + id, 3)), MidpointRounding.AwayFromZero);
        }
        #endregion

        #region MESSAGE / 언어
        private static string PosValue(string column)
        {
            // Trimmed so a blank column value compares equal to an empty string.
            return Select("SELECT " + column + " FROM POS WHERE POS_ID = @p0", clsUtil.getposid()).Trim();
        }

        private static string Message(string id, string language)
        {
            // COALESCE falls back to the ENG column when the chosen language column is NULL; the
            // language text is used as a column name, so it must name a MESSAGE column.
            return Select("SELECT COALESCE(" + language + ", ENG) FROM MESSAGE WHERE MSG_ID = @p0", id);
        }

        // 화면 언어 (POS.LANGUAGE), 없으면 ENG
        public static string CFLang
        {
            // Each access runs a query, so reading it in a loop costs one round trip per read.
            get { string lang = PosValue("LANGUAGE"); return lang == "" ? "ENG" : lang; }
        }

        // 출력 언어 (POS.PRTLANGUAGE), 없으면 ENG
        public static string GetPRTLang()
        {
            string lang = PosValue("PRTLANGUAGE");
            return lang == "" ? "ENG" : lang;
        }

        public static string getmsg(string id)
        {
            // Two queries per call: one for the screen language, then one for the message.
            return Message(id, CFLang);
        }

        public static string getprintmsg(string id)
        {
            return Message(id, GetPRTLang());
        }

        public static string getcashboxcode()
        {
            return PosValue("CASHBOX");
        }
        #endregion

        #region POSUNIT
        private static string PosUnit(string column, string keyColumn, string key)
        {
            // Filters POSUNIT by this POS and one key column chosen by name, UNITTYPE or BAS_PT.
            return Select("SELECT " + column + " FROM POSUNIT WHERE POS_ID = @p0 AND " + keyColumn + " = @p1", clsUtil.getposid(), key);
        }

        // 장치(R00, B00, C00, Knn)의 포트: COMn, LPTn, 프린터 이름, 파일 경로 또는 email
        public static string GetPORT(string unitType)
        {
            return PosUnit("PORT", "UNITTYPE", unitType);
        }

        // 직렬 포트 속성 "baud,parity,databits,stopbits,handshake"
        public static string GetPORTPROP(string unitType)
        {
            return PosUnit("PORTPROP", "UNITTYPE", unitType);
        }

        public static string GetPOSPRTCONFIG(string basPt)
        {
            // Same PORTPROP column as GetPORTPROP, keyed by BAS_PT instead of UNITTYPE.
            return PosUnit("PORTPROP", "BAS_PT", basPt);
        }

        // 장치의 n 번째 표시값 (고객 표시기 C00 의 인사말 1, 2 줄)
        public static string GetValue(string unitType, int index)
        {
            // index builds the column name: 1 reads VALUE1.
            return PosUnit("VALUE" + index, "UNITTYPE", unitType);
        }

        // 이 POS 의 주방 프린터들
        public static DataRow[] getPorts()
        {
            // LIKE 'K__' matches three-character unit types beginning with K, such as K01.
            return Rows("SELECT UNITTYPE, BAS_PT, PORT, NAME, POSMODEL, PORTPROP FROM POSUNIT WHERE POS_ID = @p0 AND UNITTYPE LIKE 'K__' ORDER BY UNITTYPE", clsUtil.getposid());
        }
        #endregion

        #region BTN_LAYOUT
        // LAYOUTTYPE '0' = 배치/글꼴, '1' = 버튼 사용여부. POS_ID '' 행은 모든 POS 공통이며 이 POS 의 행이 먼저 온다.
        private const string BtnLayoutSelect = "SELECT POS_ID, FORMTYPE, BUSI_TYPE, LAYOUTTYPE, CODE, X, Y, PAGE, ENABLECHK, FONTKIND, FONTSIZE, FONTCOLOR FROM BTN_LAYOUT WHERE ";

        public static DataRow[] GetBtnLayoutInfo(string formType, string layoutType)
        {
            // Descending order puts this POS's rows ahead of the shared ones, since any non-empty
            // POS_ID sorts after the empty string.
            return Rows(BtnLayoutSelect + "FORMTYPE = @p0 AND LAYOUTTYPE = @p1 AND POS_ID IN ('', @p2) ORDER BY POS_ID DESC", formType, layoutType, clsUtil.getposid());
        }

        public static DataRow[] GetBtnLayoutInfo(string formType, string busiType, string layoutType)
        {
            return Rows(BtnLayoutSelect + "FORMTYPE = @p0 AND BUSI_TYPE = @p1 AND LAYOUTTYPE = @p2 AND POS_ID IN ('', @p3) ORDER BY POS_ID DESC", formType, busiType, layoutType, clsUtil.getposid());
        }

        public static DataRow[] GetBtnLayoutInfo(string formType, string busiType, string code, string layoutType)
        {
            return Rows(BtnLayoutSelect + "FORMTYPE = @p0 AND BUSI_TYPE = @p1 AND CODE = @p2 AND LAYOUTTYPE = @p3 AND POS_ID IN ('', @p4) ORDER BY POS_ID DESC", formType, busiType, code, layoutType, clsUtil.getposid());
        }

        /// <summary>
        /// Takes POS_ID explicitly and matches only that id, without the shared rows, for one
        /// button cell on one page.
        /// </summary>
        public static DataRow[] GetBtnLayoutInfo(string posId, string formType, string busiType, int x, int y, int page, string layoutType)
        {
            return Rows(BtnLayoutSelect + "POS_ID = @p0 AND FORMTYPE = @p1 AND BUSI_TYPE = @p2 AND X = @p3 AND Y = @p4 AND PAGE = @p5 AND LAYOUTTYPE = @p6", posId, formType, busiType, x, y, page, layoutType);
        }
        #endregion

        // 설정 파일(POPsServerIndividual.xml 등)의 값: 암호화된 값이면 appSettings "CryptKey" 로 복호화
        public static string DecryptString(string value, bool encrypted)
        {
            // Unencrypted values pass through unchanged; a failed decryption comes back empty from
            // EncryptDecrypt.
            return encrypted ? EncryptDecrypt.DecryptString(value, ConfigurationManager.AppSettings["CryptKey"] ?? "") : value;
        }
    }
}
