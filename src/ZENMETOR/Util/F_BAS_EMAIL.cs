/*
 * Input dialog built by POSForm.AddInput with an empty prompt; after ShowDialog callers read
 * InputText, which trims surrounding whitespace and does not check the DialogResult.
 */
namespace ZENMETOR.Util
{
    // 영수증을 보낼 e-mail 주소 입력창
    public class F_BAS_EMAIL : POSForm
    {
        private readonly System.Windows.Forms.TextBox txtEmail;

        public F_BAS_EMAIL()
        {
            Text = "E-Mail";
            txtEmail = AddInput("E-Mail", "", "txtEmail");
        }

        public string InputText
        {
            get { return txtEmail.Text.Trim(); }
        }
    }
}
