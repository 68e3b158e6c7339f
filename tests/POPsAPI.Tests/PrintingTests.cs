/*
 * Helpers and tests for the printer outputs the tests read: polling a condition with a time limit,
 * reading files that a writer may still hold, and collecting the PDFs a CUPS queue writes into
 * PrnDir/pdf/<queue>. Callers list a queue's PDFs before a print job and pass that list to
 * NewPdfs, which waits for new matching files and for the queue to drain. Three tests send the
 * same raw ticket through the LPT, serial and raw spooler printer classes and compare the exact
 * bytes in each capture file. DocumentPrinterTests prints a receipt of formatting rows through the
 * driver printer, reads it back with pdftotext, and draws it as a bitmap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using PrintXP.POSPrinter;
using Xunit;
using PT = CALDEFEN.clsPOSPrint.PRINTTYPE;

namespace POPsAPI.Tests
{
    // needs stubs/Printers/printers.sh start, LD_PRELOAD=$PRN_DIR/libptyioctl.so, the appSettings COM9/LPT1 and POPsAPI.dll.config (dllmap)
    public class PrintingTests
    {
        /// <summary>
        /// Output folder of the printer queues and ports; /tmp/prn when PRN_DIR is unset.
        /// </summary>
        internal static readonly string PrnDir = Environment.GetEnvironmentVariable("PRN_DIR") ?? "/tmp/prn";
        /// <summary>
        /// Code page 28591 (ISO-8859-1) turns each byte into the character of the same value, so
        /// control bytes compare exactly.
        /// </summary>
        private static readonly Encoding Bytes = Encoding.GetEncoding(28591);

        /// <summary>
        /// Calls the probe every 200 ms until it returns non-null or the seconds run out; probes
        /// return an empty string to mean found with nothing to report, and null from WaitFor means
        /// timed out.
        /// </summary>
        internal static string WaitFor(Func<string> probe, int seconds = 90)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(200))
            {
                string r = probe();
                if (r != null) return r;
            }
            return null;
        }

        // reads a file that the library may be appending to at that moment (Mono refuses a writer while a plain reader has it open)
        internal static string ReadShared(string file)
        {
            try
            {
                using (StreamReader r = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    return r.ReadToEnd();
            }
            catch (IOException) { return ""; }    // still held by its writer: read it on the next try
        }

        // the PDFs of a CUPS queue's folder: a job's printouts are the files that were not there before it ran
        internal static string[] Pdfs(string queue)
        {
            // Full paths of the queue's PDFs; throws if the folder does not exist, and later
            // listings are compared with this one by path.
            return Directory.GetFiles(Path.Combine(PrnDir, "pdf", queue), "*.pdf");
        }

        // texts of the PDFs added to the queue's folder since `before` (its files then) that hold every part:
        // waits for the first one, then for the queue to print the rest (further copies)
        internal static string[] NewPdfs(string queue, string[] before, int seconds, params string[] parts)
        {
            // Evaluated anew on each call: every PDF not in the earlier listing is converted to
            // text and kept if it holds every part; with no parts, every new PDF matches.
            Func<string[]> found = () => Pdfs(queue).Except(before).Select(DocumentPrinterTests.PdfText).Where(t => parts.All(t.Contains)).ToArray();
            // Waits for the first match only; a timeout is not an error here, since the final
            // listing then just comes back empty.
            WaitFor(() => found().Length > 0 ? "" : null, seconds);
            // Waits for the queue to drain so further copies are in the folder before the final
            // listing.
            Printed(queue);
            return found();
        }

        // waits until the CUPS queue has printed every job sent to it (further copies of a printout)
        internal static void Printed(string queue)
        {
            WaitFor(() =>
            {
                // lpstat -o lists the queue's pending jobs; empty output means nothing is left to
                // print.
                using (Process p = Process.Start(new ProcessStartInfo("lpstat", "-o " + queue) { UseShellExecute = false, RedirectStandardOutput = true }))
                    return p.StandardOutput.ReadToEnd().Trim() == "" ? "" : null;
            });
            Thread.Sleep(300);
        }

        private static void RawTicketArrives(string file, Func<POSPrinter> open)
        {
            // A random token, so the expected bytes can match only this run's ticket.
            string token = "RAW " + Guid.NewGuid().ToString("N").Substring(0, 8);
            ArrayList al = new ArrayList { "PRTF(@)", "PRTF(ALIGN,C)", token, EpsonESCCommand.PrintBarcode1(EpsonESCCommand.BarcodeType1.CODE39, "12345") };
            POSPrinter p = open();
            // PrintData returns 0 on success; one copy is asked for.
            Assert.Equal(0, p.PrintData(al, 1));
            (p as IDisposable)?.Dispose();
            string expected = "\u001B@\u001Ba\u0001" + token + "\n\u001DkE\u000512345\u001Bd\u0005\u001DV\u0000";   // ESC @, ESC a 1, text LF, GS k CODE39, feed + cut
            // The capture file may already hold earlier tickets, so the bytes are searched with
            // Contains for up to 10 seconds.
            Assert.NotNull(WaitFor(() => File.Exists(file) && Bytes.GetString(File.ReadAllBytes(file)).Contains(expected) ? "" : null, 10));
        }

        [Fact]
        public void Lpt_RawTicketReachesThePort()
        {
            RawTicketArrives(Path.Combine(PrnDir, "lpt1.bin"), () => new LPTPOSPrinter("LPT1", PT.NORMAL, "ENG"));
        }

        [Fact]
        public void Com_RawTicketReachesThePort()
        {
            // 9600 baud, 8 data bits, no parity and no handshake; the bytes land in serial.bin.
            RawTicketArrives(Path.Combine(PrnDir, "serial.bin"), () => new SerialPOSPrinter("COM9", 9600, 8, Parity.None, Handshake.None, PT.NORMAL, "ENG"));
        }

        [Fact]
        public void WinRaw_RawTicketReachesTheSpooler()
        {
            RawTicketArrives(Path.Combine(PrnDir, "R00.raw"), () => new WinRawPrinter("R00", PT.NORMAL, "ENG"));
        }
    }

    [Collection("UI")]
    public class DocumentPrinterTests
    {
        /// <summary>
        /// Rows for alignment, fonts, a store name, the token, a line, a two-column total, a
        /// reverse-print word and a barcode; the token makes the printout findable.
        /// </summary>
        private static List<string[]> Receipt(string token)
        {
            return new List<string[]>
            {
                DocumentPrinter.GetContent("FORMAT", "CENTER", ""),
                DocumentPrinter.GetContent("FONT", "BOLD5", ""),
                DocumentPrinter.GetContent("STR", "STORENAME", "PRINT TEST SHOP"),
                DocumentPrinter.GetContent("FONT", "FONT1"),
                DocumentPrinter.GetContent("FORMAT", "NEAR", ""),
                DocumentPrinter.GetContent("STR", "", token),
                DocumentPrinter.GetContent("STR", "LINE1"),
                DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", "TOTAL|12.34"),
                DocumentPrinter.GetContent("STR", "REVR", "VOID"),
                DocumentPrinter.GetContent("BARCODE", "CODE39", "2024010100012"),
            };
        }

        internal static string PdfText(string pdf)
        {
            // -layout keeps the columns in place, and the trailing - writes the text to standard
            // output.
            ProcessStartInfo psi = new ProcessStartInfo("pdftotext", "-layout \"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process p = Process.Start(psi))
            {
                string s = p.StandardOutput.ReadToEnd();
                // Standard output is read to its end before WaitForExit, so a full pipe cannot
                // stall the process.
                p.WaitForExit();
                return s;
            }
        }

        [Fact]
        public void PrintData_DrawsTheRowsOnTheDriverPrinter()
        {
            string token = "TOKEN" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
            string[] before = PrintingTests.Pdfs("R00");
            // Known for the R00 queue, and false for a printer name that does not exist.
            Assert.True(DocumentPrinter.CheckPrintDriver("R00"));
            Assert.False(DocumentPrinter.CheckPrintDriver("NO_SUCH_PRINTER"));
            using (DocumentPrinter dp = new DocumentPrinter("R00", CALDEFEN.clsPOSPrint.PRINTTYPE.RCP, "ENG"))
                dp.PrintData(Receipt(token), 1);
            // Assert.Single also proves one copy only was printed.
            string text = Assert.Single(PrintingTests.NewPdfs("R00", before, 90, token));
            Assert.Contains("TOTAL", text);
            Assert.Contains("12.34", text);
            Assert.Contains("VOID", text);
        }

        [Fact]
        public void GetBitmap_DrawsTheReceiptAsAnImage()
        {
            using (DocumentPrinter dp = new DocumentPrinter("R00", PRINTHILL.clsPOSPrint.PRINTTYPE.image, "ENG"))
            using (Bitmap small = dp.GetBitmap(Receipt("A")))
            using (Bitmap big = dp.GetBitmap(Receipt("A").Concat(Receipt("B")).ToList()))
            {
                // Two receipts draw a taller image than one.
                Assert.True(big.Height > small.Height);
                // Some pixel has red below 128, so something dark was drawn.
                Assert.Contains(Enumerable.Range(0, small.Height).SelectMany(y => Enumerable.Range(0, small.Width).Select(x => small.GetPixel(x, y))), c => c.R < 128);
            }
        }
    }
}
