/*
 * Turns a receipt, given as an ArrayList of text lines and PRTF(...) control lines, into one
 * ESC/POS byte stream and hands it to a port. POSPrinter builds the bytes. Each copy starts with
 * the code-table selection, each line goes through Encode, and a feed and cut are added when no
 * line asked for a cut. The finished buffer goes to Send in a single call. Each subclass
 * implements Send for a serial port, a device path or the Windows spooler. PrintData turns Send's
 * result and its exceptions into the codes 0, -1 and -4.
 */
using System;
using System.Collections;
using System.Configuration;
using System.IO;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32.SafeHandles;
using PRINTTYPE = CALDEFEN.clsPOSPrint.PRINTTYPE;

namespace PrintXP.POSPrinter
{
    // ESC/POS 프린터 (raw path): ArrayList 의 텍스트 줄과 PRTF(...) 코드를 바이트로 바꿔 포트로 보낸다
    public abstract class POSPrinter
    {
        protected readonly string Port;
        protected readonly PRINTTYPE PrintType;
        private readonly Encoding _enc;
        /// <summary>
        /// Empty unless the language is "ARA", where it holds ESC t 50. It is written at the start
        /// of each copy and again after every PRTF(@), because ESC @ resets the printer's character
        /// table.
        /// </summary>
        private readonly byte[] _codeTable;

        protected POSPrinter(string port, PRINTTYPE printType, string language)
        {
            Port = port;
            PrintType = printType;
            bool ara = language == "ARA";
            _enc = Encoding.GetEncoding(ara ? 1256 : 437);
            _codeTable = ara ? new byte[] { 0x1B, 0x74, 50 } : new byte[0];   // ESC t 50 = WPC1256
        }

        /// <summary>
        /// Customer displays (CDP, CDPUSB) get no line feed after text and no automatic feed and
        /// cut.
        /// </summary>
        private bool IsDisplay { get { return PrintType == PRINTTYPE.CDP || PrintType == PRINTTYPE.CDPUSB; } }

        // 설정 (appSettings) 으로 포트 이름을 장치 경로로 바꾼다: <add key="COM9" value="/tmp/prn/ttyS_R00"/>
        protected static string DevicePath(string port)
        {
            // A port with no appSettings entry is used unchanged, so "LPT1" stays "LPT1" unless it
            // is mapped, for example to a device file.
            return ConfigurationManager.AppSettings[port] ?? port;
        }

        // 0 = 출력, -1 = 장치 오류, -4 = 시간 초과
        public int PrintData(ArrayList data, int copies)
        {
            // All copies are collected in one buffer and sent in one Send call. With copies of
            // zero or less, an empty array is still sent.
            MemoryStream buf = new MemoryStream();
            for (int c = 0; c < copies; c++)
            {
                bool cut = false;
                buf.Write(_codeTable, 0, _codeTable.Length);
                foreach (object o in data)
                {
                    string line = Convert.ToString(o);
                    // Only the raw prefix "PRTF(CUT" is matched. Any such line in a copy stops
                    // that copy from getting the automatic cut.
                    cut |= line.StartsWith("PRTF(CUT");
                    byte[] b = Encode(line);
                    buf.Write(b, 0, b.Length);
                }
                // ESC d 5 prints and feeds five lines, then GS V 0 makes a full cut. This runs per
                // copy, so two copies without PRTF(CUT) are cut apart.
                if (!cut && !IsDisplay)
                    buf.Write(new byte[] { 0x1B, 0x64, 5, 0x1D, 0x56, 0 }, 0, 6);
            }
            try
            {
                // A false from Send maps to -1. Exceptions other than the ones caught below reach
                // the caller.
                return Send(buf.ToArray()) ? 0 : -1;
            }
            catch (TimeoutException)
            {
                // SerialPOSPrinter's 10-second WriteTimeout raises this.
                return -4;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return -1;      // 포트를 열 수 없음
            }
        }

        protected abstract bool Send(byte[] data);

        private byte[] Encode(string line)
        {
            // A control line is "PRTF(NAME)" or "PRTF(NAME,ARG)", and the Substring strips "PRTF("
            // and ")". For example, "PRTF(ALIGN,C)" gives NAME "ALIGN" and ARG "C". Control lines
            // never get a line feed.
            if (line.StartsWith("PRTF(") && line.EndsWith(")"))
            {
                string[] a = line.Substring(5, line.Length - 6).Split(',');
                string arg = a.Length > 1 ? a[1].Trim() : "";
                int n;
                // A missing or non-numeric argument leaves n at 0, so PRTF(BOLD1) turns bold off.
                int.TryParse(arg, out n);
                switch (a[0].Trim())
                {
                    case "@": return Concat(new byte[] { 0x1B, 0x40 }, _codeTable);
                    case "ALIGN": return new byte[] { 0x1B, 0x61, (byte)(arg == "C" ? 1 : arg == "R" ? 2 : 0) };
                    // GS ! holds the width multiplier minus one in the high nibble and the height
                    // multiplier minus one in the low nibble. n is clamped to 0..8, and 0 and 1
                    // pass through unchanged (1 gives double height only). For example, n = 3
                    // gives (2 << 4) | 2 = 0x22, which is triple width and height.
                    case "FONT": n = Math.Min(Math.Max(n, 0), 8); return new byte[] { 0x1D, 0x21, (byte)(n <= 1 ? n : ((n - 1) << 4) | (n - 1)) };
                    case "BOLD1": return new byte[] { 0x1B, 0x45, (byte)(n > 0 ? 1 : 0) };
                    case "LINE": return new byte[] { 0x1B, 0x2D, (byte)Math.Min(n, 2) };
                    case "LINEFEED": return new byte[] { 0x1B, 0x64, (byte)n };
                    case "CUT": return new byte[] { 0x1D, 0x56, (byte)(arg == "P" ? 1 : 0) };
                    // FS p prints a stored NV image in normal mode. The argument is zero-based, so
                    // PRTF(IMAGE,0) prints image 1.
                    case "IMAGE": return new byte[] { 0x1C, 0x70, (byte)(n + 1), 0 };
                    // ESC p 0 25 250 pulses drawer pin 2 on for 50 ms and off for 500 ms, since
                    // each unit is 2 ms.
                    case "CASH": return new byte[] { 0x1B, 0x70, 0, 25, 250 };
                    case "COLOR": return new byte[] { 0x1B, 0x72, (byte)(n > 0 ? 1 : 0) };
                    case "REVR": return new byte[] { 0x1D, 0x42, (byte)(n > 0 ? 1 : 0) };
                }
                // An unknown command name yields no bytes, so the line is dropped.
                return new byte[0];
            }
            // A line that already holds ESC, FS or GS, such as the output of
            // EpsonESCCommand.PrintBarcode1, passes through char by char. It gets no code-page
            // conversion and no line feed, and each char keeps only its low 8 bits.
            if (line.IndexOfAny(new[] { '\x1B', '\x1C', '\x1D' }) >= 0)
            {
                byte[] raw = new byte[line.Length];
                for (int i = 0; i < line.Length; i++) raw[i] = (byte)line[i];
                return raw;
            }
            // Plain text is encoded in code page 1256 or 437 and ends with LF, except on a
            // customer display.
            return Concat(_enc.GetBytes(line), IsDisplay ? new byte[0] : new byte[] { 0x0A });
        }

        private static byte[] Concat(byte[] a, byte[] b)
        {
            byte[] r = new byte[a.Length + b.Length];
            a.CopyTo(r, 0);
            b.CopyTo(r, a.Length);
            return r;
        }
    }

    public class SerialPOSPrinter : POSPrinter, IDisposable
    {
        private readonly SerialPort _serial;

        public SerialPOSPrinter(string port, int baudRate, int dataBits, Parity parity, Handshake handshake, PRINTTYPE printType, string language)
            : base(port, printType, language)
        {
            // The port name goes through DevicePath first. The port uses one stop bit and a
            // 10-second write timeout.
            _serial = new SerialPort(DevicePath(port), baudRate, parity, dataBits, StopBits.One) { Handshake = handshake, WriteTimeout = 10000 };
        }

        protected override bool Send(byte[] data)
        {
            // The port is opened on the first Send and stays open until Dispose. A port held
            // elsewhere throws UnauthorizedAccessException, which PrintData reports as -1.
            if (!_serial.IsOpen) _serial.Open();
            _serial.Write(data, 0, data.Length);
            return true;
        }

        public void Dispose()
        {
            _serial.Dispose();
        }
    }

    // LPTn (또는 공유 프린터 경로) 에 직접 쓴다; Windows 는 장치 이름을 FileStream 으로 열 수 없어 CreateFile 을 쓴다
    public class LPTPOSPrinter : POSPrinter
    {
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern SafeFileHandle CreateFile(string name, uint access, uint share, IntPtr security, uint disposition, uint flags, IntPtr template);

        public LPTPOSPrinter(string port, PRINTTYPE printType, string language) : base(port, printType, language) { }

        protected override bool Send(byte[] data)
        {
            string path = DevicePath(Port);
            bool win = Environment.OSVersion.Platform == PlatformID.Win32NT;
            // CreateFile asks for GENERIC_WRITE (0x40000000), no sharing and OPEN_EXISTING (3). A
            // missing or busy device therefore gives an invalid handle, which returns false,
            // instead of creating a file.
            SafeFileHandle h = win ? CreateFile(path, 0x40000000, 0, IntPtr.Zero, 3, 0, IntPtr.Zero) : null;
            if (h != null && h.IsInvalid) return false;
            FileStream fs = win
                ? new FileStream(h, FileAccess.Write)
                : new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write);
            using (fs)
            {
                // An ordinary file is appended to with each job rather than overwritten. Devices
                // that cannot seek skip this step.
                if (fs.CanSeek) fs.Seek(0, SeekOrigin.End);
                fs.Write(data, 0, data.Length);
            }
            return true;
        }
    }

    // Windows 스풀러에 RAW 데이터로 보낸다
    public class WinRawPrinter : POSPrinter
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct DOCINFOA
        {
            [MarshalAs(UnmanagedType.LPStr)] public string pDocName;
            [MarshalAs(UnmanagedType.LPStr)] public string pOutputFile;
            [MarshalAs(UnmanagedType.LPStr)] public string pDataType;
        }

        [DllImport("winspool.drv", EntryPoint = "OpenPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true)]
        private static extern bool OpenPrinter(string printerName, out IntPtr hPrinter, IntPtr defaults);
        [DllImport("winspool.drv", EntryPoint = "StartDocPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true)]
        private static extern bool StartDocPrinter(IntPtr hPrinter, int level, [In] ref DOCINFOA di);
        [DllImport("winspool.drv", SetLastError = true, ExactSpelling = true)]
        private static extern bool StartPagePrinter(IntPtr hPrinter);
        [DllImport("winspool.drv", SetLastError = true, ExactSpelling = true)]
        private static extern bool WritePrinter(IntPtr hPrinter, byte[] bytes, int count, out int written);
        [DllImport("winspool.drv", SetLastError = true, ExactSpelling = true)]
        private static extern bool EndPagePrinter(IntPtr hPrinter);
        [DllImport("winspool.drv", SetLastError = true, ExactSpelling = true)]
        private static extern bool EndDocPrinter(IntPtr hPrinter);
        [DllImport("winspool.drv", SetLastError = true, ExactSpelling = true)]
        private static extern bool ClosePrinter(IntPtr hPrinter);

        public WinRawPrinter(string port, PRINTTYPE printType, string language) : base(port, printType, language) { }

        protected override bool Send(byte[] data)
        {
            IntPtr h;
            if (!OpenPrinter(Port, out h, IntPtr.Zero)) return false;
            try
            {
                // Data type RAW makes the spooler pass the ESC/POS bytes on unchanged.
                DOCINFOA di = new DOCINFOA { pDocName = "POS", pDataType = "RAW" };
                if (!StartDocPrinter(h, 1, ref di)) return false;
                int written;
                bool ok = StartPagePrinter(h) && WritePrinter(h, data, data.Length, out written) && written == data.Length && EndPagePrinter(h);
                // EndDocPrinter runs whenever StartDocPrinter succeeded, even after a failed page
                // call or a short write. True needs both it and the page chain to succeed.
                return EndDocPrinter(h) && ok;
            }
            finally
            {
                ClosePrinter(h);
            }
        }
    }
}
