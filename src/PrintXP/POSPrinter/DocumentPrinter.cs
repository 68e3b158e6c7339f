/*
 * Renders a list of rows as a receipt, either page by page on a named system printer or onto a
 * single bitmap at 203 dpi. GetContent builds the rows. PrintData and GetBitmap each call Start to
 * reset the row index, alignment and font fit. Render then walks the rows, measuring each one
 * before drawing it, and keeps the font, alignment and vertical position in instance fields.
 * Because that state lives in the object, one instance renders one document at a time. A static
 * lock lets only one print job and printer lookup run at a time across all instances.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using ZENMETOR.Util;

namespace PrintXP.POSPrinter
{
    // Driver path: rows of GetContent(type, option, value) drawn with System.Drawing on a printer (PrintDocument) or a Bitmap.
    //   FORMAT NEAR|LEFT|CENTER|FAR|RIGHT            alignment of the next rows
    //   FONT   FONTn|BOLDn|UNDERLINEn (n = 0..5)     font of the next rows (the last one wins)
    //   STR    ""|STR|MEMO (wrapped), REV|REVR (white on black), ALIGNDOUBLE "a|b", ALIGNTRIPLE "a|b|c",
    //          ALIGNDOUBLEREVR, STORENAME (centred, shrunk to one line), LINE1|LINE2|LINE3 (rules; also as FONT)
    //   IMAGE  the shop logo (appSettings PrintLogo, default logo.bmp next to the program)
    //   BARCODE CODE39
    public class DocumentPrinter : IDisposable
    {
        private const float ReceiptWidth = 204f;      // 72 mm printable width of an 80 mm roll, in points
        private const int ReceiptChars = 42;          // FONT1 characters on that width
        private const float Dpi = 203f;               // thermal printer resolution for GetBitmap
        /// <summary>
        /// Point sizes for FONT0 to FONT5 before scale and fit are applied; SetFont clamps higher
        /// digits to the last entry.
        /// </summary>
        private static readonly float[] Sizes = { 7f, 8f, 10f, 12f, 14f, 16f };
        /// <summary>
        /// Filled once by the static constructor; Barcode drops every character that has no entry
        /// here.
        /// </summary>
        private static readonly Dictionary<char, int> Code39 = new Dictionary<char, int>();
        private static readonly object Spooler = new object();    // Mono loads its printer list unguarded: one print job at a time

        private readonly string _port;
        private readonly bool _rtl, _slip;
        /// <summary>
        /// 1.25 for kitchen size, otherwise 1; it multiplies every font size.
        /// </summary>
        private readonly float _scale;
        private float _fit;                           // FONT1 sized so that ReceiptChars fill the receipt width
        /// <summary>
        /// Position within the current document: Render continues from _index on the next page, so
        /// Start must run before each new document.
        /// </summary>
        private List<string[]> _rows;
        private int _index;
        private float _y;
        /// <summary>
        /// Owned by this object; SetFont disposes the previous font before creating the next one.
        /// </summary>
        private Font _font;
        /// <summary>
        /// Set by FORMAT rows and used only by single-column text rows.
        /// </summary>
        private StringAlignment _align;

        static DocumentPrinter()
        {
            // 9 elements (bar, space, ...), bit set = wide
            int[] p = { 0x034, 0x121, 0x061, 0x160, 0x031, 0x130, 0x070, 0x025, 0x124, 0x064, 0x109, 0x049, 0x148, 0x019, 0x118,
                        0x058, 0x00D, 0x10C, 0x04C, 0x01C, 0x103, 0x043, 0x142, 0x013, 0x112, 0x052, 0x007, 0x106, 0x046, 0x016,
                        0x181, 0x0C1, 0x1C0, 0x091, 0x190, 0x0D0, 0x085, 0x184, 0x0C4, 0x0A8, 0x0A2, 0x08A, 0x02A, 0x094 };
            string c = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%*";
            // Character i of c gets pattern i of p, so the two must keep the same order and
            // length.
            for (int i = 0; i < c.Length; i++) Code39[c[i]] = p[i];
        }

        /// <summary>
        /// Only the CALDEFEN overload can turn on the full slip width (for SLIP); the others,
        /// including the int and PRINTHILL ones, always use the receipt width.
        /// </summary>
        public DocumentPrinter(string port, string sizePrint) : this(port, "", sizePrint, false) { }

        public DocumentPrinter(string port, CALDEFEN.clsPOSPrint.PRINTTYPE printType, string language, string sizePrint = "")
            : this(port, language, sizePrint, printType == CALDEFEN.clsPOSPrint.PRINTTYPE.SLIP) { }

        public DocumentPrinter(string port, PRINTHILL.clsPOSPrint.PRINTTYPE printType, string language, string sizePrint = "")
            : this(port, language, sizePrint, false) { }

        public DocumentPrinter(string port, int printType, string language) : this(port, language, "", false) { }

        // language ARA = right to left; sizePrint K.. = kitchen size (larger print)
        private DocumentPrinter(string port, string language, string sizePrint, bool slip)
        {
            _port = port;
            _rtl = language == "ARA";
            _slip = slip;
            // A null sizePrint counts as empty and gives scale 1.
            _scale = (sizePrint ?? "").StartsWith("K") ? 1.25f : 1f;
        }

        public static string[] GetContent(string type, string option)
        {
            return GetContent(type, option, "");
        }

        public static string[] GetContent(string type, string option, string value)
        {
            // A null option or value becomes "", so Row never has to check for null.
            return new[] { type, option ?? "", value ?? "" };
        }

        // the first column is cut so that the row fits the receipt width in FONT1 characters
        public static string[] GetContentReceiptWidth(string type, string option, string value)
        {
            // Each column after the first costs its length plus one separator. Example: with "2"
            // and "19.00" after it, room is 42 - 2 - 6 = 34, so a 40-character first column is cut
            // to 34. If the other columns alone exceed 42, room is negative and nothing is cut.
            string[] cols = (value ?? "").Split('|');
            int room = ReceiptChars - cols.Skip(1).Sum(s => s.Length + 1);
            if (room >= 0 && cols[0].Length > room) cols[0] = cols[0].Substring(0, room);
            return GetContent(type, option, string.Join("|", cols));
        }

        public static bool CheckPrintDriver(string port)
        {
            // Null or empty names give false; otherwise the name must match an installed printer,
            // ignoring case, and the list is read under the same lock as printing.
            lock (Spooler) return !string.IsNullOrEmpty(port) && PrinterSettings.InstalledPrinters.Cast<string>().Any(p => string.Equals(p, port, StringComparison.OrdinalIgnoreCase));
        }

        public static bool CheckKitchenPrintDriver(string basPt)
        {
            return CheckPrintDriver(GetKitchenPrintPort(basPt));
        }

        // port (printer name) of this POS's kitchen printer with the printer key BAS_PT (PTnnn)
        public static string GetKitchenPrintPort(string basPt)
        {
            // Both sides are trimmed and a null key counts as empty. The first matching row wins,
            // and "" means no match, which CheckKitchenPrintDriver reports as false.
            return clsConfig.getPorts().Where(r => r["BAS_PT"].ToString().Trim() == (basPt ?? "").Trim()).Select(r => r["PORT"].ToString().Trim()).FirstOrDefault() ?? "";
        }

        public void PrintData(List<string[]> rows)
        {
            PrintData(rows, 1);
        }

        public void PrintData(List<string[]> rows, int copies)
        {
            // The lock covers all copies, so the copies of one call are not interleaved with any
            // other job of this class; each copy is a new PrintDocument whose BeginPrint resets to
            // row 0.
            lock (Spooler)
            for (int i = 0; i < copies; i++)
                using (PrintDocument doc = new PrintDocument())
                {
                    doc.PrinterSettings.PrinterName = _port;
                    doc.PrintController = new StandardPrintController();
                    doc.BeginPrint += (s, e) => Start(rows);
                    doc.PrintPage += (s, e) =>
                    {
                        e.Graphics.PageUnit = GraphicsUnit.Point;
                        // PageBounds is in hundredths of an inch and 0.72 turns it into points. An
                        // 80 mm page of about 315 hundredths is 226.8 pt, capped at 204 for
                        // receipts, while slip paper uses the full width.
                        float width = _slip ? e.PageBounds.Width * 0.72f : Math.Min(ReceiptWidth, e.PageBounds.Width * 0.72f);
                        // Render returns true while rows remain, which asks for another page that
                        // continues at _index.
                        e.HasMorePages = Render(e.Graphics, width, e.PageBounds.Height * 0.72f, true);
                    };
                    doc.Print();
                }
        }

        public Bitmap GetBitmap(List<string[]> rows)
        {
            // Two passes: the first draws nothing on a 1x1 bitmap and only learns the total height
            // in _y, the second draws on a bitmap of exactly that size.
            float height;
            using (Bitmap probe = new Bitmap(1, 1))
            using (Graphics g = Prepare(probe))
            {
                Start(rows);
                Render(g, ReceiptWidth, float.MaxValue, false);
                height = _y;
            }
            // Width is 204 × 203 / 72 = 575 pixels. A receipt 300 pt tall gives ceil(845.8) = 846
            // pixels, and an empty list still yields one pixel row.
            Bitmap bmp = new Bitmap((int)(ReceiptWidth * Dpi / 72), Math.Max(1, (int)Math.Ceiling(height * Dpi / 72)));
            using (Graphics g = Prepare(bmp))
            {
                g.Clear(Color.White);
                // Start runs again so the drawing pass begins from the first row and measures the
                // font fit on the new Graphics.
                Start(rows);
                Render(g, ReceiptWidth, float.MaxValue, true);
            }
            // The caller owns the returned bitmap and must dispose it.
            return bmp;
        }

        public object PrintRec(List<string[]> rows)
        {
            return GetBitmap(rows);
        }

        /// <summary>
        /// Releases only the current font. SetFont also calls this to drop the previous font, and
        /// the next Render after Start creates a new one.
        /// </summary>
        public void Dispose()
        {
            if (_font != null) _font.Dispose();
            _font = null;
        }

        // 1 unit = 1 point at 72 dpi, scaled up to the printer resolution (libgdiplus mismeasures text with PageUnit Point on a bitmap)
        private static Graphics Prepare(Bitmap bmp)
        {
            // At 72 dpi one pixel is one point; the scale then maps each point to 203/72 pixels,
            // so rows drawn in points land at printer resolution.
            bmp.SetResolution(72, 72);
            Graphics g = Graphics.FromImage(bmp);
            g.PageUnit = GraphicsUnit.Pixel;
            g.ScaleTransform(Dpi / 72, Dpi / 72);
            return g;
        }

        private void Start(List<string[]> rows)
        {
            _rows = rows;
            _index = 0;
            _align = StringAlignment.Near;
            // Zero makes the next Render measure FONT1 again and reset the font to FONT1 for the
            // new document.
            _fit = 0;
        }

        // draws rows from _index until the page is full; true = more pages
        private bool Render(Graphics g, float width, float height, bool draw)
        {
            if (_fit == 0)
            {
                using (Font f1 = new Font(FontFamily.GenericMonospace, Sizes[1]))
                    _fit = Math.Min(1f, ReceiptWidth / g.MeasureString(new string('0', ReceiptChars), f1).Width);
                SetFont("FONT1");
            }
            // _y restarts at 0 on each page, while _index carries on from where the previous page
            // stopped.
            for (_y = 0; _index < _rows.Count; _index++)
            {
                float h = Row(g, _rows[_index], width, false);
                // A row that does not fit moves to the next page, except when it is the first row
                // of a page, so a row taller than the page is still drawn instead of being
                // deferred forever.
                if (_y > 0 && _y + h > height) return true;
                // Each row is measured first and drawn second; FONT and FORMAT rows already take
                // effect during the measuring call.
                if (draw) Row(g, _rows[_index], width, true);
                _y += h;
            }
            return false;
        }

        private void SetFont(string option)
        {
            int n;
            // Only the last character is read as the size digit; an option without a trailing
            // digit changes nothing, and any prefix other than BOLD or UNDERLINE gives a regular
            // style.
            if (!int.TryParse(option.Substring(option.Length - 1), out n)) return;
            FontStyle style = option.StartsWith("BOLD") ? FontStyle.Bold : option.StartsWith("UNDERLINE") ? FontStyle.Underline : FontStyle.Regular;
            Dispose();
            // Digits above 5 use the largest size. Example: FONT3 at kitchen size with fit 0.85 is
            // 12 × 1.25 × 0.85 = 12.75 pt.
            _font = new Font(FontFamily.GenericMonospace, Sizes[Math.Min(n, Sizes.Length - 1)] * _scale * _fit, style);
        }

        private float Row(Graphics g, string[] r, float w, bool draw)
        {
            // Missing option or value entries read as "".
            string type = r[0], opt = r.Length > 1 ? r[1] : "", val = r.Length > 2 ? r[2] : "";
            // A LINE option draws a rule on both STR and FONT rows, so a FONT row with LINE2 is a
            // rule and leaves the font unchanged.
            if (opt.StartsWith("LINE") && (type == "STR" || type == "FONT")) return Rule(g, opt, w, draw);
            switch (type)
            {
                case "FORMAT":
                    // Anything other than CENTER, FAR or RIGHT, including LEFT and NEAR, aligns
                    // near; FORMAT and FONT rows take no height.
                    _align = opt == "CENTER" ? StringAlignment.Center : opt == "FAR" || opt == "RIGHT" ? StringAlignment.Far : StringAlignment.Near;
                    return 0;
                case "FONT":
                    SetFont(opt);
                    return 0;
                case "IMAGE":
                    return Logo(g, w, draw);
                case "BARCODE":
                    return Barcode(g, val, w, draw);
            }
            // Every other type, not only STR, is drawn as text from here on.
            Font font = _font;
            // Only ALIGN options split on '|'; any other text keeps its '|' characters.
            string[] cols = opt.StartsWith("ALIGN") ? val.Split('|') : new[] { val };
            // One column is near for MEMO, centred for STORENAME, and otherwise follows the
            // current FORMAT. Two columns are near and far, and three or more get near, centre and
            // far. Columns after the third are neither measured nor drawn.
            StringAlignment[] aligns = cols.Length == 1 ? new[] { opt == "MEMO" ? StringAlignment.Near : opt == "STORENAME" ? StringAlignment.Center : _align }
                : cols.Length == 2 ? new[] { StringAlignment.Near, StringAlignment.Far } : new[] { StringAlignment.Near, StringAlignment.Center, StringAlignment.Far };
            if (opt == "STORENAME")
            {
                float sw = g.MeasureString(val, font).Width;
                // Shrinks in proportion: a 10 pt name that measures 250 pt on a 204 pt row becomes
                // 8.16 pt; this temporary font is disposed at the end of the row.
                if (sw > w) font = new Font(font.FontFamily, font.Size * w / sw, font.Style);
            }
            float h = font.GetHeight(g);
            using (StringFormat f = new StringFormat())
            {
                // Right to left applies only to single-column rows.
                if (_rtl && cols.Length == 1) f.FormatFlags = StringFormatFlags.DirectionRightToLeft;
                for (int i = 0; i < cols.Length && i < aligns.Length; i++)
                    h = Math.Max(h, g.MeasureString(cols[i], font, (int)w, f).Height);
                if (draw)
                {
                    // REV and REVR match by prefix and ALIGNDOUBLEREVR by suffix; they draw a
                    // black band over the full row width with white text.
                    bool rev = opt.StartsWith("REV") || opt.EndsWith("REVR");
                    if (rev) g.FillRectangle(Brushes.Black, 0, _y, w, h);
                    for (int i = 0; i < cols.Length && i < aligns.Length; i++)
                    {
                        f.Alignment = aligns[i];
                        // Every column is drawn in the same full-width rectangle, and only its
                        // alignment places it.
                        g.DrawString(cols[i], font, rev ? Brushes.White : Brushes.Black, new RectangleF(0, _y, w, h), f);
                    }
                }
            }
            if (font != _font) font.Dispose();
            return h;
        }

        private float Rule(Graphics g, string opt, float w, bool draw)
        {
            float h = _font.GetHeight(g) / 2;
            if (draw)
                using (Pen pen = new Pen(Color.Black, opt == "LINE3" ? 2f : 0.5f))
                {
                    g.DrawLine(pen, 0, _y + h / 2, w, _y + h / 2);
                    if (opt == "LINE2") g.DrawLine(pen, 0, _y + h / 2 + 2, w, _y + h / 2 + 2);
                }
            return h;
        }

        private float Logo(Graphics g, float w, bool draw)
        {
            // The setting is combined with the program's base directory; Path.Combine keeps an
            // absolute setting as it stands.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["PrintLogo"] ?? "logo.bmp");
            // With no logo file the row takes no height.
            if (!File.Exists(path)) return 0;
            // The file is opened again on both the measuring and the drawing pass.
            using (Image img = Image.FromFile(path))
            {
                // Pixels become points through the image's own resolution, capped at the row
                // width, and the height keeps the aspect ratio. An image 384 px wide at 203 dpi is
                // 136.2 pt wide and is drawn centred.
                float iw = Math.Min(w, img.Width * 72f / img.HorizontalResolution), ih = img.Height * iw / img.Width;
                if (draw) g.DrawImage(img, (w - iw) / 2, _y, iw, ih);
                return ih;
            }
        }

        private float Barcode(Graphics g, string val, float w, bool draw)
        {
            // After upper-casing, characters without a pattern and any '*' are dropped, then '*'
            // marks both ends; an empty value still prints the two end characters.
            string data = "*" + new string(val.ToUpperInvariant().Where(Code39.ContainsKey).Where(ch => ch != '*').ToArray()) + "*";
            // 16 units are budgeted per character, and a unit is capped at 1 pt. Example: "*A12*"
            // needs 80 units, so on 204 pt the unit stays 1 and the code starts at x = (204 - 80)
            // / 2 = 62.
            float unit = Math.Min(1f, w / (data.Length * 16)), h = 36f;
            float x = (w - data.Length * 16 * unit) / 2;
            if (draw)
                foreach (char ch in data)
                {
                    for (int i = 0; i < 9; i++)
                    {
                        // Bits are read from bit 8 down to bit 0; a set bit makes the element
                        // three units wide, even positions are bars and odd ones spaces.
                        float ew = ((Code39[ch] >> (8 - i)) & 1) == 1 ? 3 * unit : unit;
                        if (i % 2 == 0) g.FillRectangle(Brushes.Black, x, _y, ew, h);
                        x += ew;
                    }
                    x += unit;
                }
            // 36 pt of bars plus 4 pt of space below them.
            return h + 4;
        }
    }
}
