using System.Windows.Forms;

namespace ZENMETOR.Util
{
    // 암호(PWD, 가림) 또는 수량/금액(QTY, BASEAMT, AMT_0, AMT_1, 숫자만) 입력창
    // Result: 확인(카드를 읽으면 Ignore)이면 입력한 글자(빈 값이면 ""), 취소면 null
    public class F_BAS_QTY : POSForm
    {
        private readonly TextBox txtInput;

        public F_BAS_QTY(string title, string prompt, BASQTY bas)
        {
            Text = title;
            txtInput = AddInput(title, prompt, "txtInput");
            if (bas == BASQTY.PWD)
                txtInput.PasswordChar = '*';
            else
            {
                txtInput.TextAlign = HorizontalAlignment.Right;
                txtInput.KeyPress += (s, e) => e.Handled = !char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && e.KeyChar != '.';
            }
        }

        public string Result
        {
            get { return DialogResult == DialogResult.OK || DialogResult == DialogResult.Ignore ? txtInput.Text : null; }
        }
    }
}
