/*
 * Shared helper for a point-of-sale client: INI reading, a network ping, fixed-width text, number
 * formatting and arithmetic on numeric strings, business-date lookup, permission prompts, FTP
 * download, weight-option selection and table or check locks. Most methods build SQL text and pass
 * it to clsDBProcess.DBSelect or DBExec, quoting embedded values with SqlQuote. The permission
 * methods share one pattern: HideCheck decides whether a right is checked, then the signed-in
 * employee is tried, then a password or card dialog repeats until access is granted or the dialog
 * is closed. FN_Lock and FN_Unlock write the locks that FN_LockCheck reads, and FN_Lock calls
 * FN_LockCheck before inserting a check lock.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Data;
using System.Collections;
using System.Reflection;
using ZENMETOR.Util;

namespace POPsAPI.Common
{
    /// <summary>
    /// Instance members depend on the cupath field and on per-call state only; the static members
    /// use only the INI buffer, clsConfig, clsUtil and the database.
    /// </summary>
    public class CLS_COMMON
    {
        /// <summary>
        /// Directory holding the file of the executing assembly's first module, not the process
        /// working directory.
        /// </summary>
        public string curFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
        /// <summary>
        /// Built from the current working directory when the instance is created, so a later change
        /// of working directory does not move it; the two-argument readini reads from this path.
        /// </summary>
        private string cupath = Path.Combine(Directory.GetCurrentDirectory().Trim(), @"Version.ini");

        public static string argu;

        //INI 처리 함수

        [DllImport("kernel32.dll")]
        private static extern uint GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, uint nSize, string lpFileName);

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal, for example
        /// O'Brien becomes O''Brien; null is returned unchanged.
        /// </summary>
        private static string SqlQuote(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Reads a key from Version.ini in cupath; a missing section, key or file gives the empty
        /// default. The 255-character buffer caps the value, so a longer value comes back cut
        /// short.
        /// </summary>
        public string readini(string _section, string _key)
        {
            StringBuilder lpReturn = new StringBuilder(255);
            GetPrivateProfileString(_section, _key, "", lpReturn, (uint)lpReturn.Capacity, cupath);
            return lpReturn.ToString();
        }

        /// <summary>
        /// Same lookup against any INI path, with a 512-character buffer; the default for a missing
        /// key is the empty string.
        /// </summary>
        public static string readini(string _inipath, string _section, string _key)
        {
            StringBuilder lpReturn = new StringBuilder(512);
            GetPrivateProfileString(_section, _key, "", lpReturn, (uint)lpReturn.Capacity, _inipath);
            return lpReturn.ToString();
        }

        /// <summary>
        /// Returns true only when a single ICMP echo reports Success; any exception, such as a host
        /// name that cannot be resolved, is caught and yields false.
        /// </summary>
        public static bool PingTest()

        {
            Ping pingSender = null;
            try
            {
                if (clsConfig.codevals("CF135", 16).Trim() != "")
                {
                    pingSender = new Ping();
                    PingReply reply = pingSender.Send(clsConfig.codevals("CF135", 16).Trim());
                    if (reply.Status.ToString() == "Success")
                    {
                        pingSender.Dispose();
                        return true;
                    }
                    pingSender.Dispose();
                    return false;
                }
                else
                {
                    pingSender = new Ping();
                    PingReply reply = pingSender.Send("www.google.com");
                    if (reply.Status.ToString() == "Success")
                    {
                        pingSender.Dispose();
                        return true;
                    }
                    pingSender.Dispose();
                    return false;
                }
            }
            catch
            {
                if (pingSender != null) { pingSender.Dispose(); }
                return false;
            }
        }


        /// <summary>
        /// Builds a field exactly Maxlen bytes wide under Encoding.Default: characters of the
        /// trimmed input are taken while their running byte count stays within Maxlen, then spaces
        /// fill the rest. For example "AB" with Maxlen 5 gives "AB   "; under a code page where a
        /// character takes two bytes, such a character counts as two.
        /// </summary>
        public string Print_String(string tmpStr, int Maxlen)
        {
            string tString = "";
            string tChar = "";
            int Cnt = 0;
            //윈도우용
            for (int i = 0; i < tmpStr.Trim().Length; i++)
            {
                tChar = tmpStr.Trim().Substring(i, 1);
                Cnt = Cnt + System.Text.Encoding.Default.GetByteCount(tChar);
                // A character that would push the count past Maxlen stops the loop, and its bytes
                // are taken back off, so Cnt never exceeds Maxlen and the padding length below is
                // never negative.
                if (Cnt < Maxlen + 1)
                {
                    tString = tString + tChar;
                }
                else
                {
                    Cnt = Cnt - System.Text.Encoding.Default.GetByteCount(tChar);
                    break;
                }
            }
            // Padding is Maxlen minus the bytes kept, so a cut-off string gets no padding.
            tString = tString.Trim() + new string(' ', Maxlen - Cnt);
            return tString;
        }

        /// <summary>
        /// The one-argument double overload passes Add as true, so the value is treated as an
        /// integer with implied decimals; the other overloads default Add to false.
        /// </summary>
        public string FN_Qty_Display(double amt)
        {
            return FN_Qty_Display(amt, BASQTY.QTY, true);
        }

        public string FN_Qty_Display(double amt, Boolean Add)
        {
            return FN_Qty_Display(amt, BASQTY.QTY, Add);
        }

        /// <summary>
        /// Looks up a display format for the kind of amount and formats amt with it; a non-zero
        /// return from clsConfig.getformat makes the result "0".
        /// </summary>
        public string FN_Qty_Display(double amt, BASQTY Bas, bool Add = false)
        {
            int decUnit;
            int decQty;
            string decType;
            string StrFormat = "";
            string strAmount = "";
            string posts = "";
            string strRtn = "";

            // BASQTY values with no case here, such as PWD, leave posts empty, and that empty code
            // is what getformat receives.
            switch (Bas)
            {
                case BASQTY.QTY:
                    posts = "102";	//재고 소수점 표시
                    break;
                case BASQTY.AMT_0:
                case BASQTY.BASEAMT:
                    posts = "100";	//금액 소수점 표시
                    break;
                case BASQTY.AMT_1:
                    posts = "107";	//거래처금액 소수점
                    break;
            }

            if (clsConfig.getformat(posts, ref StrFormat, out decUnit, out decQty, out decType) == 0)
            {
                if (Add)
                {
                    // In Add mode the digits are read as an integer with decQty implied decimals.
                    // Example: amt 12345 with decQty 2 becomes 123.45 before formatting; if the
                    // digit string's length is at least decUnit, its last character is removed
                    // first, so with decUnit 5 the same input becomes 1234 and then 12.34.
                    strAmount = clsUtil.str2float(amt.ToString()).ToString();
                    if (strAmount.Length >= decUnit) strAmount = strAmount.Remove(strAmount.Length - 1, 1);
                    amt = clsUtil.str2float(strAmount);
                    double dAmt = amt * (Math.Pow(0.1, decQty));
                    strRtn = string.Format("{0:" + StrFormat + "}", dAmt);
                    return strRtn;
                }
                else
                    return string.Format("{0:" + StrFormat + "}", clsUtil.str2float(amt));
            }
            else
                return "0";
        }

        /// <summary>
        /// Commas are stripped so grouped input such as "1,234" parses; this overload never uses
        /// Add mode.
        /// </summary>
        public string FN_Qty_Display(string amt)
        {
            return FN_Qty_Display(amt.Replace(",", ""), BASQTY.QTY, false);
        }
        /// <summary>
        /// In Add mode dots are stripped too, so "1,234.5" reaches the formatter as 12345 and is
        /// rescaled by the configured decimals.
        /// </summary>
        public string FN_Qty_Display(string amt, Boolean Add)
        {
            if (Add)
                return FN_Qty_Display(amt.Replace(",", "").Replace(".", ""), BASQTY.QTY, Add);
            else
                return FN_Qty_Display(amt.Replace(",", ""), BASQTY.QTY, Add);
        }
        /// <summary>
        /// Any exception during parsing or formatting gives "0".
        /// </summary>
        public string FN_Qty_Display(string amt, BASQTY Bas, bool Add = false)
        {
            try
            {
                if (Add)
                    return FN_Qty_Display(clsUtil.str2float(amt.Replace(",", "").Replace(".", "")), Bas, Add);
                else
                    return FN_Qty_Display(clsUtil.str2float(amt.Replace(",", "")), Bas, Add);
            }
            catch
            {
                return "0";
            }
        }


        // 소수점 처리 함수
        public string FN_strRound(string amt)
        {
            double TargetA = 0;
            try
            {
                // The number of decimals comes from the FM101 configuration value; a value that is
                // not an integer throws and the method returns "0".
                int Decimal = Convert.ToInt32(clsConfig.codevals("FM101", 3));
                TargetA = clsUtil.str2float(amt);
                // MidpointRounding.ToEven rounds a tie toward the even digit: with 0 decimals
                // "2.5" gives 2 and "3.5" gives 4.
                TargetA = Math.Round(TargetA, Decimal, MidpointRounding.ToEven);
                return TargetA.ToString();
            }
            catch
            {
                return "0";
            }
        }

        //ArrayList to Delimited String

        public string FN_ArraytoString(ArrayList arr, string Gubun, int count)
        {
            // Always emits exactly count entries joined by Gubun, padding with "0" when arr is
            // shorter and ignoring extra items. Example: arr {1, 2}, Gubun ",", count 4 gives
            // "1,2,0,0"; count 0 gives "".
            string Value = "";
            try
            {
                string tmpGubun = Gubun;
                for (int i = 0; i < count; i++)
                {
                    // The separator is cleared before the last entry so the result has no trailing
                    // delimiter.
                    if (i == count - 1)
                        tmpGubun = "";

                    if (i < arr.Count)
                        Value = Value + arr[i].ToString() + tmpGubun;
                    else
                        Value = Value + "0" + tmpGubun;
                }
                return Value;
            }
            catch
            {
                return "";
            }
        }

        // 덧셈 Function
        public string FN_strSUM(string TargetA, string TargetB)
        {
            try
            {
                double SUM = 0;
                // An empty operand counts as zero and commas are removed before parsing, so
                // "1,200" plus "" gives "1200"; a parse failure or null operand makes the result
                // "0".
                TargetA = TargetA == "" ? "0" : TargetA.Replace(",", "");
                TargetB = TargetB == "" ? "0" : TargetB.Replace(",", "");
                SUM = clsUtil.str2float(TargetA) + clsUtil.str2float(TargetB);
                return SUM.ToString();
            }
            catch
            {
                return "0";
            }

        }



        // 곱셈 Function
        public string FN_strMulti(string TargetA, string TargetB)
        {
            double SUM = 0;
            try
            {
                // Same input rules as FN_strSUM, so "1,200" times "" gives "0" because the empty
                // operand counts as zero.
                TargetA = TargetA == "" ? "0" : TargetA.Replace(",", "");
                TargetB = TargetB == "" ? "0" : TargetB.Replace(",", "");
                SUM = clsUtil.str2float(TargetA) * clsUtil.str2float(TargetB);
                return SUM.ToString();
            }
            catch
            {
                return "0";
            }
        }

        /// <summary>
        /// Business date for today, with no day offset.
        /// </summary>
        public string FN_HDATE()//영업시작 종료시간 함수
        {
            return FN_HDATE(0);
        }

        /// <summary>
        /// Asks the database function F_HDATE for the business date of the current server time
        /// shifted by Days days, using a cut-off time taken from the CF110 configuration value.
        /// </summary>
        public string FN_HDATE(int Days)
        {
            try
            {
                string strTime = clsConfig.codevals("CF110", 2);
                // The first four characters are read as hours and minutes, so "0600" becomes
                // "06:00"; a value shorter than four characters throws and the method returns "".
                strTime = strTime.Substring(0, 2) + ":" + strTime.Substring(2, 2);
                // In SQL Server, adding an integer to GETDATE() adds whole days, so Days 1 asks
                // about tomorrow.
                return clsDBProcess.DBSelect(" SELECT dbo.F_HDATE(GETDATE() + " + Days.ToString() + " , '" + strTime + "') ", true);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Permission check for right "SU" plus Basd_Code that also reports, in strEmpCode, the
        /// employee whose password granted it. It returns true with no prompt when the right is not
        /// enforced or the current employee already holds it; otherwise it loops on a password
        /// dialog and returns false only when that dialog is closed without OK.
        /// </summary>
        public static bool FN_Security_Delivery(int Basd_Code, ref string strEmpCode)
        {
            // HideCheck returns true when the right must be checked; false skips every check and
            // grants access at once.
            bool bHide = HideCheck("SU" + Basd_Code);
            bool bPosUse = false;
            strEmpCode = string.Empty;

            if (bHide)
            {
                string strtmp;
                // When the POS row's SECURITY is "1", the current employee is never trusted and
                // the password prompt is always shown; bPosUse then records that the granting
                // employee becomes the current one.
                if (clsDBProcess.DBSelect("SELECT SECURITY FROM POS WHERE POS_ID = '" + clsUtil.getposid() + "'") == "1")
                {
                    strtmp = "X";
                    bPosUse = true;
                }
                else
                {
                    strtmp = clsDBProcess.DBSelect(" SELECT dbo.F_SECURITY_EMPCODE('" + clsUtil.getempno() + "' ,  'SU" + Basd_Code.ToString() + "')");
                    bPosUse = false;
                }

                // F_SECURITY_EMPCODE answers "X" or empty for no right; anything else means the
                // current employee holds it and strEmpCode stays empty.
                if (strtmp != "X" && strtmp != "")
                {
                    return true;
                }
                else if (strtmp == "X" || strtmp == "")
                {
                    F_BAS_QTY sqty = null;

                    // Loops until a password is accepted or the dialog is closed without OK; empty
                    // input, an unknown password and a password without the right all show a
                    // message and prompt again.
                    for (; ; )
                    {
                        sqty = new F_BAS_QTY(clsConfig.getmsg("1846"), clsConfig.getmsg("5101"), BASQTY.PWD);

                        DialogResult diares3 = sqty.ShowDialog();

                        if (sqty.Result != null && sqty.Result.Trim() == "")
                        {
                            using (F_BAS_MESSAGE bas_msg = new F_BAS_MESSAGE(clsConfig.getmsg("5378"), clsConfig.getmsg("5101")))
                                bas_msg.ShowDialog();
                            continue;
                        }
                        else if (diares3 == DialogResult.OK)
                        {
                            // The password entered is matched against EMPLOYEE_SECURITY.LOGINPW to
                            // find which employee it belongs to.
                            string strsqlExp = clsDBProcess.DBSelect(" SELECT EMPLOYEE_CODE FROM EMPLOYEE_SECURITY WHERE LOGINPW = '" + SqlQuote(sqty.Result) + "' ");//암호 확인(존재하지 않으면 X)
                            if (strsqlExp.Trim() == "" || strsqlExp == null)
                            {
                                sqty.Dispose();
                                using (F_BAS_MESSAGE bas_msg = new F_BAS_MESSAGE(clsConfig.getmsg("5378"), clsConfig.getmsg("5377")))
                                    bas_msg.ShowDialog();
                                continue;
                            }
                            else
                            {
                                string strSQL = clsDBProcess.DBSelect(" SELECT dbo.F_SECURITY('" + SqlQuote(sqty.Result) + "' ,  'SU" + Basd_Code.ToString() + "' )", true); //종별에 대한 권한 체크						
                                // Access needs both a known password and a non-"X", non-empty
                                // answer from F_SECURITY for this right.
                                if (strSQL != "X" && strSQL != "")
                                {
                                    strEmpCode = strsqlExp;
                                    // Only under POS-level security does the granting employee
                                    // replace the current one; otherwise the current employee
                                    // keeps the session.
                                    if (bPosUse)
                                    {
                                        clsUtil.setempno(strEmpCode);
                                    }

                                    // The security log records the role name, the employee
                                    // currently signed in and the employee who granted the right.
                                    clsUtil.writesecuritylog(Environment.NewLine + "Security Role  : " + clsConfig.codevals("SU", Basd_Code.ToString(), "NAME") + Environment.NewLine
                                    + "User Signed-In : " + clsUtil.getempname(clsUtil.getempno()) + Environment.NewLine + "Granted By     : " + clsUtil.getempname(strsqlExp) + Environment.NewLine);

                                    return true;
                                }
                                else if (strSQL == "X" || strSQL == "")    //no power
                                {
                                    sqty.Dispose();
                                    using (F_BAS_MESSAGE bas_msg = new F_BAS_MESSAGE(clsConfig.getmsg("5092"), clsConfig.getmsg("5091")))
                                        bas_msg.ShowDialog();
                                    continue;
                                }
                            }
                        }
                        else
                        {
                            // Any result other than OK, such as Cancel, ends the check with false.
                            return false;
                        }

                    }//for
                }//if
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }		//보안체크 함수

        /// <summary>
        /// Runs right 100 with Force set, so the check is made even when HideCheck would skip it.
        /// </summary>
        public static bool FN_Security()
        {
            return FN_Security(100, true);
        }

        /// <summary>
        /// Runs the right's check only if HideCheck says it is enforced.
        /// </summary>
        public static bool FN_Security(int Basd_Code)
        {
            return FN_Security(Basd_Code, false);
        }

        /// <summary>
        /// Same as the non-forced check but evaluates empCode instead of the signed-in employee.
        /// </summary>
        public static bool FN_Security(int Basd_Code, string empCode, bool tryAdminPassowrd = true)
        {
            //empCode가 빈값인 경우만 이 함수가 사용되어야 하고 다른경우는 FN_Security(int Basd_Code, bool Force)사용해야한다
            return FN_Security(Basd_Code, false, empCode, tryAdminPassowrd);
        }

        /// <summary>
        /// Main permission check for right "SU" plus Basd_Code. Force skips HideCheck and, on a
        /// password, accepts only an employee in the two BASH_SC groups listed below;
        /// tryAdminPassowrd false returns false instead of prompting. The dialog accepts a password
        /// with OK or a card with Ignore, and the admin or system password grants access without
        /// any database lookup.
        /// </summary>
        public static bool FN_Security(int Basd_Code, bool Force, string empCode = null, bool tryAdminPassowrd = true)
        {
            bool bHide = false;
            bool bPosUse = false;

            // A null empCode means the signed-in employee; an empty string is kept as given.
            if (empCode == null)
            {
                empCode = clsUtil.getempno();
            }
            // When Force is true bHide stays false, and the combined test below still enters the
            // check.
            if (!Force)
            {
                bHide = HideCheck("SU" + Basd_Code);
            }

            if ((bHide || Force) == true)
            {
                string strtmp = string.Empty;
                // When the POS row's SECURITY is "1", the stored rights of empCode are not
                // consulted and the prompt is always shown.
                if (clsDBProcess.DBSelect("SELECT SECURITY FROM POS WHERE POS_ID = '" + clsUtil.getposid() + "'") == "1")
                {
                    strtmp = "X";
                    bPosUse = true;
                }
                else
                {
                    strtmp = clsDBProcess.DBSelect(" SELECT dbo.F_SECURITY_EMPCODE('" + SqlQuote(empCode) + "' ,  'SU" + Basd_Code.ToString() + "')");
                    bPosUse = false;
                }

                // F_SECURITY_EMPCODE answers "X" or empty for no right; any other answer grants
                // access without a prompt.
                if (strtmp != "X" && strtmp != "")
                {
                    return true;
                }
                else if (strtmp == "X" || strtmp == "")
                {
                    // Callers that must not show a dialog pass false and get an immediate false.
                    if (tryAdminPassowrd)
                    {
                        F_BAS_QTY sqty = null;
                        try
                        {
                            for (; ; )
                            {
                                // Each pass disposes the previous dialog before creating a new
                                // one; the finally block below disposes the last one on every
                                // exit.
                                if (sqty != null) { sqty.Dispose(); }
                                if (Force == false)
                                {
                                    sqty = new F_BAS_QTY(clsConfig.getmsg("1846"), clsConfig.getmsg("5101"), BASQTY.PWD);
                                }
                                else
                                {
                                    sqty = new F_BAS_QTY(clsConfig.getmsg("1846"), clsConfig.getmsg("5552"), BASQTY.PWD);
                                }
                                DialogResult diares3 = sqty.ShowDialog();
                                // Empty input shows a message and prompts again, whatever button
                                // closed the dialog.
                                if (sqty.Result != null && sqty.Result.Trim() == string.Empty)
                                {
                                    using (F_BAS_MESSAGE bas_msg = new F_BAS_MESSAGE(clsConfig.getmsg("5378"), clsConfig.getmsg("5101")))
                                        bas_msg.ShowDialog();
                                    continue;
                                }
                                else if (diares3 == DialogResult.OK)
                                {
                                    // The admin and system passwords held by clsUtil are compared
                                    // after trimming both sides and grant access before any
                                    // database lookup.
                                    if (sqty.Result.Trim() == clsUtil.m_strAdminPassword.Trim() || sqty.Result.Trim() == clsUtil.m_strSystemPassword.Trim())
                                    {
                                        clsUtil.writesecuritylog(Environment.NewLine + "Security Role  : " + clsConfig.codevals("SU", Basd_Code.ToString(), "NAME") + Environment.NewLine
                                                            + "User Signed-In : " + clsUtil.getempname(empCode) + Environment.NewLine + "Granted By     : Administrator" + Environment.NewLine);
                                        return true;
                                    }
                                    string strsqlExp = clsDBProcess.DBSelect(" SELECT EMPLOYEE_CODE FROM EMPLOYEE_SECURITY WHERE LOGINPW = '" + SqlQuote(sqty.Result) + "' ");//암호 확인(존재하지 않으면 X)
                                    if (strsqlExp.Trim() == "" || strsqlExp == null)
                                    {
                                        using (F_BAS_MESSAGE bas_msg = new F_BAS_MESSAGE(clsConfig.getmsg("5378"), clsConfig.getmsg("5377")))
                                            bas_msg.ShowDialog();
                                        continue;
                                    }
                                    else
                                    {
                                        if (Force)
                                        {
                                            // In forced mode access needs only a password whose
                                            // employee has BASH_SC SC102 or SC103; any other known
                                            // password silently prompts again.
                                            if (clsDBProcess.DBSelect(" SELECT EMPLOYEE_CODE "
                                                    + " FROM EMPLOYEE_SECURITY "
                                                    + " WHERE LOGINPW = '" + SqlQuote(sqty.Result) + "' AND BASH_SC IN ('SC102', 'SC103') ").Trim() != "")
                                            {
                                                return true;
                                            }
                                            continue;
                                        }

                                        // Non-forced mode asks F_SECURITY whether the password's
                                        // employee holds this right; "X" or empty means no.
                                        string strSQL = clsDBProcess.DBSelect(" SELECT dbo.F_SECURITY('" + SqlQuote(sqty.Result) + "' ,  'SU" + Basd_Code.ToString() + "' )"); //종별에 대한 권한 체크
                                        if (strSQL != "X" && strSQL != "")
                                        {
                                            // Under POS-level security the current employee is set
                                            // from F_SECURITY's answer.
                                            if (bPosUse)
                                            {
                                                clsUtil.setempno(strSQL);
                                            }

                                            clsUtil.writesecuritylog(Environment.NewLine + "Security Role  : " + clsConfig.codevals("SU", Basd_Code.ToString(), "NAME") + Environment.NewLine
                                                + "User Signed-In : " + clsUtil.getempname(empCode) + Environment.NewLine + "Granted By     : " + clsUtil.getempname(strsqlExp) + Environment.NewLine);

                                            // Granting right 600 also sends a BackOffice
                                            // notification with the current employee's name, when
                                            // a management server connection exists.
                                            if (Basd_Code == 600)
                                            {
                                                if (Initializer.PopsManagementServer != null)
                                                {
                                                    Initializer.PopsManagementServer.SendNotify(POPsManagemntNotificationType.BackOffice, clsUtil.getempname());
                                                }
                                            }

                                            return true;
                                        }
                                        else if (strSQL == "X" || strSQL == "")    //no power
                                        {
                                            using (F_BAS_MESSAGE bas_msg = new F_BAS_MESSAGE(clsConfig.getmsg("5092"), clsConfig.getmsg("5091")))
                                                bas_msg.ShowDialog();
                                            continue;
                                        }
                                    }
                                }
                                else if (diares3 == DialogResult.Ignore)
                                {
                                    // Ignore from the dialog means a card was entered; the card
                                    // number is matched against EMPLOYEE.EMPLOYEE_CARD and the
                                    // right is checked with F_SECURITY_EMPCARD.
                                    string strsqlExp = clsDBProcess.DBSelect(" SELECT ES.EMPLOYEE_CODE " + Environment.NewLine
                                                                            + " FROM EMPLOYEE_SECURITY ES " + Environment.NewLine
                                                                            + " INNER JOIN EMPLOYEE E ON ES.EMPLOYEE_CODE = E.EMPLOYEE_CODE " + Environment.NewLine
                                                                            + " WHERE E.EMPLOYEE_CARD = '" + SqlQuote(sqty.Result) + "' ");
                                    if (strsqlExp.Trim() == "" || strsqlExp == null)
                                    {
                                        using (F_BAS_MESSAGE bas_msg = new F_BAS_MESSAGE(clsConfig.getmsg("1309"), clsConfig.getmsg("1745")))
                                            bas_msg.ShowDialog();
                                        continue;
                                    }
                                    else
                                    {
                                        string strSQL = clsDBProcess.DBSelect(" SELECT dbo.F_SECURITY_EMPCARD('" + SqlQuote(sqty.Result) + "' ,  'SU" + Basd_Code.ToString() + "' )"); //종별에 대한 권한 체크						
                                        if (strSQL != "X" && strSQL != "")
                                        {
                                            if (bPosUse)
                                            {
                                                clsUtil.setempno(strSQL);
                                            }

                                            clsUtil.writesecuritylog(Environment.NewLine + "Access User : " + clsUtil.getempname(empCode) + Environment.NewLine
                                                + "Access Granted : " + clsUtil.getempname(strsqlExp) + Environment.NewLine);

                                            return true;
                                        }
                                        else if (strSQL == "X" || strSQL == "")    //no power
                                        {
                                            using (F_BAS_MESSAGE bas_msg = new F_BAS_MESSAGE(clsConfig.getmsg("5092"), clsConfig.getmsg("5091")))
                                                bas_msg.ShowDialog();
                                            continue;
                                        }
                                    }
                                }
                                else
                                {
                                    // Any other dialog result, such as Cancel, refuses access.
                                    return false;
                                }

                            }//for
                        }
                        finally
                        {
                            // Disposes the last dialog on every exit from the loop, including
                            // returns and exceptions.
                            if (sqty != null) { sqty.Dispose(); }
                        }
                    }
                    else
                    {
                        // No prompt allowed and the stored rights were not enough, so access is
                        // refused.
                        return false;
                    }
                }//if
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }//보안체크 함수

        /// <summary>
        /// Checks right Basd_Code and, for the same employee, right Basd_Code2, returning a string.
        /// "" means Basd_Code is not enforced; "XX" means refused or cancelled; the F_SECURITY
        /// answer alone means both rights held; that answer plus "*X" means only the first is held.
        /// When the signed-in employee holds the first right, F_SECURITY_EMPCODE's answer is
        /// returned without testing the second.
        /// </summary>
        public static string FN_Security(int Basd_Code, int Basd_Code2)
        {
            //우선 Emp 코드 로드
            bool bHide = HideCheck("SU" + Basd_Code);
            // When Basd_Code2 is not enforced its result keeps the initial "*X", which is neither
            // "X" nor empty, so the second right counts as held.
            bool bHide2 = HideCheck("SU" + Basd_Code2);
            bool bPosUse = false;

            if (bHide == true)
            {
                string strtmp = string.Empty;
                if (clsDBProcess.DBSelect("SELECT SECURITY FROM POS WHERE POS_ID = '" + clsUtil.getposid() + "'") == "1")
                {
                    strtmp = "X";
                    bPosUse = true;
                }
                else
                {
                    strtmp = clsDBProcess.DBSelect(" SELECT dbo.F_SECURITY_EMPCODE('" + clsUtil.getempno() + "' ,  'SU" + Basd_Code.ToString() + "')");
                    bPosUse = false;
                }

                // The current employee's stored right short-circuits the prompt and its
                // F_SECURITY_EMPCODE answer is returned as is.
                if (strtmp != "X" && strtmp != "")
                {
                    return strtmp;
                }
                else if (strtmp == "X" || strtmp == "")
                {
                    F_BAS_QTY sqty = null;
                    for (; ; )
                    {
                        sqty = new F_BAS_QTY(clsConfig.getmsg("1846"), clsConfig.getmsg("5101"), BASQTY.PWD);
                        DialogResult diares3 = sqty.ShowDialog();

                        if (sqty.Result != null && sqty.Result.Trim() == "")
                        {
                            using (F_BAS_MESSAGE bas_msg = new F_BAS_MESSAGE(clsConfig.getmsg("5378"), clsConfig.getmsg("5101")))
                                bas_msg.ShowDialog();
                        }
                        // Empty input only shows a message here; control still reaches this test,
                        // and a dialog closed with OK goes on to the password lookup.
                        if (diares3 == DialogResult.OK)
                        {
                            string strsqlExp = clsDBProcess.DBSelect(" SELECT EMPLOYEE_CODE FROM EMPLOYEE_SECURITY WHERE LOGINPW = '" + SqlQuote(sqty.Result) + "' ");//암호 확인(존재하지 않으면 X)
                            if (strsqlExp.Trim() == "" || strsqlExp == null)
                            {
                                sqty.Dispose();
                                using (F_BAS_MESSAGE bas_msg = new F_BAS_MESSAGE(clsConfig.getmsg("5378"), clsConfig.getmsg("5377")))
                                    bas_msg.ShowDialog();
                                continue;
                            }
                            else
                            {
                                string strSQL = clsDBProcess.DBSelect(" SELECT dbo.F_SECURITY('" + SqlQuote(sqty.Result) + "' ,  'SU" + Basd_Code.ToString() + "' )"); //종별에 대한 권한 체크						
                                // The "*X" start value stands for a granted second right when
                                // Basd_Code2 is not enforced, as the checks below show.
                                string strSQL2 = "*X";
                                if (bHide2 == true)
                                {
                                    strSQL2 = clsDBProcess.DBSelect(" SELECT dbo.F_SECURITY('" + SqlQuote(sqty.Result) + "' ,  'SU" + Basd_Code2.ToString() + "' )"); //승인에 대한 권한 체크
                                }
                                // The first right decides access; the second only chooses between
                                // the plain answer and the answer with "*X" appended.
                                if (strSQL != "X" && strSQL != "")
                                {
                                    if (strSQL2 != "X" && strSQL2 != "")
                                    {
                                        if (bPosUse)
                                        {
                                            clsUtil.setempno(strSQL);
                                        }
                                        return strSQL;
                                    }
                                    else
                                    {
                                        if (bPosUse)
                                        {
                                            clsUtil.setempno(strSQL);
                                        }
                                        // Example: F_SECURITY answers "E01" for the first right
                                        // and "X" for the second, so the caller gets "E01*X".
                                        return strSQL + "*X";
                                    }
                                }
                                else if (strSQL == "X" || strSQL == "")    //no power
                                {
                                    sqty.Dispose();
                                    using (F_BAS_MESSAGE bas_msg = new F_BAS_MESSAGE(clsConfig.getmsg("5092"), clsConfig.getmsg("5091")))
                                        bas_msg.ShowDialog();
                                    // On the password path a missing first right ends the check at
                                    // once with "XX" instead of prompting again.
                                    return "XX";
                                }
                            }
                        }
                        else if (diares3 == DialogResult.Ignore)
                        {
                            string strsqlExp = clsDBProcess.DBSelect(" SELECT ES.EMPLOYEE_CODE " + Environment.NewLine
                                                                   + " FROM EMPLOYEE_SECURITY ES " + Environment.NewLine
                                                                   + " INNER JOIN EMPLOYEE E ON ES.EMPLOYEE_CODE = E.EMPLOYEE_CODE " + Environment.NewLine
                                                                   + " WHERE E.EMPLOYEE_CARD = '" + SqlQuote(sqty.Result) + "' ");
                            if (strsqlExp.Trim() == "" || strsqlExp == null)
                            {
                                sqty.Dispose();
                                using (F_BAS_MESSAGE bas_msg = new F_BAS_MESSAGE(clsConfig.getmsg("1309"), clsConfig.getmsg("1745")))
                                    bas_msg.ShowDialog();
                                continue;
                            }
                            else
                            {
                                string strSQL = clsDBProcess.DBSelect(" SELECT dbo.F_SECURITY_EMPCARD('" + SqlQuote(sqty.Result) + "' ,  'SU" + Basd_Code.ToString() + "' )"); //종별에 대한 권한 체크						
                                string strSQL2 = "*X";
                                if (bHide2 == true)
                                {
                                    strSQL2 = clsDBProcess.DBSelect(" SELECT dbo.F_SECURITY_EMPCARD('" + SqlQuote(sqty.Result) + "' ,  'SU" + Basd_Code2.ToString() + "' )"); //승인에 대한 권한 체크
                                }
                                if (strSQL != "X" && strSQL != "")
                                {
                                    if (strSQL2 != "X" && strSQL2 != "")
                                    {
                                        if (bPosUse)
                                        {
                                            clsUtil.setempno(strSQL);
                                        }

                                        clsUtil.writesecuritylog(Environment.NewLine + "Security Role  : " + clsConfig.codevals("SU", Basd_Code.ToString(), "NAME") + Environment.NewLine
                                            + "User Signed-In : " + clsUtil.getempname(clsUtil.getempno()) + Environment.NewLine + "Granted By     : " + clsUtil.getempname(strsqlExp) + Environment.NewLine);
                                        return strSQL;
                                    }
                                    else
                                    {
                                        if (bPosUse)
                                        {
                                            clsUtil.setempno(strSQL);
                                        }
                                        return strSQL + "*X";
                                    }
                                }
                                else if (strSQL == "X" || strSQL == "")    //no power
                                {
                                    // On the card path a missing first right leaves the loop; the
                                    // code after the loop shows the no-right message and returns
                                    // "XX".
                                    break;
                                }
                            }
                        }
                        else
                        {
                            return "XX";
                        }
                    }//for
                    // Reached only from the card path's break, after which the dialog is disposed
                    // and "XX" is returned.
                    sqty.Dispose();
                    using (F_BAS_MESSAGE bas_msg = new F_BAS_MESSAGE(clsConfig.getmsg("5092"), clsConfig.getmsg("5091")))
                        bas_msg.ShowDialog();
                    return "XX";
                }//if
                else
                {
                    return "XX";
                }
            }
            else
            {
                // Empty string tells the caller the first right is not enforced, so the action may
                // proceed.
                return "";
            }
        }//보안체크 함수

        /// <summary>
        /// Decides whether a five-character code such as "SU100" is enforced: BASH_CODE "SU" and
        /// BASD_CODE "100" are looked up in BAS_D, and HIDE "0" means true, any other HIDE means
        /// false.
        /// </summary>
        public static bool HideCheck(string code)
        {
            // Codes of any other length are never looked up, so a Basd_Code such as 5 ("SU5") or
            // 1000 ("SU1000") always reads as not enforced.
            if (code.Length == 5)
            {
                string Hide = clsDBProcess.DBSelect(" SELECT HIDE FROM BAS_D WHERE BASH_CODE = '" + code.Substring(0, 2) + "' AND BASD_CODE = '" + code.Substring(2, 3) + "' ");
                if (Hide.Trim() != "")
                {
                    // A HIDE value other than "0" or "1" falls out of the switch to the final
                    // false.
                    switch (Hide.Trim())
                    {
                        case "0":
                            return true;
                        case "1":
                            return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        // 서버설정 정보 파일 로드하는 부분
        private string[] GetServerInfo()
        {
            // Builds FTP access as an array of URL, user id and password, or returns null when
            // either server XML file is missing next to the executable. The [UPDATE] "UPDATE
            // SERVER" INI value is split on '|' into host, a flag and a row code; for "host|1|A"
            // the default XML is read, and the row whose CODE is "A" fills the array.
            string[] ftpSvr = new string[3];
            DataSet ds = new DataSet();
            string srcPath = string.Empty, srcPath2 = string.Empty, strFilename = string.Empty;
            try
            {
                //파일이 일단 있는지 체크
                if (File.Exists(Path.Combine(Application.StartupPath, "POPsServerDefault.xml")) && File.Exists(Path.Combine(Application.StartupPath, "POPsServerIndividual.xml")))
                {
                    srcPath = Path.Combine(Application.StartupPath, "POPsServerDefault.xml");
                    srcPath2 = Path.Combine(Application.StartupPath, "POPsServerIndividual.xml");
                    strFilename = Path.Combine(Application.StartupPath, "POSGlobal.ini");
                    // A missing key gives "", and splitting "" yields one empty field, so the
                    // single-field branch applies.
                    string[] tmpName = readini(strFilename, "UPDATE", "UPDATE SERVER").Split(new char[] { '|' });

                    // A second field of "1" selects the default XML; any other value selects the
                    // individual XML.
                    if (tmpName.Length > 1)
                    {
                        if (tmpName[1] == "1")
                        {
                            ds.ReadXml(srcPath, System.Data.XmlReadMode.ReadSchema);
                        }
                        else
                        {
                            ds.ReadXml(srcPath2, System.Data.XmlReadMode.ReadSchema);
                        }
                    }
                    else
                    {
                        ds.ReadXml(srcPath, System.Data.XmlReadMode.ReadSchema);
                    }

                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        // With only a host given, every row writes the same URL and built-in
                        // credentials, so the array is filled only if the file has at least one
                        // row.
                        if (tmpName.Length == 1)
                        {
                            ftpSvr[0] = "ftp://" + tmpName[0] + "/POPSR/";
                            ftpSvr[1] = "<ftp-user>";
                            ftpSvr[2] = "<ftp-password>";
                        }
                        else if (tmpName[2] == ds.Tables[0].Rows[i]["CODE"].ToString())
                        {
                            // Flag "1" uses the built-in credentials; otherwise the row's
                            // encrypted ID and PWD are decrypted with clsConfig.DecryptString.
                            if (tmpName[1] == "1")
                            {
                                ftpSvr[0] = "ftp://" + tmpName[0] + "/POPSR/";
                                ftpSvr[1] = "<ftp-user>";
                                ftpSvr[2] = "<ftp-password>";
                            }
                            else
                            {
                                ftpSvr[0] = "ftp://" + tmpName[0] + "/POPSR/";
                                ftpSvr[1] = clsConfig.DecryptString(ds.Tables[0].Rows[i]["ID"].ToString(), true);
                                ftpSvr[2] = clsConfig.DecryptString(ds.Tables[0].Rows[i]["PWD"].ToString(), true);
                            }
                        }
                    }
                    // When no row's CODE matches, all three elements are still null.
                    return ftpSvr;
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                throw;
            }
        }

        #region ftp 다운로드
        /// <summary>
        /// Downloads server plus fileName to destFile with the given credentials and returns false
        /// on any failure after logging the message. The two are joined with no separator, so
        /// server must end in "/", as the URLs from GetServerInfo do.
        /// </summary>
        public bool Download(string server, string fileName, string destFile, string id, string pw)
        {
            Stream Instream = null;
            FileStream OutStream = null;
            try
            {
                // File.Create below makes or truncates destFile before any data arrives, so a
                // transfer that fails part way leaves a partial file.
                FtpWebRequest ftp = (FtpWebRequest)WebRequest.Create(server + fileName);
                ftp.Method = WebRequestMethods.Ftp.DownloadFile;
                ftp.Credentials = new NetworkCredential(id, pw);

                FtpWebResponse response = (FtpWebResponse)ftp.GetResponse();
                Instream = response.GetResponseStream();
                OutStream = File.Create(destFile);
                byte[] buffer = new byte[32768];
                int rsize = (int)response.ContentLength;
                int read;
                int totalread = 0;
                // Copies the response in 32 KB chunks until Read returns 0.
                while ((read = Instream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    OutStream.Write(buffer, 0, read);
                    totalread += read;
                }

                return true;
            }
            catch (Exception ex)
            {
                clsUtil.writeerrlog(ex.Message);

                return false;
            }
            finally
            {
                // Both streams are closed in every outcome, including when the request itself
                // failed and they are still null.
                if (Instream != null) Instream.Close();
                if (OutStream != null) OutStream.Close();
            }
        }
        #endregion ftp 다운로드

        #region 캐셔 장수 체크 함수 
        /// <summary>
        /// True when this POS has a CASHIER_BANK row with CLOSE_TYPE '0' whose CASHBOX value is not
        /// empty.
        /// </summary>
        public static bool Cashier_check()
        {
            if (string.IsNullOrEmpty(clsDBProcess.DBSelect(
                       @" SELECT     CASHBOX  FROM         CASHIER_BANK  WHERE   (CLOSE_TYPE = '0') AND (POS_ID = '" + clsUtil.getposid() + "') ")))
            {
                return false;
            }
            return true;
        }

        #endregion 캐셔 장수 체크 함수 

        #region WEIGHT CHECK 별 속성 조회 함수 
        /// <summary>
        /// Same as the positioned overload with the selection window placed at (0, 0).
        /// </summary>
        public F_BAS_SEL.BAS_SEL Weight_List(string itemcode)
        {
            return Weight_List(itemcode, 0, 0);
        }

        /// <summary>
        /// Lists the weight options for itemcode from F_WEIGHT_CW. Options whose weight is not a
        /// whole multiple of the CF118 base weight are dropped and trigger a warning; one valid row
        /// is returned directly and several go to a selection dialog at (x, y). No valid option or
        /// any exception gives empty strings, while a cancelled dialog gives nulls.
        /// </summary>
        public F_BAS_SEL.BAS_SEL Weight_List(string itemcode, int x, int y)
        {

            try
            {
                // A base weight of 0 or less turns the multiple check off, so every weight is
                // accepted.
                decimal BaseWeight = Convert.ToDecimal(clsUtil.str2float(clsConfig.codevals("CF118", 16)));
                decimal Weight;
                bool bWeightMessage = false;

                string formatStrDecimal = "";
                string formatStr = "#,##0";
                // The CF118 decimal count builds the display format: 2 gives "#,##0.00", 0 or
                // blank gives "#,##0".
                int i = string.IsNullOrEmpty(clsConfig.codevals("CF118", 6)) ? 0 : clsUtil.str2int32(clsConfig.codevals("CF118", 6));
                if (i > 0)
                {
                    formatStr += ".";
                    formatStrDecimal = formatStrDecimal.PadLeft(i, '0');
                    formatStr += formatStrDecimal;
                }

                string strSelect = " Select * From dbo.F_WEIGHT_CW('" + SqlQuote(itemcode) + "')";
                System.Data.DataTable dt = new System.Data.DataTable();
                if (clsDBProcess.DBSelect(strSelect, dt, true, true) == 0)
                {
                    //중복 되는 BARCODE 가 하나일대
                    if (dt.Rows.Count == 1)
                    {
                        Weight = Convert.ToDecimal(clsUtil.str2float(dt.Rows[0]["FILED1"].ToString()));
                        // Example with base 0.5: weight 1.25 leaves remainder 0.25 and is
                        // rejected, 1.5 leaves 0 and is kept.
                        if (BaseWeight > 0 && Weight % BaseWeight > 0 && Weight >= 0)
                        {
                            bWeightMessage = true;
                        }
                        else
                        {
                            return new F_BAS_SEL.BAS_SEL()
                            {
                                bName = dt.Rows[0]["BAS_CW"].ToString(),
                                bText = dt.Rows[0]["NAME"].ToString(),
                                bTagEx = clsUtil.str2float(dt.Rows[0]["FILED1"].ToString()).ToString(formatStr),
                            };
                        }
                    }
                    //중복 되는 BARCODE 가 여러개일대
                    else if (dt.Rows.Count > 1)
                    {
                        // Kept options are written at their row index, so entries for rejected
                        // rows stay unset in strRecvt.
                        int CntStrecvt = 0;
                        F_BAS_SEL.BAS_SEL[] strRecvt = new F_BAS_SEL.BAS_SEL[dt.Rows.Count];
                        for (int i_d = 0; i_d < dt.Rows.Count; i_d++)
                        {
                            Weight = Convert.ToDecimal(clsUtil.str2float(dt.Rows[i_d]["FILED1"].ToString()));
                            if (BaseWeight > 0 && Weight % BaseWeight > 0 && Weight >= 0)
                            {
                                bWeightMessage = true;
                            }
                            else
                            {
                                strRecvt[i_d].bName = dt.Rows[i_d]["BAS_CW"].ToString();
                                strRecvt[i_d].bText = dt.Rows[i_d]["NAME"].ToString() + Environment.NewLine + clsUtil.str2float(dt.Rows[i_d]["FILED1"].ToString()).ToString(formatStr) + " " + clsConfig.codeval(clsConfig.codevals("CF118", 5));
                                strRecvt[i_d].bTagEx = clsUtil.str2float(dt.Rows[i_d]["FILED1"].ToString()).ToString(formatStr);

                                CntStrecvt++;
                            }
                        }
                        // When every row was rejected CntStrecvt is 0, and control falls through
                        // to the warning and the empty result below.
                        if (CntStrecvt > 0)
                        {
                            int k = 0;
                            F_BAS_SEL.BAS_SEL[] strRecvtTemp = new F_BAS_SEL.BAS_SEL[CntStrecvt];

                            for (int i_d = 0; i_d < dt.Rows.Count; i_d++)
                            {
                                // Compaction relies on unset entries having a null bName, because
                                // bName for a kept row is never null.
                                if (strRecvt[i_d].bName != null)
                                {
                                    strRecvtTemp[k] = strRecvt[i_d];
                                    k++;
                                }
                            }

                            if (bWeightMessage)
                            {
                                using (F_BAS_MESSAGE bas_msg = new F_BAS_MESSAGE(clsConfig.getmsg("5218"), clsConfig.getmsg("2429")))
                                { bas_msg.ShowDialog(); }
                            }

                            // The warning is shown first, then the dialog offers only the kept
                            // options at location (x, y).
                            using (F_BAS_SEL bas_sel = new F_BAS_SEL(strRecvtTemp))
                            {
                                bas_sel.SetBounds(x, y, 0, 0, BoundsSpecified.Location);

                                if (bas_sel.ShowDialog() == DialogResult.OK)
                                {
                                    return (F_BAS_SEL.BAS_SEL)bas_sel.GetResult();
                                }
                                else
                                {
                                    // Nulls, not empty strings, mark a cancelled choice, so
                                    // callers can tell it apart from finding no option.
                                    return new F_BAS_SEL.BAS_SEL() { bName = null, bTagEx = null, bText = null };
                                }
                            }
                        }
                    }
                }
                // Reached when the lookup failed, returned no rows, or every row was rejected; the
                // warning appears only for rejections.
                if (bWeightMessage)
                {
                    using (F_BAS_MESSAGE bas_msg = new F_BAS_MESSAGE(clsConfig.getmsg("5218"), clsConfig.getmsg("2429")))
                    { bas_msg.ShowDialog(); }
                }

                // Empty strings mark that no usable option was found.
                return new F_BAS_SEL.BAS_SEL() { bName = "", bTagEx = "", bText = "" };


            }
            catch
            {
                return new F_BAS_SEL.BAS_SEL() { bName = "", bTagEx = "", bText = "" };
            }
        }
        #endregion WEIGHT CHECK 별 속성 조회 함수 

        #region 테이블 Lock 관련 
        /// <summary>
        /// Marks the table as held by posID, or by this POS when posID is null, and stamps
        /// REG_DATE; FN_Unlock writes 'N' into the same column to release it.
        /// </summary>
        public void FN_Lock(string TAB_CODE, string posID = null)
        {
            clsDBProcess.DBExec(" UPDATE TAB SET LOCK = '" + SqlQuote(posID ?? clsUtil.getposid()) + "' , " + Environment.NewLine
                            + " REG_DATE = GETDATE() WHERE TAB_CODE = '" + SqlQuote(TAB_CODE) + "' ");
        }

        /// <summary>
        /// Records a lock on one check of a table in CHECK_LOCK with STATE 0, owned by posID or
        /// this POS and by empCode or the current employee.
        /// </summary>
        public void FN_Lock(string TAB_CODE,
                            string SALEDATE,
                            string CHECK_NO,
                            string posID = null,
                            string empCode = null)
        {
            // A null or blank table, sale date or check number writes nothing.
            if (TAB_CODE == null || SALEDATE == null || CHECK_NO == null ||
                TAB_CODE.Trim().Length == 0 || SALEDATE.Trim().Length == 0 || CHECK_NO.Trim().Length == 0)
            {
                return;
            }

            string strSQL = " INSERT INTO CHECK_LOCK ([TAB_CODE],[SALEDATE],[CHECK_NO],[POS_ID],[STATE],[REG_EMP]) ";
            strSQL += " VALUES('" + SqlQuote(TAB_CODE) + "','" + SqlQuote(SALEDATE) + "','" + SqlQuote(CHECK_NO) + "','" + SqlQuote(posID ?? clsUtil.getposid()) + "', 0,'" + SqlQuote(empCode ?? clsUtil.getempno()) + "') ";

            // FN_LockCheck with Chg -1 returns the holder's POS id for any existing lock,
            // including one held by this POS, so a second lock on the same check inserts no
            // duplicate row.
            if (FN_LockCheck(TAB_CODE, SALEDATE, CHECK_NO, -1, OrdCommon.TableCheckLockType.CheckNO) == "")
            {
                clsDBProcess.DBExec(strSQL);
            }
        }

        /// <summary>
        /// Writes 'N' into TAB.LOCK and stamps REG_DATE.
        /// </summary>
        public void FN_Unlock(string TAB_CODE, bool onlyPosIDCanUnlock = true)
        {
            string strSQL = " UPDATE TAB SET LOCK = 'N' , REG_DATE = GETDATE() WHERE TAB_CODE = '" + SqlQuote(TAB_CODE) + "' ";
            // By default only the POS that holds the lock can clear it; false clears it whoever
            // holds it.
            if (onlyPosIDCanUnlock)
            {
                strSQL += " AND LOCK = '" + clsUtil.getposid() + "' ";
            }

            clsDBProcess.DBExec(strSQL);
        }

        /// <summary>
        /// Deletes the check's lock row; a null or blank key part deletes nothing.
        /// </summary>
        public void FN_Unlock(string TAB_CODE,
                              string SALEDATE,
                              string CHECK_NO,
                              bool onlyPosIDCanUnlock = true)
        {
            if (TAB_CODE == null || SALEDATE == null || CHECK_NO == null ||
                TAB_CODE.Trim().Length == 0 || SALEDATE.Trim().Length == 0 || CHECK_NO.Trim().Length == 0)
            {
                return;
            }

            string strSQL = " DELETE FROM CHECK_LOCK ";
            strSQL += " WHERE TAB_CODE= '" + SqlQuote(TAB_CODE) + "' AND  SALEDATE= '" + SqlQuote(SALEDATE) + "' AND  CHECK_NO= '" + SqlQuote(CHECK_NO) + "'";
            // By default only rows owned by this POS are deleted.
            if (onlyPosIDCanUnlock)
            {
                strSQL += " AND POS_ID = '" + clsUtil.getposid() + "' ";
            }

            clsDBProcess.DBExec(strSQL);
        }

        /// <summary>
        /// Returns the POS id holding a lock, or "" when the caller may proceed. checkType CheckNO
        /// reads CHECK_LOCK for the check, any other type reads TAB.LOCK for the table. Chg -1
        /// reports any lock, this POS's included; 0 or 2 in an interactive session show a message
        /// where OK means proceed and return "".
        /// </summary>
        public string FN_LockCheck(string TAB_CODE,
                                    string SALEDATE,
                                    string CHECK_NO,
                                    int Chg,
                                    OrdCommon.TableCheckLockType checkType)
        {

            ArrayList alAssType = new ArrayList();
            ArrayList alAssType2 = new ArrayList();

            // The join on POS_ID means a LOCK value with no matching POS row, such as 'N', returns
            // nothing and counts as unlocked.
            if (checkType != OrdCommon.TableCheckLockType.CheckNO)
            {
                if (clsDBProcess.DBSelect(" SELECT     P.NAME, T.LOCK " + Environment.NewLine
                                        + " FROM         POS AS P INNER JOIN " + Environment.NewLine
                                        + " TAB T ON T.LOCK = P.POS_ID " + Environment.NewLine
                                        + " WHERE T.TAB_CODE = '" + SqlQuote(TAB_CODE) + "' " + Environment.NewLine
                                        , alAssType) == 0 && alAssType.Count > 0)
                {
                    // Rows come back as string arrays in select order, so index 0 is the POS name
                    // and index 1 is the locking POS id.
                    string strPosID = ((string[])alAssType[0])[1].ToString().Trim();
                    // A lock held by this POS is ignored unless Chg is -1.
                    if (strPosID != clsUtil.getposid() || Chg == -1)
                    {
                        // Without an interactive session, such as in a service, no message is
                        // shown and the holder's id is returned.
                        if (Environment.UserInteractive == true)
                        {
                            //2013-08-28 v1.3.1.1b 1.테이블 락시 본인락이어도 신규 주문이 가능하도록 변경하였습니다.
                            if (Chg == 0)
                            {
                                using (F_BAS_MESSAGE bas_msg = new F_BAS_MESSAGE(clsConfig.getmsg("1248"),
                                                                  string.Format(clsConfig.getmsg("1299"), ((string[])alAssType[0])[0].ToString()),
                                                                  clsConfig.getmsg("6605"), clsConfig.getmsg("1100")))
                                {
                                    if (bas_msg.ShowDialog() == DialogResult.OK)
                                        return "";
                                }
                            }
                            else if (Chg == 2)//2013-08-28 v1.3.1.c  격리락이 걸린 테이블에 대해 신규 추가가 가능하도록
                            {


                                using (F_BAS_MESSAGE bas_msg = new F_BAS_MESSAGE(clsConfig.getmsg("1248"),
                                                  string.Format(clsConfig.getmsg("5243"), ((string[])alAssType[0])[0].ToString()),
                                                  clsConfig.getmsg("6605"), clsConfig.getmsg("1100")))
                                {
                                    if (bas_msg.ShowDialog() == DialogResult.OK)
                                        return "";
                                }
                            }
                        }
                        // Also reached when the message was declined or Chg is neither 0 nor 2.
                        return strPosID;
                    }
                    // Lock held by this POS and Chg not -1, so the caller may proceed.
                    return "";
                }
            }
            else if (checkType != OrdCommon.TableCheckLockType.Table)//On No에 의한 Lock Check
            {
                // Reached when checkType is CheckNO; the check's lock row is joined to POS to get
                // the holder's name for the message.
                int iRet = clsDBProcess.DBSelect(" select b.name, a.pos_id "
                                                + "   from check_lock a join pos b on a.pos_id = b.pos_id "
                                                + "  where TAB_CODE = '" + SqlQuote(TAB_CODE) + "' "
                                                + "    and SALEDATE = '" + SqlQuote(SALEDATE) + "' "
                                                + "    and CHECK_NO = '" + SqlQuote(CHECK_NO) + "' "
                                                , alAssType2);
                if (iRet == 0 && alAssType2.Count > 0)
                {
                    string strPosID = ((string[])alAssType2[0])[1].ToString().Trim();
                    if (strPosID != clsUtil.getposid() || Chg == -1)
                    {
                        if (Environment.UserInteractive == true)
                        {
                            if (Chg == 0)
                            {
                                using (F_BAS_MESSAGE bas_msg = new F_BAS_MESSAGE(clsConfig.getmsg("2270"),
                                                                  string.Format(clsConfig.getmsg("2271"), ((string[])alAssType2[0])[0].ToString()),
                                                                  clsConfig.getmsg("6605"), clsConfig.getmsg("1100")))
                                {
                                    if (bas_msg.ShowDialog() == DialogResult.OK)
                                        return "";
                                }
                            }
                            else if (Chg == 2)
                            {
                                using (F_BAS_MESSAGE bas_msg = new F_BAS_MESSAGE(clsConfig.getmsg("2270"),
                                                  string.Format(clsConfig.getmsg("2271"), ((string[])alAssType2[0])[0].ToString()),
                                                  clsConfig.getmsg("6605"), clsConfig.getmsg("1100")))
                                {
                                    if (bas_msg.ShowDialog() == DialogResult.OK)
                                        return "";
                                }
                            }
                        }
                        return strPosID;
                    }

                    return "";
                }
            }

            // No matching lock row, or the query failed, counts as unlocked.
            return "";
        }

        #endregion 테이블 Lock 관련 

    }
}
