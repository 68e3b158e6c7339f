/*
 * Builds fixed-width text lines for printed checks, and sends prepared line lists to kitchen,
 * receipt or cash printers. The alignment helpers pad or cut each column by the width GetByteLen
 * reports. When clsConfig.CFLang is "ARA", most of them mirror the column order so the line reads
 * right to left. PrintoutInternal reads a message-type header off a line list, picks a printer
 * class from the configured port text and hands the remaining lines to PrintData. MakeCheckBill
 * loads one check's header, items, sizes, sub-lines and modifiers in one query batch, fills a
 * TABLEINFO and calls Direct_MakeEachCheck once per copy, with the prtTF and Reloaded fields
 * carrying state between calls.
 */
using System;
using System.IO.Ports;
using System.Data;
using System.Text;




namespace POPsAPI.Common
{
    public partial class OrdCommon
    {
        /// <summary>
        /// 스트링 왼쪽 오른쪽 분리자로 조정하는 함수
        /// </summary>
        /// <param name="_leftstr"></param>
        /// <param name="_strLeftSepar"></param>
        /// <param name="_rightstr"></param>
        /// <param name="_maxlength"></param>
        /// <returns></returns>
        private string aligndouble(string _leftstr, string _strLeftSepar, string _rightstr, int _maxlength)
        {
            // Joins a label, a separator and a value into one line of _maxlength columns. All
            // padding goes between the separator and the value, so the value ends at the right
            // edge. The fit test and the padding use GetByteLen, but the overflow cut counts
            // string characters.
            string result_str = "";

            // In the ARA layout the value comes first and the label last, so the line reads right
            // to left.
            if (ZENMETOR.Util.clsConfig.CFLang == "ARA")
            {
                // The separator is reversed character by character, because Insert(0, ...) puts
                // each next character in front; for example ": " becomes " :".
                char[] cArray = _strLeftSepar.ToCharArray();
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < cArray.Length; i++)
                {
                    sb.Insert(0, cArray[i]);
                }
                string str = sb.ToString();

                // The test "sum < _maxlength + 1" means "sum <= _maxlength", so an exact fit takes
                // the padded path with zero spaces.
                if (ZENMETOR.Util.clsUtil.GetByteLen(_leftstr) + ZENMETOR.Util.clsUtil.GetByteLen(_rightstr) + ZENMETOR.Util.clsUtil.GetByteLen(_strLeftSepar) < _maxlength + 1)
                {
                    int num_of_space = _maxlength - (ZENMETOR.Util.clsUtil.GetByteLen(_leftstr) + ZENMETOR.Util.clsUtil.GetByteLen(_strLeftSepar)) - ZENMETOR.Util.clsUtil.GetByteLen(_rightstr);
                    string temp_space = "";
                    for (int i = 0; i < num_of_space; i++) temp_space += " ";

                    result_str = _rightstr + temp_space + str + _leftstr;
                }
                else
                {
                    // Too wide: the parts are joined with no padding and cut to _maxlength
                    // characters, so the tail of the label is what gets lost.
                    result_str = _rightstr + str + _leftstr;

                    if (result_str.Length > _maxlength)
                        result_str = result_str.Substring(0, _maxlength);
                }

                return result_str;
            }


            if (ZENMETOR.Util.clsUtil.GetByteLen(_leftstr) + ZENMETOR.Util.clsUtil.GetByteLen(_strLeftSepar) + ZENMETOR.Util.clsUtil.GetByteLen(_rightstr) < _maxlength + 1)
            {
                // Example: label "Total" (5), separator ":" (1), value "12.00" (5) and width 20
                // give 20 - 6 - 5 = 9 spaces, so the line is "Total:" plus nine spaces plus
                // "12.00".
                int num_of_space = _maxlength - (ZENMETOR.Util.clsUtil.GetByteLen(_leftstr) + ZENMETOR.Util.clsUtil.GetByteLen(_strLeftSepar)) - ZENMETOR.Util.clsUtil.GetByteLen(_rightstr);
                string temp_space = "";
                for (int i = 0; i < num_of_space; i++) temp_space += " ";

                result_str = _leftstr + _strLeftSepar + temp_space + _rightstr;
            }
            else
            {
                // Too wide: the parts are joined with no padding and cut from the right, so the
                // value loses its tail.
                result_str = _leftstr + _strLeftSepar + _rightstr;
                if (result_str.Length > _maxlength)
                    result_str = result_str.Substring(0, _maxlength);
            }

            return result_str;
        }

        /// <summary>
        /// 스트링 왼쪽 오른쪽 분리자로 괄호 스트링
        /// </summary>
        /// <param name="_leftstr"></param>
        /// <param name="_rightstr"></param>
        /// <param name="_maxlength"></param>
        /// <returns></returns>
        private string aligndoubleleft(string _leftstr, string _rightstr, int _maxlength) {
            // Puts label and value side by side with a fixed gap. In the ARA layout the pair is
            // then right-aligned to _maxlength; otherwise it is returned without padding.
            string result_str = "";

            if (ZENMETOR.Util.clsConfig.CFLang == "ARA") {
                if (ZENMETOR.Util.clsUtil.GetByteLen(_leftstr) + ZENMETOR.Util.clsUtil.GetByteLen(_rightstr) < _maxlength + 1) {
                    // Two spaces separate the parts here, against one space in the other layout.
                    result_str += _leftstr + "  " + _rightstr;

                    string spaceStr = string.Empty;
                    // The pad count uses string.Length rather than GetByteLen. Example: width 20
                    // with "Tax" + two spaces + "1.50" is 9 characters, so 11 spaces go in front.
                    for (int i = 0; i < _maxlength - result_str.Length; i++) {
                        spaceStr += " ";
                    }
                    result_str = spaceStr + result_str;
                }
                else {
                    // Too wide: the value is put before the label with no gap. The result is then
                    // either cut to _maxlength characters or right-aligned by padding in front.
                    result_str = _rightstr + _leftstr;

                    if (result_str.Length > _maxlength)
                        result_str = result_str.Substring(0, _maxlength);
                    else {
                        string spaceStr = string.Empty;
                        for (int i = 0; i < _maxlength - result_str.Length; i++) {
                            spaceStr += " ";
                        }
                        result_str = spaceStr + result_str;
                    }
                }

                return result_str;
            }
            else {
                if (ZENMETOR.Util.clsUtil.GetByteLen(_leftstr) + ZENMETOR.Util.clsUtil.GetByteLen(_rightstr) < _maxlength + 1) {
                    // Outside ARA the pair is only joined with one space; the result can be
                    // shorter than _maxlength and is not padded.
                    result_str += _leftstr + " " + _rightstr;
                }
                else {
                    // Too wide: the parts are joined without a gap and cut to _maxlength
                    // characters.
                    result_str = _leftstr + _rightstr;

                    if (result_str.Length > _maxlength)
                        result_str = result_str.Substring(0, _maxlength);
                }
            }

            return result_str;
        }


        /// <summary>
        /// String.Format()으로 해결할 수 없는 한글-숫자 혼합 문자열의 자릿수 조정
        /// </summary>
        /// <param name="_strMenuName"></param>
        /// <param name="_strSPrice"></param>
        /// <param name="_strQty"></param>
        /// <param name="_strPrice"></param>
        /// <param name="_intMaxLength"></param>
        /// <param name="_strType"></param>
        /// <returns></returns>
        public string RecpForm(string _strMenuName, string _strSPrice, string _strQty, string _strPrice, int _intMaxLength, string _strType)
        {
            // Builds one item line of name, second price, quantity and price columns, with
            // _strType setting the widths. Empty or "S" give quantity 5 and price 10, "M" drops
            // the quantity column, and "R" uses 11 for both. The name gets what is left after one
            // quantity column and two price columns.
            int qty_length         = 0;
            int price_length       = 0;
            int menunameprint_size = 0;

            if (string.IsNullOrEmpty(_strType))
            {
                qty_length         = 5;
                price_length       = 10;
                // Example: _intMaxLength 42 gives a name column of 42 - 5 - 20 = 17.
                menunameprint_size = _intMaxLength - qty_length - (price_length * 2);
            }
            else if (_strType == "S")
            {
                qty_length         = 5;
                price_length       = 10;
                menunameprint_size = _intMaxLength - qty_length - (price_length * 2);
            }
            else if (_strType == "M")
            {
                qty_length         = 0;
                price_length       = 10;
                // Example: with width 42 the name column is 42 - 0 - 20 = 22.
                menunameprint_size = _intMaxLength - qty_length - (price_length * 2);
            }
            else if (_strType == "R")
            {
                qty_length         = 11;
                price_length       = 11;
                // Example: with width 42 the name column is 42 - 11 - 22 = 9.
                menunameprint_size = _intMaxLength - qty_length - (price_length * 2);
            }
            
            // Any _strType other than null, empty, "S", "M" or "R" leaves all three widths at
            // zero. Each number column is right-aligned by padding in front; the gate compares
            // string.Length while the pad count uses GetByteLen. A value longer than its column is
            // kept whole, which pushes the rest of the line right. With "M" the quantity width is
            // zero, so a non-empty quantity is appended unpadded.
            if (_strQty.Length <= qty_length)
            {
                string blank = "";
                // Example: quantity "3" with width 5 gets four spaces in front, giving "    3".
                for (int i = ZENMETOR.Util.clsUtil.GetByteLen(_strQty); i < qty_length; i++) blank += " ";
                _strQty = blank + _strQty;
            }

            if (_strPrice.Length <= price_length)
            {
                string blank = "";
                for (int i = ZENMETOR.Util.clsUtil.GetByteLen(_strPrice); i < price_length; i++) blank += " ";

                if (_strType == "M")
                {
                    // With type "M", a price that str2float reads as zero is replaced by the blank
                    // alone, so the amount is not shown.
                    _strPrice = blank + ((ZENMETOR.Util.clsUtil.str2float(_strPrice) == 0)? "" : _strPrice);
                }
                else
                {
                    _strPrice = blank + _strPrice;
                }
            }
            if (_strSPrice.Length <= price_length)
            {
                string blank = "";

                for (int i = ZENMETOR.Util.clsUtil.GetByteLen(_strSPrice); i < price_length; i++) blank += " ";
                _strSPrice = blank + _strSPrice;
            }

            // The name is left-aligned: padded after when it fits, otherwise cut to the column
            // width in bytes.
            int strLenBytes = ZENMETOR.Util.clsUtil.GetByteLen(_strMenuName);
            if (strLenBytes <= menunameprint_size)
            {
                string blank = "";
                for (int i = strLenBytes; i < menunameprint_size; i++) blank += " ";			
                _strMenuName += blank;
            }
            else    // 범위를 벗어나는 경우 Byte 수로 자르기; SW-2120
            {
                // 영문 또는 숫자가 아닌 글자는 2Byte; 따라서, 바이트 단위로 잘라야 함
                // Encoding.Default : 영문 1바이트, 한글 2바이트, BIG5 형식의 중국어
                byte[] orgMenuByte = System.Text.Encoding.Default.GetBytes(_strMenuName);
                // Copies exactly menunameprint_size bytes from the front of the encoded name; this
                // branch runs only when GetByteLen reported more than that many.
                byte[] tmpByte     = new byte[menunameprint_size];
                for (int i = 0; i < tmpByte.Length; i++) tmpByte[i] = orgMenuByte[i];

                string cutedMenuName = System.Text.Encoding.Default.GetString(tmpByte);

                // 자른 메뉴명의 마지막 문자가 깨진 문자일 경우 제외
                if ((cutedMenuName.Length > 0) && (cutedMenuName.Substring(cutedMenuName.Length - 1, 1) == "?"))
                    cutedMenuName = cutedMenuName.TrimEnd('?') ?? "";

                // TrimEnd drops every trailing '?', including any that were part of the name
                // itself, and the trimmed name is not padded again.
                _strMenuName = cutedMenuName;
            }

            // Column order is name, second price, quantity, price.
            return _strMenuName + _strSPrice + _strQty + _strPrice;
        }

        /// <summary>
        /// String.Format()으로 해결할 수 없는 한글-숫자 혼합 문자열의 자릿수 조정
        /// </summary>
        /// <param name="_qty"></param>
        /// <param name="_menuname"></param>
        /// <param name="_price"></param>
        /// <param name="_maxlength"></param>
        /// <returns></returns>
        public string RecpForm(string _qty, string _menuname, string _price, int _maxlength)
        {
            // Builds a quantity, name, price line. The name column is the width left after a
            // 5-wide quantity and a 10-wide price; for example 42 - 5 - 10 = 27.
            int qty_length = 5;
            int price_length = 10;
            int menunameprint_size = _maxlength - qty_length - price_length; //SPL-32
            // The ARA layout mirrors the line: the output order is price, name, quantity, with
            // quantity and name right-aligned and price left-aligned.
            if (ZENMETOR.Util.clsConfig.CFLang == "ARA")
            {
                if (_qty.Length <= qty_length)
                {
                    string blank = "";
                    // Prepending or appending a space makes no difference here, since the blank
                    // holds only spaces.
                    for (int i = _qty.Length; i < qty_length; i++) blank = " " + blank;
                    _qty = blank + _qty;
                }

                if (_price.Length <= price_length)
                {
                    string blank = "";
                    for (int i = ZENMETOR.Util.clsUtil.GetByteLen(_price); i < price_length; i++) blank = " " + blank;
                    _price = _price + blank;
                }

                if (ZENMETOR.Util.clsUtil.GetByteLen(_menuname) <= menunameprint_size)
                {
                    string blank = "";
                    for (int i = ZENMETOR.Util.clsUtil.GetByteLen(_menuname); i < menunameprint_size; i++) blank = " " + blank;
                    _menuname = blank + _menuname;
                }
                else  // 범위를 벗어나는 경우 Byte 수로 자르기; SW-2120
                {
                    try
                    {
                        // The two-argument GetByteLen overload returns the name cut to
                        // menunameprint_size. If it throws, the empty catch keeps the full, uncut
                        // name.
                        _menuname = ZENMETOR.Util.clsUtil.GetByteLen(_menuname, menunameprint_size);
                    }
                    catch
                    {
                    }
                }

                return _price + _menuname + _qty;
            }
            
            // Outside ARA the quantity is left-aligned, padded after it to 5 characters by
            // string.Length.
            if (_qty.Length <= qty_length)
            {
                string blank = "";
                for (int i = _qty.Length; i < qty_length; i++) blank += " ";
                _qty += blank;
            }

            if (ZENMETOR.Util.clsUtil.GetByteLen(_menuname) <= menunameprint_size)
            {
                string blank = "";
                //SW-903
                if (_menuname.Substring(0, 1) == "\t")
                {
                    // Tab 1개에 5칸 예상
                    // _menuname = _menuname.Substring(1) + "  "; 이면 5가 아닌 2만큼 감소됨 따라서 tab 만큼 감소 써줌
                    menunameprint_size -= 2;
                }
                // Example: with a 27-column name field, a name starting with a tab is padded only
                // up to 25, leaving room for the extra width the tab takes on paper.
                for (int i = ZENMETOR.Util.clsUtil.GetByteLen(_menuname); i < menunameprint_size; i++) blank += " ";
                _menuname += blank;
            }
            else  // 범위를 벗어나는 경우 Byte 수로 자르기; SW-2120
            {
                try
                {
                    // After the byte cut, the last character is overwritten with a space so the
                    // name never runs straight into the price. A failure in either step leaves the
                    // name as it was.
                    _menuname = ZENMETOR.Util.clsUtil.GetByteLen(_menuname, menunameprint_size);
                    _menuname = _menuname.Substring(0, _menuname.Length - 1) + " ";
                }
                catch
                {
                }
            }

            // The price is right-aligned to 10 columns; a longer price is kept whole and widens
            // the line.
            if (_price.Length <= price_length)
            {
                string blank = "";
                for (int i = ZENMETOR.Util.clsUtil.GetByteLen(_price); i < price_length; i++) blank += " ";
                _price = blank + _price;
            }

            return _qty + _menuname + _price;
        }

        /// <summary>
        /// ETC 항목 출력
        /// </summary>
        /// <param name="_name"></param>
        /// <param name="_qty"></param>
        /// <param name="_amt"></param>
        /// <param name="_maxlength"></param>
        /// <returns></returns>
        public string EtcForm(string _name, string _qty, string _amt, int _maxlength)
        {
            // Formats a name, quantity and amount line. Quantity and amount are right-aligned by
            // the composite-format widths 8 and 12, which pad but never cut, so longer values
            // widen the line.
            string alignqty = "{0,8}";
            string alignamt = "{0,12}";

            int qty_length = 8;
            int price_length = 12;
            // Example: _maxlength 42 leaves 42 - 8 - 12 = 22 columns for the name.
            int alignname = _maxlength - qty_length - price_length;

            //이름이 자리수보다 작을때 공백처리
            if (ZENMETOR.Util.clsUtil.GetByteLen(_name) <= alignname)
            {
                string blank = "";
                for (int i = ZENMETOR.Util.clsUtil.GetByteLen(_name); i < alignname; i++) blank += " ";
                _name += blank;
            }
            else _name = _name.Substring(0, Math.Min(alignname, _name.Length));
            // The fit test above counts with GetByteLen, while the cut in the else branch counts
            // characters.
            _qty = string.Format(alignqty, _qty);
            _amt = string.Format(alignamt, _amt);
            return _name + _qty + _amt;
        }


        /// <summary>
        /// EMPLOYEE 항목 출력
        /// </summary>
        /// <param name="_name"></param>
        /// <param name="_gubun"></param>
        /// <param name="_hour"></param>
        /// <param name="_memo"></param>
        /// <returns></returns>
        private string EmpForm(string _name, string _gubun, string _hour, string _memo)
        {
            // Lays out one employee line on a fixed 42-column width. The name is left-aligned in
            // 12 columns, then _gubun takes 9, _hour 10 and _memo the rest, those three
            // right-aligned.
            int maxlength = 42;
            int gubun_length = 9;
            int hour_length = 10;
            int memo_length = 12;
            // 42 - 12 - 9 - 10 leaves 11 columns for the memo; memo_length is the width used for
            // the name.
            int align_memo = maxlength - memo_length - gubun_length - hour_length;

            // A _gubun or _hour wider than its column is kept whole. The name and memo, by
            // contrast, are cut by character count.
            if (ZENMETOR.Util.clsUtil.GetByteLen(_gubun) <= gubun_length)
            {
                string blank = "";
                for (int i = ZENMETOR.Util.clsUtil.GetByteLen(_gubun); i < gubun_length; i++) blank += " ";
                _gubun = blank + _gubun;
            }

            if (ZENMETOR.Util.clsUtil.GetByteLen(_hour) <= hour_length)
            {
                string blank = "";
                for (int i = ZENMETOR.Util.clsUtil.GetByteLen(_hour); i < hour_length; i++) blank += " ";
                _hour = blank + _hour;
            }

            //이름이 자리수보다 작을때 공백처리
            if (ZENMETOR.Util.clsUtil.GetByteLen(_name) <= memo_length)
            {
                string blank = "";
                for (int i = ZENMETOR.Util.clsUtil.GetByteLen(_name); i < memo_length; i++) blank += " ";
                _name += blank;
            }
            else _name = _name.Substring(0, Math.Min(memo_length, _name.Length));

            if (ZENMETOR.Util.clsUtil.GetByteLen(_memo) <= align_memo)
            {
                string blank = "";
                for (int i = ZENMETOR.Util.clsUtil.GetByteLen(_memo); i < align_memo; i++) blank += " ";
                _memo = blank + _memo;
            }
            else _memo = _memo.Substring(0, Math.Min(align_memo, _memo.Length));

            // Order on the line: name, gubun, hour, memo.
            return _name + _gubun + _hour + _memo;
        }
        /// <summary>
        /// kitchen check order...
        /// </summary>
        /// <param name="_al"></param>
        /// <param name="_strLanguage"></param>
        /// <returns></returns>
        private int PrintoutInternal(System.Collections.ArrayList _al, string _strLanguage)
        {
            // Return codes: -3 for an empty list, -2 for an unknown message type and -4 when the
            // print step throws; otherwise the method returns whatever PrintData returns.
            if (_al.Count == 0)
                return -3;

            // This runs before any header entry is removed, so it blanks the third entry of the
            // list as passed in.
            if (_al.Count == 3)
                _al[2] = string.Empty;


            PrintXP.POSPrinter.POSPrinter printer = null;

            string port = "";
            string printerProperties = string.Empty;
            int baute = 9600;
            Parity parity = Parity.None;
            int databits = 8;
            Handshake hand = Handshake.None;
            int printcopy = 0; //MRC 설정값

            bool ignoreCopyNumber = false;

            // An optional leading IGNORECOPYNUMBER marker, in any case, is removed and later
            // forces one copy. The next entry is the message type, which is also removed, so the
            // list then starts at the first line to print.
            if (_al[0].ToString().ToUpper() == "IGNORECOPYNUMBER")
            {
                _al.RemoveAt(0);
                ignoreCopyNumber = true;
            } 

            string messagetype = _al[0].ToString();
            _al.RemoveAt(0);

            switch (messagetype)
            {
                case "ORDER":
                    // ORDER goes to the port configured under B00 and uses the copy count from
                    // code value CF121 at position 3.
                    port = ZENMETOR.Util.clsConfig.GetPORT("B00"); //kitchen
                    printerProperties = ZENMETOR.Util.clsConfig.GetPORTPROP("B00"); //kitchen				
                    printcopy = Convert.ToInt32(ZENMETOR.Util.clsConfig.codevals("CF121", 3)); //kitchen
                    // When prtTF is "T" and the configured count is zero, one copy is printed and
                    // prtTF is cleared, so the forced copy applies to this call only.
                    if (prtTF == "T" && printcopy == 0)
                    {
                        prtTF = "";
                        printcopy = 1;
                    }
                    break;
                case "CHECK":
                    port = ZENMETOR.Util.clsConfig.GetPORT("R00"); //receipt
                    printerProperties = ZENMETOR.Util.clsConfig.GetPORTPROP("R00"); //receipt		
                    printcopy = 1;
                    break;
                case "CASH":
                    // CASH always goes to LPT1 with no port properties, so the serial defaults
                    // above stay unchanged.
                    port = "LPT1";
                    printcopy = 1;
                    break;
                default:
                    return -2;
            }

            // The port properties are a comma-separated list read by position: index 0 is the baud
            // rate, 1 the parity name, 2 the data bits and 4 the handshake name; index 3 is not
            // read. Example: "19200,Even,7,x,XOnXOff".
            if (printerProperties != "")
            {
                #region SerialConfig
                string[] arrPrinterInfo = printerProperties.Split(',');
                baute = Convert.ToInt32(arrPrinterInfo[0]);

                // A parity or handshake name not matched here keeps the default None.
                switch (arrPrinterInfo[1])
                {
                    case "None":
                        parity = System.IO.Ports.Parity.None;
                        break;
                    case "Even":
                        parity = System.IO.Ports.Parity.Even;
                        break;
                    case "Mark":
                        parity = System.IO.Ports.Parity.Mark;
                        break;
                    case "Odd":
                        parity = System.IO.Ports.Parity.Odd;
                        break;
                    case "Space":
                        parity = System.IO.Ports.Parity.Space;
                        break;
                }
                databits = Convert.ToInt32(arrPrinterInfo[2]);
                switch (arrPrinterInfo[4])
                {
                    case "None":
                        hand = System.IO.Ports.Handshake.None;
                        break;
                    case "RequestToSend":
                        hand = System.IO.Ports.Handshake.RequestToSend;
                        break;
                    case "RequestToSendXOnXOff":
                        hand = System.IO.Ports.Handshake.RequestToSendXOnXOff;
                        break;
                    case "XOnXOff":
                        hand = System.IO.Ports.Handshake.XOnXOff;
                        break;
                }
                #endregion
            }

            // The printer class follows the port text. LPT names use the parallel printer and COM
            // names use the serial one with the parsed settings. A leading backslash uses
            // clsPOSPrint, and anything else is treated as a Windows printer name for raw output.
            if (port.StartsWith("LPT"))
            {
                printer = new PrintXP.POSPrinter.LPTPOSPrinter(port.Trim(), CALDEFEN.clsPOSPrint.PRINTTYPE.NORMAL, _strLanguage);
            }
            else if (port.StartsWith("COM"))
            {
                printer = new PrintXP.POSPrinter.SerialPOSPrinter(port.Trim(), baute, databits, parity, hand, CALDEFEN.clsPOSPrint.PRINTTYPE.NORMAL, _strLanguage);
            }
            else if (port.StartsWith(@"\"))
            {
                printer = new CALDEFEN.clsPOSPrint(port.Trim(), CALDEFEN.clsPOSPrint.PRINTTYPE.NORMAL, _strLanguage);
            }
            else
            {
                printer = new PrintXP.POSPrinter.WinRawPrinter(port.Trim(), CALDEFEN.clsPOSPrint.PRINTTYPE.NORMAL, _strLanguage);
            }

            try
            {
                // The marker overrides whatever copy count the message type chose.
                if (ignoreCopyNumber) printcopy = 1;

                // PrintData receives the list with a "PRTF(@)" entry at the front. It is added
                // only when missing, so a list that already starts with it does not get a second
                // one, and an empty list gets none.
                if ((_al.Count > 0) && (_al[0].ToString() != "PRTF(@)"))
                    _al.Insert(0, "PRTF(@)");

                return printer.PrintData(_al, printcopy);
            }
            catch (Exception ign)
            {
                Console.WriteLine("Print Data : " + ign.Message);
                // An exception inside the try goes only to the console, and the caller sees -4.
                return -4;
            }
            finally
            {
                // Only the serial printer is disposed here, and the finally block runs its Dispose
                // whether PrintData returned or threw.
                if ((printer != null) && (printer is PrintXP.POSPrinter.SerialPOSPrinter))
                {
                    ((PrintXP.POSPrinter.SerialPOSPrinter)printer).Dispose();
                }
               
            }
        }


        /// <summary>
        /// Prints the check bill for one sale date and check number. It works out the copy count,
        /// loads the check's data in one batch, fills a TABLEINFO and calls Direct_MakeEachCheck
        /// per copy. Errors are written to the error log together with the entries of _al and are
        /// not rethrown.
        /// </summary>
        public void MakeCheckBill(string _strsaledate, string _check_no, System.Collections.ArrayList _al, string _type, Models.PAYINFO _payinfo, Models.Enum.PrintTypeEnum _enmPrintType, string pagerNo)
        {
            try
            {
                int printcopy = 1;
                // Card payments print one copy. Anything else uses code value CF120 at position 3,
                // or one copy when that value is empty.
                if ((_type.ToUpper() == "CARD") | (_type.ToUpper() == "CARD1"))
                {
                    printcopy = 1;
                }
                else
                {
                    printcopy = (string.IsNullOrEmpty(ZENMETOR.Util.clsConfig.codevals("CF120", 3)) == true) ? 1 : Convert.ToInt32(ZENMETOR.Util.clsConfig.codevals("CF120", 3));
                }

                DataSet ds = new DataSet();

                //직원코드 REG OR SERVER
                string EMPCODE = string.Empty;
                // Code value CF124 at position 7 chooses between the server and register employee
                // columns. The chosen column name is put straight into the query as the argument
                // of F_GETEMPNAME.
                if (ZENMETOR.Util.clsConfig.codevals("CF124", 7) == "1")
                {
                    EMPCODE = "SERVER_EMPCODE";
                }
                else
                {
                    EMPCODE = "REG_EMPCODE";
                }

                // Sale date and check number have their single quotes doubled before being
                // embedded between quotes in the query text.
                string saledateText = EscapeSqlLiteral(_strsaledate);
                string checkNoText = EscapeSqlLiteral(_check_no);

                StringBuilder sb_CHK = new StringBuilder();
                // Result set 0 is the check header; the code below reads only its first row.
                sb_CHK.AppendLine("SELECT DBO.F_GETEMPNAME(" + EMPCODE + ") AS EMPNAME");
                sb_CHK.AppendLine("     , CHECK_NO");
                sb_CHK.AppendLine("     , DBO.F_GETTABLENAME(TAB_CODE) AS TABLENAME");
                sb_CHK.AppendLine("     , CUSTOMERPHONE");
                sb_CHK.AppendLine("     , CUSTOMERNAME ");
                // SUBTOTAL is AMT - DC_ALL. TOTALDUE adds tax, tip, delivery charge, surcharge and
                // their taxes to AMT and subtracts DC_ALL. Example: AMT 20, TAX 1.6, TIP 3, other
                // charges 0 and DC_ALL 2 give SUBTOTAL 18 and TOTALDUE 22.6.
                sb_CHK.AppendLine("     , (AMT - DC_ALL) AS SUBTOTAL");
                sb_CHK.AppendLine("     , ISNULL(OH.DC_ALL, 0) AS DC_ALL");
                sb_CHK.AppendLine("     , TAX");
                sb_CHK.AppendLine("     , (AMT + TAX + TIP_AMT + DEL_CHARGE + SURCHARGE + DEL_CHARGE_TAX + SURCHARGE_TAX - DC_ALL) AS TOTALDUE");
                sb_CHK.AppendLine("     , OH.DC_RATE_BAS");
                sb_CHK.AppendLine("     , OH.DC_AMT");
                sb_CHK.AppendLine("     , OH.BUSI_TYPE");
                sb_CHK.AppendLine("     , GIFTCARDNO ");
                sb_CHK.AppendLine("     , DEL_CHARGE");
                sb_CHK.AppendLine("     , SURCHARGE");
                sb_CHK.AppendLine("     , DEL_CHARGE_TAX");
                sb_CHK.AppendLine("     , SURCHARGE_TAX");
                sb_CHK.AppendLine("     , TIP_AMT,Coupon,CAR_NUMBER ");
                sb_CHK.AppendLine("  FROM ORDER_H OH ");
                sb_CHK.AppendLine(string.Format(" WHERE SALEDATE = '{0}' ", saledateText));
                sb_CHK.AppendLine(string.Format("   AND CHECK_NO = '{0}'", checkNoText));
                sb_CHK.AppendLine("");
                // Result set 1 holds the main item lines (LNO = 0). For an item with WEIGHTCHK 0
                // and quantity 0.5, the line shows quantity 1, a " (Half)" suffix on the names and
                // half the summed price. For example, PRICE 10 + SPRICE 2 + MPRICE 0 becomes 6.
                sb_CHK.AppendLine("SELECT CASE WHEN ITEM.WEIGHTCHK = 0 AND OD.QTY = 0.5 THEN 1 ELSE OD.QTY END AS QTY ");
                sb_CHK.AppendLine("     , CASE WHEN ITEM.WEIGHTCHK = 0 AND OD.QTY = 0.5 THEN ITEM.NAME1 + ' (Half)' ELSE ITEM.NAME1 END AS NAME1 ");
                // NAME2 gets the suffix only when it is non-empty, so a blank second name stays
                // blank.
                sb_CHK.AppendLine("     , CASE WHEN ITEM.WEIGHTCHK = 0 AND OD.QTY = 0.5 AND ITEM.NAME2 <> '' AND ITEM.NAME2 IS NOT NULL THEN ITEM.NAME2 + ' (Half)' ELSE ITEM.NAME2 END AS NAME2 ");
                sb_CHK.AppendLine("     , CASE WHEN ITEM.WEIGHTCHK = 0 AND OD.QTY = 0.5 THEN (OD.PRICE + OD.SPRICE + OD.MPRICE) * 0.5 ELSE (OD.PRICE + OD.SPRICE + OD.MPRICE) END AS PRICE ");
                sb_CHK.AppendLine("     , LNO");
                sb_CHK.AppendLine("     , OD.DC_AMT");
                sb_CHK.AppendLine("     , BD.NAME");
                sb_CHK.AppendLine("     , BD.FILED1");
                sb_CHK.AppendLine("     , BD.FILED2");
                sb_CHK.AppendLine("     , OD.SNO");
                sb_CHK.AppendLine("     , ITEM.WEIGHTCHK");
                sb_CHK.AppendLine("     , OD.PRICE AS UNITPRICE ");
                sb_CHK.AppendLine("     , OD.MPRICE, OD.IsEntertainer ");
                sb_CHK.AppendLine("  FROM ORDER_D OD");
                sb_CHK.AppendLine("  JOIN ITEM ");
                sb_CHK.AppendLine("    ON OD.ITEM_SUBMENU = ITEM.ITEM_CODE");
                sb_CHK.AppendLine("  LEFT OUTER JOIN BAS_D BD ");
                // DC_BAS is split into its first two and last three characters to match the BAS_D
                // header and detail codes. The LEFT JOIN keeps items with no discount match.
                sb_CHK.AppendLine("    ON BD.BASH_CODE = LEFT(OD.DC_BAS, 2)");
                sb_CHK.AppendLine("   AND BD.BASD_CODE = RIGHT(OD.DC_BAS, 3)");
                sb_CHK.AppendLine(string.Format(" WHERE SALEDATE = '{0}' ", saledateText));
                sb_CHK.AppendLine(string.Format("   AND CHECK_NO = '{0}'", checkNoText));
                sb_CHK.AppendLine("   AND LNO = 0");
                sb_CHK.AppendLine("");
                // Result set 2 holds the size name of each ordered line whose size exists in
                // ITEM_SIZE, matched through BAS_D by header code plus detail code, in LNO order.
                sb_CHK.AppendLine("SELECT OD.SALEDATE, OD.CHECK_NO, OD.SNO, OD.LNO, BD.NAME AS NAME  ");
                sb_CHK.AppendLine("FROM ORDER_D OD");
                sb_CHK.AppendLine("JOIN ITEM_SIZE MS ON OD.ITEM_CODE = MS.ItemCode AND MS.SizeCode=OD.ItemSize");
                sb_CHK.AppendLine("JOIN BAS_D BD ON OD.ItemSize = BD.BASH_CODE + CONVERT(VARCHAR, BD.BASD_CODE)");
                sb_CHK.AppendLine(string.Format("WHERE OD.SALEDATE='{0}' AND OD.CHECK_NO='{1}'", saledateText, checkNoText));
                sb_CHK.AppendLine("ORDER BY OD.LNO");
                // Result set 3 holds the sub-lines (LNO other than 0) with their summed prices,
                // without the half-portion rule.
                sb_CHK.AppendLine("SELECT OD.QTY, NAME1, ITEM.NAME2, (OD.PRICE + OD.SPRICE + OD.MPRICE)AS PRICE");
                sb_CHK.AppendLine(", LNO, OD.SNO");
                sb_CHK.AppendLine("  FROM ORDER_D OD");
                sb_CHK.AppendLine("  JOIN ITEM ");
                sb_CHK.AppendLine("    ON OD.ITEM_SUBMENU = ITEM.ITEM_CODE");
                sb_CHK.AppendLine(string.Format(" WHERE SALEDATE = '{0}' ", saledateText));
                sb_CHK.AppendLine(string.Format("   AND CHECK_NO = '{0}'", checkNoText));
                sb_CHK.AppendLine("   AND NOT(LNO = 0) ");
                sb_CHK.AppendLine("");
                // Result set 4 holds the modifier names as "group - modifier", in TNO order.
                sb_CHK.AppendLine("SELECT OM.SALEDATE");
                sb_CHK.AppendLine("     , OM.CHECK_NO");
                sb_CHK.AppendLine("     , OM.SNO");
                sb_CHK.AppendLine("     , OM.LNO");
                sb_CHK.AppendLine("     , BD.NAME + ' - ' + MODE.NAME AS NAME");
                sb_CHK.AppendLine("  FROM ORDER_M OM");
                sb_CHK.AppendLine("  JOIN MODIFIER_ENTITY MODE ");
                sb_CHK.AppendLine("    ON OM.MODIFIER_ECODE = MODE.MODIFIER_ECODE ");
                sb_CHK.AppendLine("  JOIN ITEM ");
                sb_CHK.AppendLine("    ON MODE.ITEM_CODE = ITEM.ITEM_CODE ");
                sb_CHK.AppendLine("  JOIN BAS_D BD ");
                sb_CHK.AppendLine("    ON OM.ADDITIONAL_CODE = BD.BASH_CODE + CONVERT(VARCHAR(4), BD.BASD_CODE)");
                sb_CHK.AppendLine(string.Format(" WHERE SALEDATE = '{0}' ", saledateText));
                sb_CHK.AppendLine(string.Format("   AND CHECK_NO = '{0}'", checkNoText));
                sb_CHK.AppendLine(" ORDER BY OM.TNO");
                // A non-zero result from DBSelect is logged and nothing is printed.
                if (ZENMETOR.Util.clsDBProcess.DBSelect(sb_CHK.ToString(), ds, true) != 0)
                {
                    ZENMETOR.Util.clsUtil.writeerrlog("Error");
                    return;
                }

                try
                {
                    POPs.TABLEINFO printnormalcheck = TableInfo_Init();


                    try
                    {
                        // Everything below reads row 0 of the header set. A missing row throws
                        // into the catch, which may rerun the whole call.
                        printnormalcheck.dcall = ZENMETOR.Util.clsUtil.str2float(ds.Tables[0].Rows[0]["DC_ALL"].ToString());
                        printnormalcheck.dcprice = ZENMETOR.Util.clsUtil.str2float(ds.Tables[0].Rows[0]["DC_AMT"].ToString());
                        printnormalcheck.dc_ratebas = ds.Tables[0].Rows[0]["DC_RATE_BAS"].ToString();
                        // The tax shown is the sum of the check tax, the delivery charge tax and
                        // the surcharge tax.
                        printnormalcheck.Tax = ZENMETOR.Util.clsUtil.str2float(ds.Tables[0].Rows[0]["TAX"].ToString()) +
                                                ZENMETOR.Util.clsUtil.str2float(ds.Tables[0].Rows[0]["DEL_CHARGE_TAX"].ToString()) +
                                                ZENMETOR.Util.clsUtil.str2float(ds.Tables[0].Rows[0]["SURCHARGE_TAX"].ToString());
                        printnormalcheck.TotalAmount = ZENMETOR.Util.clsUtil.str2float(ds.Tables[0].Rows[0]["TOTALDUE"].ToString());
                        printnormalcheck.SubTotal = ZENMETOR.Util.clsUtil.str2float(ds.Tables[0].Rows[0]["SUBTOTAL"].ToString());
                        printnormalcheck.EmpName = ds.Tables[0].Rows[0]["EMPNAME"].ToString();
                        printnormalcheck.GiftCardNo = ds.Tables[0].Rows[0]["GIFTCARDNO"].ToString();
                        printnormalcheck.saledate = _strsaledate;
                        printnormalcheck.check_num = _check_no;
                        printnormalcheck.tablename = ds.Tables[0].Rows[0]["TABLENAME"].ToString();
                        printnormalcheck.CustomerName = ds.Tables[0].Rows[0]["CUSTOMERNAME"].ToString();
                        printnormalcheck.CustomerPhone = ds.Tables[0].Rows[0]["CUSTOMERPHONE"].ToString();
                        printnormalcheck.PagerNo = pagerNo;
                        printnormalcheck.strprocess = ds.Tables[0].Rows[0]["BUSI_TYPE"].ToString();
                        printnormalcheck.dSurcharge = ZENMETOR.Util.clsUtil.str2float(ds.Tables[0].Rows[0]["SURCHARGE"].ToString());
                        printnormalcheck.dDelCharge = ZENMETOR.Util.clsUtil.str2float(ds.Tables[0].Rows[0]["DEL_CHARGE"].ToString());
                        printnormalcheck.TipAmt = ZENMETOR.Util.clsUtil.str2float(ds.Tables[0].Rows[0]["TIP_AMT"].ToString());
                        StringBuilder sb = new StringBuilder();

                        // Looks up the gift card recorded on the check. AMT is the paid plus
                        // discounted amount, and RAMT is the card's issued total plus that amount
                        // minus its used total.
                        sb.AppendLine("SELECT H.GIFTCARDNO, O.PAY_AMT + O.DC_AMT AS AMT");
                        sb.AppendLine(", C.IS_AMT + O.PAY_AMT + O.DC_AMT - C.US_AMT AS RAMT, O.SALE_TYPE ");
                        sb.AppendLine("FROM ORDER_H H ");
                        sb.AppendLine("LEFT JOIN ORDER_CREDIT O ON H.SALEDATE = O.SALEDATE ");
                        sb.AppendLine("AND H.CHECK_NO = O.CHECK_NO ");
                        sb.AppendLine("LEFT OUTER JOIN CREDIT C ON C.CREDIT_NO = H.GIFTCARDNO ");
                        sb.AppendLine("WHERE H.GIFTCARDNO = '" + EscapeSqlLiteral(printnormalcheck.GiftCardNo) + "' ");
                        DataTable dt = new DataTable();

                        if (ZENMETOR.Util.clsDBProcess.DBSelect(sb.ToString(), dt, true, true) == 0 && dt.Rows.Count > 0)
                        {
                            // Only the first row is read. SALE_TYPE "1" records AMT as the reload
                            // amount and RAMT as the balance; any other type records no reload and
                            // shows AMT as the balance.
                            if (dt.Rows[0]["SALE_TYPE"].ToString() == "1")
                            {
                                printnormalcheck.GiftReAMT = ZENMETOR.Util.clsUtil.str2float(dt.Rows[0]["AMT"].ToString());
                                printnormalcheck.GiftBalance = ZENMETOR.Util.clsUtil.str2float(dt.Rows[0]["RAMT"].ToString());

                                printnormalcheck.GiftSaletype = true;
                            }
                            else
                            {
                                printnormalcheck.GiftReAMT = 0;
                                printnormalcheck.GiftBalance = ZENMETOR.Util.clsUtil.str2float(dt.Rows[0]["AMT"].ToString());
                                printnormalcheck.GiftSaletype = false;
                            }
                        }

                        // Only POINT loads extra data; the other listed types, and any type not
                        // listed, leave the check as filled.
                        switch (_type)
                        {
                            case "CHECK":
                                break;
                            case "CARD":
                            case "CARD1":
                                break;
                            case "INHOUSE":
                                break;
                            case "GIFT":
                                break;
                            case "POINT":

                                string customerCodeText = EscapeSqlLiteral(_payinfo.strcustomercode);
                                // Remaining points are addpoint - usepoint, and the customer name
                                // goes into PointCustCode. Both are set only when the point query
                                // returns non-empty text.
                                string pointresult = ZENMETOR.Util.clsDBProcess.DBSelect("select (addpoint - usepoint) from customer where customer_code = '" + customerCodeText + "'", true);
                                string custName = ZENMETOR.Util.clsDBProcess.DBSelect("SELECT dbo.F_GETCUSTOMERNAME('" + customerCodeText + "')", true);
                                if (!string.IsNullOrEmpty(pointresult))
                                {
                                    printnormalcheck.RemainPoint = ZENMETOR.Util.clsUtil.str2float(pointresult);
                                    printnormalcheck.PointCustCode = custName;
                                }
                                break;
                        }
                        dt.Dispose();
                    }
                    catch (Exception exc)
                    {
                        ZENMETOR.Util.clsUtil.writeerrlog("[Each Check Error] : " + exc.ToString() + Environment.NewLine +
                                                                            ds.Tables[0].Rows[0].ItemArray);

                        // Reloaded is a field shared across calls. The first failure sets it to 1
                        // and reruns the whole method once from the top. A failure during that
                        // rerun clears it and falls through to print with whatever fields were set
                        // before the exception.
                        if (Reloaded == 0)
                        {
                            Reloaded = 1;
                            MakeCheckBill(_strsaledate, _check_no, _al, _type, _payinfo, _enmPrintType, pagerNo);
                            return;
                        }
                        else
                        {
                            Reloaded = 0;
                        }
                    }

                    // Each copy first checks the driver for the R00 port; when that check fails,
                    // the copy is skipped without any log entry.
                    for (int i = 0; i < printcopy; i++)
                    {
                        if (PrintXP.POSPrinter.DocumentPrinter.CheckPrintDriver(ZENMETOR.Util.clsConfig.GetPORT("R00")))
                        {
                            Direct_MakeEachCheck(printnormalcheck, ds, _payinfo, _type, "", false, _enmPrintType, PrintTarget.EMPTY);
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Errors while building or printing are logged with every entry of _al, one
                    // per line; ds is still disposed afterwards.
                    string strItem = string.Empty;
                    if (_al.Count > 0)
                    {
                        foreach (string item in _al)
                        {
                            strItem += item + Environment.NewLine;
                        }
                    }

                    ZENMETOR.Util.clsUtil.writeerrlog("[Each Check Error] : " + exc.ToString() + Environment.NewLine +
                                                    strItem);
                }
                ds.Dispose();


            }
            catch (Exception caught)
            {
                string strItem = string.Empty;
                if (_al.Count > 0)
                {
                    foreach (string item in _al)
                    {
                        strItem += item + Environment.NewLine;
                    }
                }

                ZENMETOR.Util.clsUtil.writeerrlog("[Each Check Error] : " + caught.ToString() + Environment.NewLine +
                                                    strItem);
            }
        }

        /// <summary>
        /// Masks a card number longer than 14 characters as twelve asterisks followed by what
        /// creditlast4digit returns. A number of 14 characters or fewer gives an empty string.
        /// </summary>
        private string maskcardno(string _instr)
        {
            if (_instr.Length > (14))
                return "************" + CreditInfo.creditlast4digit(_instr);
            else
                return "";
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted literal in the query
        /// text; for example O'Neil becomes O''Neil, and null stays null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

    }
}
