/*
 * Base for the dialogs here: the constructor sets fixed style, centring and font, and the
 * protected helpers create controls at absolute pixel positions, add them to Controls and return
 * them so derived forms can change fonts or attach events. AddInput lays out a complete input
 * dialog and resets ClientSize, so derived forms call it from their constructor.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZENMETOR.Util
{
    // POS 화면/대화상자 공통 바탕: 크기 고정, 화면 가운데, 제목은 창 안의 라벨로 표시
    public class POSForm : Form
    {
        public POSForm()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            BackColor = Color.WhiteSmoke;
            // Set before any child is added; labels inherit this font, and the bold titles are
            // derived from it.
            Font = new Font(FontFamily.GenericSansSerif, 11f);
        }

        protected Label AddLabel(string name, string text, int x, int y, int w, int h)
        {
            Label lbl = new Label() { Name = name, Text = text, TextAlign = ContentAlignment.MiddleCenter };
            lbl.SetBounds(x, y, w, h);
            Controls.Add(lbl);
            return lbl;
        }

        protected POSButton AddButton(string name, string text, DialogResult result, int x, int y, int w, int h)
        {
            // Because each button carries a DialogResult, a click closes a modal dialog with that
            // result without a Click handler.
            POSButton btn = new POSButton() { Name = name, Text = text, DialogResult = result, FlatStyle = FlatStyle.Flat, BackColor = Color.White };
            btn.SetBounds(x, y, w, h);
            Controls.Add(btn);
            return btn;
        }

        // 제목 + 입력칸 + 확인/취소 (F_BAS_QTY, F_BAS_EMAIL)
        protected TextBox AddInput(string title, string prompt, string inputName)
        {
            // Overrides any ClientSize set before the call.
            ClientSize = new Size(360, 210);
            AddLabel("lblTitle", title, 10, 8, 340, 28).Font = new Font(Font, FontStyle.Bold);
            AddLabel("lblMessage", prompt, 10, 40, 340, 40);
            TextBox txt = new TextBox() { Name = inputName };
            txt.SetBounds(20, 90, 320, 28);
            Controls.Add(txt);
            // Enter and Esc close with OK or Cancel even while the text box has focus.
            AcceptButton = AddButton("btnOK", "OK", DialogResult.OK, 60, 140, 110, 50);
            CancelButton = AddButton("btnCancel", "Cancel", DialogResult.Cancel, 190, 140, 110, 50);
            return txt;
        }
    }
}
