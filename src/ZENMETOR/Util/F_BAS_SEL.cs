/*
 * Shows one POSButton per item in a grid of at most four columns. A click stores the item in
 * _result before the button's OK result closes the dialog, and GetResult returns it boxed as
 * object, so callers cast it back to BAS_SEL.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZENMETOR.Util
{
    // 선택창: 항목마다 버튼 하나, 누른 항목이 결과 (GetResult, 취소면 null)
    public class F_BAS_SEL : POSForm
    {
        public struct BAS_SEL
        {
            public string bName;   // 코드
            public string bText;   // 버튼 글자
            public string bTagEx;  // 부가 값
        }

        private const int COLS = 4, BW = 130, BH = 70;
        private object _result;

        public F_BAS_SEL(BAS_SEL[] items)
        {
            StartPosition = FormStartPosition.Manual;
            // Rows round up: 5 items give (5 + 3) / 4 = 2 rows, and at least one row is kept.
            int rows = Math.Max(1, (items.Length + COLS - 1) / COLS);
            // At least two columns of width are kept so the Cancel button has room: 1 item still
            // gives 2 * 140 + 10 = 290 pixels.
            int cols = Math.Max(2, Math.Min(COLS, items.Length));
            ClientSize = new Size(cols * (BW + 10) + 10, rows * (BH + 10) + 70);
            for (int i = 0; i < items.Length; i++)
            {
                // Copied into a per-iteration local so each click handler captures its own item.
                BAS_SEL item = items[i];
                AddButton("btnSel" + i, item.bText, DialogResult.OK, 10 + (i % COLS) * (BW + 10), 10 + (i / COLS) * (BH + 10), BW, BH)
                    .Click += (s, e) => _result = item;
            }
            // Placed in the 70-pixel strip below the grid, at the bottom right of the computed
            // client area.
            CancelButton = AddButton("btnCancel", "Cancel", DialogResult.Cancel, ClientSize.Width - 130, ClientSize.Height - 55, 120, 45);
        }

        public object GetResult()
        {
            return DialogResult == DialogResult.OK ? _result : null;
        }
    }
}
