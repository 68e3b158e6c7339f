/*
 * Sends rows of print data to a DocumentPrinter, addressed either by a port name resolved through
 * clsConfig.GetPORT or by a printer name given directly. Both paths convert the size option to the
 * printer's size string, dispose the printer after PrintData, and rethrow any failure as
 * PrintFailedException with the original as its inner exception.
 */
using System;
using System.Collections.Generic;
using ZENMETOR.Util;
using PrintXP.POSPrinter;
using Models.Enum;

namespace POPsAPI.Helper
{
    public static class RemotePrinter
    {
        public static void PrintByPortName(string portName, List<string[]> data, int cnt, PrintSizeEnum printSize)
        {
            string sizePrint = PrintSizeEnumToString(printSize);

            try
            {
                // GetPORT runs inside the try, so a port that cannot be resolved also surfaces as
                // PrintFailedException; the using block disposes the printer even when PrintData
                // throws.
                using (var printer = new DocumentPrinter($@"{clsConfig.GetPORT(portName)}", sizePrint: sizePrint))
                {
                    printer.PrintData(data, cnt);
                }
            }
            catch (Exception ex)
            {
                throw new POPsAPI.Exceptions.PrintFailedException("Cannot print", ex);
            }
        }

        public static void Print(string printerName, List<string[]> data, int cnt, PrintSizeEnum printSize)
        {
            string sizePrint = PrintSizeEnumToString(printSize);
            try
            {
                using (var printer = new DocumentPrinter($@"{printerName}", sizePrint: sizePrint))
                {
                    printer.PrintData(data, cnt);
                }
            }
            catch (Exception ex)
            {
                throw new POPsAPI.Exceptions.PrintFailedException("Cannot print", ex);
            }
        }

        /// <summary>
        /// Option0 and Option2 both give "K00", and Option1 gives "B00"; Default and any unlisted
        /// value give an empty string, which keeps the printer's default size.
        /// </summary>
        private static string PrintSizeEnumToString(PrintSizeEnum printSize)
        {
            switch (printSize)
            {
                //default print size
                case PrintSizeEnum.Default:
                    {
                        return "";
                    }

                //default print size + Option 0
                case PrintSizeEnum.Option0:
                    {
                        return "K00";
                    }

                //default print size + Option 1
                case PrintSizeEnum.Option1:
                    {
                        return "B00";
                    }

                //default print size + Option 2
                case PrintSizeEnum.Option2:
                    {
                        return "K00";
                    }
            }

            return "";

        }
    }
}
