/*
 * Borderless topmost wait notice shown without blocking: FN_Show displays it and forces an
 * immediate repaint so the text appears while the caller keeps its thread busy, and FN_Close
 * closes it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZENMETOR.Util
{
    // 작업 중 "잠시 기다려 주십시오" 창 (모달 아님)
    public class F_BAS_WAIT : POSForm
    {
        public F_BAS_WAIT()
        {
            FormBorderStyle = FormBorderStyle.None;
            TopMost = true;
            ClientSize = new Size(300, 80);
            AddLabel("lblWait", "Please wait...", 0, 0, 300, 80).BorderStyle = BorderStyle.FixedSingle;
        }

        public void FN_Show()
        {
            Show();
            Refresh();
        }

        public void FN_Close()
        {
            Close();
        }
    }
}
