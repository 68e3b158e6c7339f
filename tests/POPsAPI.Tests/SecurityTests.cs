/*
 * Tests the password, approval, lock and utility methods of CLS_COMMON and Util against database
 * rows that Start deletes and reinserts before each test, so earlier runs leave nothing behind.
 * Start also signs in the staff employee and returns a fresh CLS_COMMON. Calls that open modal
 * dialogs run inside Answer, which answers each dialog in turn and records it, so a test can
 * assert the exact dialog sequence. Dispose clears the signed-in employee after each test because
 * POS security mode replaces it. The "UI" collection keeps these tests from running in parallel
 * with others in that collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using POPsAPI.Common;
using POPsAPI.Helper;
using Xunit;
using ZENMETOR.Util;

namespace POPsAPI.Tests
{
    // SEC1-SEC3 and the CLS_COMMON utilities on rows of their own: staff Z16001 (SC101, password 16a1),
    // manager Z16002 (SC102, password 16a2, card C16), SU 916 (manager) / 917 (administrator) / 918 (not protected), POS 96, table Z16T
    [Collection("UI")]
    public class SecurityTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test and disposes it afterwards, so the employee set by
        /// Start or by FN_Security never carries into the next test.
        /// </summary>
        public void Dispose() { clsUtil.setempno(null); }

        /// <summary>
        /// A result other than 0 fails the test at the setup statement itself rather than at a
        /// later assertion.
        /// </summary>
        internal static void Exec(string sql) { Assert.Equal(0, clsDBProcess.DBExec(sql, true)); }

        private static CLS_COMMON Start()
        {
            // Initialization runs before the first database call below.
            Initializer.Initialize();
            // Each DELETE precedes its INSERT so a rerun after a failed test does not insert
            // duplicate rows; SU 918 differs from 916 only by HIDE.
            Exec("DELETE FROM EMPLOYEE WHERE EMPLOYEE_CODE IN ('Z16001', 'Z16002'); DELETE FROM EMPLOYEE_SECURITY WHERE EMPLOYEE_CODE IN ('Z16001', 'Z16002'); " +
                 "INSERT INTO EMPLOYEE (EMPLOYEE_CODE, LASTNAME, EMPLOYEE_CARD) VALUES ('Z16001', 'Staff16', NULL), ('Z16002', 'Boss16', 'C16'); " +
                 "INSERT INTO EMPLOYEE_SECURITY (EMPLOYEE_CODE, LOGINPW, BASH_SC) VALUES ('Z16001', '16a1', 'SC101'), ('Z16002', '16a2', 'SC102'); " +
                 "DELETE FROM BAS_D WHERE BASH_CODE = 'SU' AND BASD_CODE IN ('916', '917', '918'); " +
                 "INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, HIDE) VALUES ('SU', '916', 'Z16 void', 'SC102', '0'), ('SU', '917', 'Z16 approve', 'SC103', '0'), ('SU', '918', 'Z16 open', 'SC102', '1')");
            // Z16001 is the employee the security log reports as signed in.
            clsUtil.setempno("Z16001");
            return new CLS_COMMON();
        }

        // plays the user on the dialogs the job opens (the newest visible one in Application.OpenForms), one answer each:
        // "pw:<text>" types and presses OK, "sel:<text>" presses the button whose text starts so, "card:<text>" swipes a card (the dialog closes with Ignore), "ok", "cancel" (also when answers run out).
        // Returns "<form>:<message>" of every dialog seen.
        internal static List<string> Answer(Action job, params string[] answers)
        {
            List<string> seen = new List<string>();
            Queue<string> q = new Queue<string>(answers);
            // This is the WinForms timer, so Tick runs on the UI thread; while job() blocks in a
            // dialog's modal loop, that loop pumps the ticks, polling every 100 ms.
            Timer t = new Timer() { Interval = 100 };
            t.Tick += (s, e) =>
            {
                // The last visible modal form is the dialog opened most recently; ticks before any
                // dialog appears do nothing and use up no answer.
                Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Visible && x.Modal);
                if (f == null) return;
                Func<string, Control> c = n => f.Controls.Find(n, true).FirstOrDefault();
                // Once the queue is empty every further dialog gets "cancel", so a job that keeps
                // asking still returns.
                string a = q.Count > 0 ? q.Dequeue() : "cancel";
                // The dialog is recorded before it is answered; a form without lblMessage is
                // recorded as "<form>:" with nothing after the colon.
                seen.Add(f.GetType().Name + ":" + c("lblMessage")?.Text);
                // First throws when no button text matches, which fails the job and the test.
                if (a.StartsWith("sel:")) { f.Controls.OfType<Button>().First(b => b.Text.StartsWith(a.Substring(4))).PerformClick(); return; }
                // Setting DialogResult on a modal form closes it without clicking any button.
                if (a.StartsWith("card:")) { c("txtInput").Text = a.Substring(5); f.DialogResult = DialogResult.Ignore; return; }
                // A password becomes an "ok" click; "cancel" clicks btnCancel, falling back to
                // btnOK on a dialog that has only that button.
                if (a.StartsWith("pw:")) { c("txtInput").Text = a.Substring(3); a = "ok"; }
                ((Button)(c(a == "ok" ? "btnOK" : "btnCancel") ?? c("btnOK"))).PerformClick();
            };
            t.Start();
            // Disposing in finally stops the timer even when job throws, so it cannot answer
            // dialogs opened by later code.
            try { job(); } finally { t.Dispose(); }
            return seen;
        }

        /// <summary>
        /// Expected entries of Answer, in its "&lt;form&gt;:&lt;message&gt;" shape.
        /// </summary>
        private const string Pwd = "F_BAS_QTY:Enter your password.", Wrong = "F_BAS_MESSAGE:Wrong password.", NoRight = "F_BAS_MESSAGE:You have no permission for this function.";

        private static string SecurityLog()
        {
            // The log for the current date, under the application's base directory.
            string f = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", "Security_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
            return File.Exists(f) ? File.ReadAllText(f) : "";
        }

        [Fact]
        public void FnSecurity_AsksForPasswordsUntilAManagerGrants()
        {
            Start();
            // Only text appended after this length is searched, so entries from earlier runs the
            // same day cannot satisfy the assertion.
            int logLength = SecurityLog().Length;
            bool granted = false;
            // Trace: "nobody" matches no employee, giving Wrong, closed by "ok"; 16a1 belongs to
            // staff SC101, giving NoRight; 16a2 belongs to the SC102 manager, which code 916
            // needs.
            List<string> seen = Answer(() => granted = CLS_COMMON.FN_Security(916), "pw:nobody", "ok", "pw:16a1", "ok", "pw:16a2");
            Assert.True(granted);
            Assert.Equal(new[] { Pwd, Wrong, Pwd, NoRight, Pwd }, seen);
            Assert.Contains("Security Role  : Z16 void" + Environment.NewLine + "User Signed-In : Staff16" + Environment.NewLine + "Granted By     : Boss16", SecurityLog().Substring(logLength));
            // Granting in normal mode leaves the signed-in employee unchanged.
            Assert.Equal("Z16001", clsUtil.getempno());
            // the user gives up
            Assert.Equal(new[] { Pwd }, Answer(() => granted = CLS_COMMON.FN_Security(916), "cancel"));
            Assert.False(granted);
        }

        [Fact]
        public void FnSecurity_OtherForms_OwnRightHiddenCodeForcedAndCard()
        {
            Start();
            // Slots 0-2 hold the no-dialog calls, 3 the forced-code call, 4 the card call and 5
            // the POS security call.
            bool[] r = new bool[6];
            // Empty proves none of the three calls opened a dialog.
            Assert.Empty(Answer(() =>
            {
                r[0] = CLS_COMMON.FN_Security(916, "Z16002", false);  // own right, no dialog (mobile access)
                r[1] = CLS_COMMON.FN_Security(916, "Z16001", false);  // no right and no password asked
                r[2] = CLS_COMMON.FN_Security(918);                   // HIDE 1: not protected
            }));
            Assert.Equal(new[] { true, false, true }, r.Take(3));
            // HideCheck takes the header and detail code joined, and the HIDE '1' row reads as not
            // protected.
            Assert.False(CLS_COMMON.HideCheck("SU918"));
            Assert.True(CLS_COMMON.HideCheck("SU916"));
            // FN_Security(): code 100 forced, a manager password (SC102/SC103) is needed; a staff password is asked again silently
            Assert.Equal(new[] { "F_BAS_QTY:Enter a manager password.", "F_BAS_QTY:Enter a manager password." },
                Answer(() => r[3] = CLS_COMMON.FN_Security(), "pw:16a1", "pw:16a2"));
            Assert.True(r[3]);
            // a card swipe: EMPLOYEE.EMPLOYEE_CARD -> F_SECURITY_EMPCARD
            Assert.Equal(new[] { Pwd, "F_BAS_MESSAGE:This card is not registered.", Pwd },
                Answer(() => r[4] = CLS_COMMON.FN_Security(916, "Z16001"), "card:C99", "ok", "card:C16"));
            // C99 is on no employee, so the not-registered message appears and the password dialog
            // opens again; C16 belongs to the manager Z16002.
            Assert.True(r[4]);
            // POS security mode (POS.SECURITY 1): a password is always asked and the granting employee becomes the current one
            Exec("UPDATE POS SET SECURITY = '1' WHERE POS_ID = '" + clsUtil.getposid() + "'");
            try { Assert.Equal(new[] { Pwd }, Answer(() => r[5] = CLS_COMMON.FN_Security(916), "pw:16a2")); }
            finally { Exec("UPDATE POS SET SECURITY = '0' WHERE POS_ID = '" + clsUtil.getposid() + "'"); }
            Assert.True(r[5]);
            Assert.Equal("Z16002", clsUtil.getempno());
        }

        [Fact]
        public void FnSecurityWithApproval_ReturnsGrantingEmployeeAndApprovalRight()
        {
            Start();
            string r = null, empCode = null;
            bool ok = false;
            // 916 granted by the manager, 917 (approval) needs an administrator: "*X" marks no approval right
            Answer(() => r = CLS_COMMON.FN_Security(916, 917), "pw:16a2");
            // Z16002 (SC102) matches 916's SC102 but not 917's SC103, hence the code with the "*X"
            // suffix.
            Assert.Equal("Z16002*X", r);
            // With SC103 the manager now covers both 916 and 917.
            Exec("UPDATE EMPLOYEE_SECURITY SET BASH_SC = 'SC103' WHERE EMPLOYEE_CODE = 'Z16002'");
            Assert.Equal(new[] { Pwd, NoRight }, Answer(() => r = CLS_COMMON.FN_Security(916, 917), "pw:16a1", "ok"));
            // The staff member grants nothing and the dialog is cancelled after the refusal, so
            // "XX" comes back instead of a code.
            Assert.Equal("XX", r);
            Answer(() => r = CLS_COMMON.FN_Security(916, 917), "pw:16a2");
            Assert.Equal("Z16002", r);
            // the delivery form hands back who granted it
            Assert.Equal(new[] { Pwd }, Answer(() => ok = CLS_COMMON.FN_Security_Delivery(916, ref empCode), "pw:16a2"));
            Assert.True(ok);
            Assert.Equal("Z16002", empCode);
        }

        [Fact]
        public void GetEmployeeCodeByPassword_CodeAndName()
        {
            Start();
            // The pair is EMPLOYEE_CODE and LASTNAME of the employee whose LOGINPW matches; an
            // unknown password gives null.
            Assert.Equal(Tuple.Create("Z16002", "Boss16"), Util.GetEmployeeCodeByPassword("16a2"));
            Assert.Null(Util.GetEmployeeCodeByPassword("16zz"));
        }

        [Fact]
        public void Locks_TableAndCheck_OwnerSeenUntilUnlocked()
        {
            CLS_COMMON cls = Start();
            // POS 96 and table Z16T are recreated and their CHECK_LOCK rows removed, so the first
            // check sees only locks this test makes.
            Exec("DELETE FROM POS WHERE POS_ID = '96'; INSERT INTO POS (POS_ID, POS_NAME, NAME) VALUES ('96', 'POS 96', 'POS 96'); " +
                 "DELETE FROM TAB WHERE TAB_CODE = 'Z16T'; INSERT INTO TAB (TAB_CODE, NAME) VALUES ('Z16T', 'Z16 table'); DELETE FROM CHECK_LOCK WHERE TAB_CODE = 'Z16T'");
            string s1 = null, s2 = null;
            Assert.Empty(Answer(() =>
            {
                cls.FN_Lock("Z16T", "96");
                s1 = cls.FN_LockCheck("Z16T", "", "", 0, OrdCommon.TableCheckLockType.Table);
                cls.FN_Unlock("Z16T");                                  // only POS 01's own lock
                s2 = cls.FN_LockCheck("Z16T", "", "", -100, OrdCommon.TableCheckLockType.Both);
            }));
            // Both checks report POS 96 as owner, the second after the single-argument unlock.
            Assert.Equal("96", s1);
            Assert.Equal("96", s2);
            cls.FN_Unlock("Z16T", false);
            // The two-argument unlock with false sets TAB.LOCK back to N.
            Assert.Equal("N", clsDBProcess.DBSelect("SELECT LOCK FROM TAB WHERE TAB_CODE = 'Z16T'"));
            Assert.Equal("", cls.FN_LockCheck("Z16T", "", "", -100, OrdCommon.TableCheckLockType.Table));

            cls.FN_Lock("Z16T", "19000101", "00016", "96", "Z16001");
            cls.FN_Lock("Z16T", "19000101", "00016");                  // already locked: no second row
            // One row with POS 96 and Z16001 shows the second FN_Lock added nothing and left the
            // owner unchanged.
            Assert.Equal("1|96|Z16001", clsDBProcess.DBSelect("SELECT CONVERT(varchar(5), COUNT(*)) + '|' + MAX(POS_ID) + '|' + MAX(REG_EMP) FROM CHECK_LOCK WHERE TAB_CODE = 'Z16T'"));
            Assert.Equal("96", cls.FN_LockCheck("Z16T", "19000101", "00016", -100, OrdCommon.TableCheckLockType.CheckNO));
            cls.FN_Unlock("Z16T", "19000101", "00016", false);
            // After unlocking the check, the owner comes back as an empty string.
            Assert.Equal("", cls.FN_LockCheck("Z16T", "19000101", "00016", -1, OrdCommon.TableCheckLockType.CheckNO));
        }
    
        [Fact]
        public void Utilities_IniPingFormatsBusinessDateAndFtp()
        {
            CLS_COMMON cls = Start();
            // The current directory is saved so it can be restored after the instance readini
            // reads from it.
            string dir = Path.Combine(Path.GetTempPath(), "z16ini"), cwd = Directory.GetCurrentDirectory();
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "Version.ini"), "[VERSION]\nPOS=4.1.106\n[UPDATE]\nUPDATE SERVER=files.example|1|A1\n");
            // The instance readini looks for Version.ini in the current directory, so the
            // directory is switched only around that call.
            Directory.SetCurrentDirectory(dir);
            try { Assert.Equal("4.1.106", new CLS_COMMON().readini("VERSION", "POS")); }
            finally { Directory.SetCurrentDirectory(cwd); }
            Assert.Equal("files.example|1|A1", CLS_COMMON.readini(Path.Combine(dir, "Version.ini"), "UPDATE", "UPDATE SERVER"));
            // A missing key reads as an empty string, not null.
            Assert.Equal("", CLS_COMMON.readini(Path.Combine(dir, "Version.ini"), "UPDATE", "NONE"));

            Assert.True(CLS_COMMON.PingTest());   // CF135 FILED16: this machine

            // Trace: " Cola " loses its leading space and is padded to 6; "Hamburger" is cut to
            // its first 5 characters.
            Assert.Equal("Cola  ", cls.Print_String(" Cola ", 6));
            Assert.Equal("Hambu", cls.Print_String("Hamburger", 5));
            // The int overload treats 12345 as typed digits with three decimals: 12.345.
            Assert.Equal("12.345", cls.FN_Qty_Display(12345));                 // typed digits, 3 decimals of FM102
            Assert.Equal("12.345", cls.FN_Qty_Display("12.345", true));
            Assert.Equal("1,234.5", cls.FN_Qty_Display("1,234.5"));
            Assert.Equal("1,234.50", cls.FN_Qty_Display(1234.5, BASQTY.AMT_0));
            Assert.Equal("2.12", cls.FN_strRound("2.125"));                    // FM101: 2 places, to even
            // The two items are padded with "0" entries up to a count of 4.
            Assert.Equal("a|b|0|0", cls.FN_ArraytoString(new ArrayList { "a", "b" }, "|", 4));
            // The thousands separator is removed, and the empty second operand leaves the sum at
            // 1000.5.
            Assert.Equal("1000.5", cls.FN_strSUM("1,000.5", ""));
            Assert.Equal("10", cls.FN_strMulti("2.5", "4"));
            // The business day starts at 06:00, so 03:00 still counts as the previous calendar
            // day.
            Assert.Equal(DateTime.Now.AddHours(-6).ToString("yyyyMMdd"), cls.FN_HDATE());   // CF110 FILED2 0600
            Assert.Equal(DateTime.Now.AddHours(-6).AddDays(-1).ToString("yyyyMMdd"), cls.FN_HDATE(-1));

            // the FTP update: no FTP server here; the request is made and its failure reported as false
            string dest = Path.Combine(dir, "POPs.zip");
            // Nothing listens on port 1 of the loopback address, so the request fails and Download
            // returns false.
            Assert.False(cls.Download("ftp://127.0.0.1:1/POPSR/", "POPs.zip", dest, "user", "pw"));
            // The failed download leaves no file at the destination.
            Assert.False(File.Exists(dest));
        }
    }
}
