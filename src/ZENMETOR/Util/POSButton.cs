/*
 * Button that paints images over its normal appearance. Each setter calls Invalidate so a changed
 * image is repainted at once, and OnPaint draws after the base button so images sit above its text
 * and background.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZENMETOR.Util
{
    // POS 화면 버튼: CImage = 버튼 내용 그림(가운데), IMGLOCK = 잠김 표시 그림(오른쪽 위)
    public class POSButton : Button
    {
        private Image _cImage;
        private Image _imgLock;

        public Image CImage { get { return _cImage; } set { _cImage = value; Invalidate(); } }
        public Image IMGLOCK { get { return _imgLock; } set { _imgLock = value; Invalidate(); } }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_cImage != null)
                e.Graphics.DrawImage(_cImage, (Width - _cImage.Width) / 2, (Height - _cImage.Height) / 2, _cImage.Width, _cImage.Height);
            if (_imgLock != null)
                e.Graphics.DrawImage(_imgLock, Width - _imgLock.Width - 2, 2, _imgLock.Width, _imgLock.Height);
        }
    }
}
