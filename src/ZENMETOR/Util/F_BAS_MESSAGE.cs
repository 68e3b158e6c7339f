/*
 * Builds a fixed-size message dialog from the POSForm helpers. The two shorter constructors chain
 * into the four-argument one, which shows the title in bold above the message and lays out one or
 * two buttons whose DialogResult closes the form.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZENMETOR.Util
{
    // 메세지창: 확인(OK) 또는 확인/취소(OK/Cancel), 결과는 DialogResult
    public class F_BAS_MESSAGE : POSForm
    {
        public F_BAS_MESSAGE(string title, string message) : this(title, message, MsgBtn.OK) { }

        public F_BAS_MESSAGE(string title, string message, MsgBtn btn)
            : this(title, message, "OK", btn == MsgBtn.OKCANCEL ? "Cancel" : null) { }

        // okText/cancelText: 버튼 글자 (예: 새 주문 / 취소)
        public F_BAS_MESSAGE(string title, string message, string okText, string cancelText)
        {
            Text = title;
            ClientSize = new Size(420, 230);
            AddLabel("lblTitle", title, 10, 8, 400, 28).Font = new Font(Font, FontStyle.Bold);
            AddLabel("lblMessage", message, 10, 40, 400, 120);
            // A lone button is both AcceptButton and CancelButton, so Enter and Esc both return
            // OK; with two buttons Esc returns Cancel.
            if (cancelText == null)
                AcceptButton = CancelButton = AddButton("btnOK", okText, DialogResult.OK, 150, 170, 120, 50);
            else
            {
                AcceptButton = AddButton("btnOK", okText, DialogResult.OK, 80, 170, 120, 50);
                CancelButton = AddButton("btnCancel", cancelText, DialogResult.Cancel, 220, 170, 120, 50);
            }
        }
    }
}
