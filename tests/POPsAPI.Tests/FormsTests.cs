using System;
using System.Windows.Forms;
using Xunit;
using ZENMETOR.Util;

namespace POPsAPI.Tests
{
    [Collection("UI")]
    public class FormsTests
    {
        // ShowDialog as the callers do; a timer inside the modal loop plays the user
        private static DialogResult Drive(Form f, Action<Func<string, Control>> user)
        {
            Exception err = null;
            Timer t = new Timer() { Interval = 100 };
            t.Tick += (s, e) =>
            {
                t.Stop();
                try { user(name => f.Controls.Find(name, true)[0]); }
                catch (Exception ex) { err = ex; f.Close(); }
            };
            t.Start();
            DialogResult r = f.ShowDialog();
            t.Dispose();
            if (err != null) throw err;
            return r;
        }

        [Fact]
        public void Message_OkCancel_ButtonsCarryTextsAndCancelGivesCancel()
        {
            using (F_BAS_MESSAGE f = new F_BAS_MESSAGE("Table", "Locked by POS 02", "New order", "Close"))
                Assert.Equal(DialogResult.Cancel, Drive(f, c =>
                {
                    Assert.Equal("New order", c("btnOK").Text);
                    ((Button)c("btnCancel")).PerformClick();
                }));
            using (F_BAS_MESSAGE f = new F_BAS_MESSAGE("Information", "Settlement failed.", MsgBtn.OKCANCEL))
                Assert.Equal(DialogResult.OK, Drive(f, c => ((Button)c("btnOK")).PerformClick()));
        }

        [Fact]
        public void Qty_Password_ResultIsTypedTextOnOk_NullOnCancel()
        {
            using (F_BAS_QTY f = new F_BAS_QTY("Security", "Enter password", BASQTY.PWD))
            {
                Assert.Equal(DialogResult.OK, Drive(f, c =>
                {
                    Assert.Equal('*', ((TextBox)c("txtInput")).PasswordChar);
                    c("txtInput").Text = "1234";
                    ((Button)c("btnOK")).PerformClick();
                }));
                Assert.Equal("1234", f.Result);
            }
            using (F_BAS_QTY f = new F_BAS_QTY("Security", "Enter password", BASQTY.PWD))
            {
                Drive(f, c => { c("txtInput").Text = "9"; ((Button)c("btnCancel")).PerformClick(); });
                Assert.Null(f.Result);
            }
        }

        [Fact]
        public void Sel_GetResult_IsTheChosenItem()
        {
            F_BAS_SEL.BAS_SEL[] items = {
                new F_BAS_SEL.BAS_SEL() { bName = "CW101", bText = "Small", bTagEx = "0.5" },
                new F_BAS_SEL.BAS_SEL() { bName = "CW102", bText = "Large", bTagEx = "1.0" } };
            using (F_BAS_SEL f = new F_BAS_SEL(items))
            {
                Assert.Equal(DialogResult.OK, Drive(f, c => ((Button)c("btnSel1")).PerformClick()));
                Assert.Equal("CW102", ((F_BAS_SEL.BAS_SEL)f.GetResult()).bName);
            }
            using (F_BAS_SEL f = new F_BAS_SEL(items))
            {
                Drive(f, c => ((Button)c("btnCancel")).PerformClick());
                Assert.Null(f.GetResult());
            }
        }

        [Fact]
        public void Wait_ShowsWithoutBlockingAndCloses()
        {
            using (F_BAS_WAIT f = new F_BAS_WAIT())
            {
                f.FN_Show();
                Assert.True(f.Visible);
                f.FN_Close();
                Assert.False(f.Visible);
            }
        }

        [Fact]
        public void Email_InputTextIsTheTypedAddress()
        {
            using (F_BAS_EMAIL f = new F_BAS_EMAIL())
            {
                Assert.Equal(DialogResult.OK, Drive(f, c =>
                {
                    c("txtEmail").Text = " guest@example.com ";
                    ((Button)c("btnOK")).PerformClick();
                }));
                Assert.Equal("guest@example.com", f.InputText);
            }
        }
    }
}
