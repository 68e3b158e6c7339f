/*
 * Builds kitchen tickets for one printer key, _cukey, and sends each ticket to that key's kitchen
 * port. A ticket is a list of DocumentPrinter content records: a header, optional banners, one or
 * more lines per item row, and a tail. The item rows are string arrays taken from _retsl[_cukey],
 * and their fields drive each line's quantity, name, kind, indent level, memo text,
 * second-language name and unit price. _makeoption and whether _saledate is empty pick one of
 * three layouts. Mode 0 prints one ticket per row group, mode 1 with _saledate prints one combined
 * ticket, and mode 1 without _saledate prints one ticket per group in a plainer style. Finished
 * lists are collected in arrPrinters and printed only after all of them are built, so anything
 * appended to a list before the final loop still prints.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZENMETOR.Util;
using POPsAPI.Helper;
using PrintXP.POSPrinter;

namespace POPsAPI.Common
{
///<summary> Order Common0205쪽 Method를 POPsAPI 형태로 변경함.
/// </summary>
    public partial class OrdCommon
    {
        #region 주문 전송 공용 메소드 with 프린트

        /// <summary>
        /// 입력 항목의 주방프린터별 kitchen ticket 출력.
        /// </summary>
        /// <param name="_basname">출력 항목중 주방프린터 명 목록 </param>
        /// <param name="_retsl">주방프린터별 item list</param>
        /// <param name="_makeoption">single/각각 슬립 구분- 단톡.</param>
        /// <param name="_tablename">테이블 번호</param>
        /// <param name="_saledate">예약주문 날짜</param>
        /// <param name="_check_no">예약주문 주문 번호</param>
        /// <param name="_AllCanceled">모든 항목 캔슬 여부</param>
        /// <param name="_custinfo">주문 테이블 정보(영수증 꼬리)</param>
        /// <param name="_Rush">rush order</param>
        /// <param name="_sqtyformat">소수 자릿수</param>
        /// <param name="_unit">unit</param>
        public void DirectPrit_Kitchen(
            SortedList _basname
            , SortedList _basmodel
            , SortedList _retsl
            , int _makeoption
            , string _tablename
            , string _saledate
            , string _check_no
            , bool _AllCanceled
            , string _custinfo
            , bool _Rush
            ,Models.KitchenMemo.OrderList _ordList
            , string _sqtyformat
            , string _unit
            , bool _kitchenDualLang
            , string _cukey
            , POPs.TABLEINFO _m_tinfo
            , bool isReprint
            , bool isUpdate)
        {
            string strdst = string.Empty;
            clsConfig.getformat("110", ref strdst);
            // Holds one finished content list per ticket. The print loop at the end walks it in
            // insertion order, so in the grouped layouts tickets come out in the sorted order of
            // their group keys, not in row order.
            ArrayList arrPrinters = new ArrayList();

            // A numeric setting read from the CF122 code values and passed unchanged to PrintData
            // for every ticket. Convert.ToInt32 throws FormatException on non-integer text and
            // returns 0 for null, so a bad setting stops the method before any ticket is built.
            int kitchenNameSpace = System.Convert.ToInt32(clsConfig.codevals("CF122", 3));

            // This first list is the ticket itself only in mode 1 with _saledate. Mode 0 replaces
            // it with a new list for each group. Mode 1 without _saledate also replaces it before
            // anything is added, so this list never reaches arrPrinters there.
            List<string[]> lstRuleStringKitchen = new List<string[]>();
            lstRuleStringKitchen.Clear();

            // The builder is constructed around the current list and is used for the
            // double-aligned item rows that carry a unit price. Whenever lstRuleStringKitchen is
            // replaced, the builder must be rebuilt on the new list, as mode 0 does per group;
            // otherwise its rows would go with the old list.
            ReceiptBuilder<DocumentPrinter> recpKitchen = new ReceiptBuilder<DocumentPrinter>(lstRuleStringKitchen);

            // SortedList's indexer returns null for a missing key. A _cukey that is absent from
            // _basname or _basmodel therefore throws NullReferenceException at ToString here,
            // before any output.
            string defPrinter = _basname[_cukey].ToString();
            string defPrintModel = _basmodel[_cukey].ToString();
            // highlightStyle is only handed to AddChangePrintMsg. The reversed banners and cancel
            // lines below keep their hard-coded REVR style whatever CF122 value 7 holds.
            string highlightStyle = "REVR";

            if (!string.IsNullOrEmpty(clsConfig.codevals("CF122", 7)) && clsConfig.codevals("CF122", 7) == "1")
            {
                highlightStyle = "COLOR";
            }

            // 기본 출력 포트가 없을 경우 기본 포트값으로 지정하여 출력 문제 발생 방지
            if (string.IsNullOrEmpty(defPrinter))
            {
                // The replacement comes from the configuration value stored under the same _cukey.
                // defPrinter is used only as the header's printer text; the actual print port is
                // looked up separately in the final loop.
                defPrinter = clsConfig.codeval(_cukey);
            }

            // These are the item rows for this printer, each a string[]. If _retsl has no entry
            // for _cukey, this is null and the first foreach below throws. An empty list produces
            // no ticket in the grouped layouts, but produces a header-and-tail-only ticket in mode
            // 1 with _saledate.
            ArrayList arrProtItemList = (ArrayList)_retsl[_cukey];

            //출력 포트 전체 미리보기 시 출력 내역 합치기
            ArrayList ttlarrProtItemList = new ArrayList();

            // ttlarrProtItemList receives each other key's ArrayList as one element, not their
            // individual rows. For example, with keys A, B and C and _cukey B, it holds A's list
            // and then C's list. Cast<ArrayList> throws if another key's value is not an
            // ArrayList. The list is only passed on to InsertTail.
            if (_retsl.OfType<DictionaryEntry>().Where(m => m.Key.ToString() != _cukey).Select(m => m.Value).Count() > 0)
            {
                ttlarrProtItemList.AddRange(_retsl.OfType<DictionaryEntry>().Where(m => m.Key.ToString() != _cukey).Select(m => m.Value).Cast<ArrayList>().ToArray());
            }

            // For printer model MD210 no content is built at all. arrPrinters stays empty, so the
            // print loop at the end sends nothing. A _makeoption other than 0 or 1 has the same
            // effect.
            if (defPrintModel != "MD210")
            {
                // Mode 0 prints one ticket per group of rows. Normal item rows go through
                // recpKitchen so a unit price can share the line.
                if (_makeoption == 0)
                {
                    // Groups rows by ticket key. SortedList keeps its keys sorted, so the loop
                    // below visits groups, and prints tickets, in key order; rows inside a group
                    // keep their original order.
                    SortedList orditem = new SortedList();

                    foreach (string[] arrdst in arrProtItemList)
                    {
                        // With _saledate, rows are grouped only by field 3, and every ticket
                        // carries the same table and order text taken from the parameters.
                        if (_saledate != "")
                        {
                            if (!orditem.ContainsKey(arrdst[3]))
                            {
                                ArrayList arrItem = new ArrayList();
                                arrItem.Add(arrdst);
                                orditem.Add(arrdst[3], arrItem);
                            }
                            else
                            {
                                ((ArrayList)orditem[arrdst[3]]).Add(arrdst);
                            }
                        }
                        else
                        {
                            // Without _saledate, the key is field 10 + field 11 + field 3. Later
                            // code reads back the first 13 characters as the header text and
                            // splits them 8 + 5 for the tail. For example, fields "AAAAAAAA",
                            // "BBBBB" and "K1" give the key "AAAAAAAABBBBBK1" and the header text
                            // "AAAAAAAABBBBB".
                            if (!orditem.ContainsKey(arrdst[10] + arrdst[11] + arrdst[3]))
                            {
                                ArrayList arrItem = new ArrayList();
                                arrItem.Add(arrdst);
                                orditem.Add(arrdst[10] + arrdst[11] + arrdst[3], arrItem);
                            }
                            else
                            {
                                ((ArrayList)orditem[arrdst[10] + arrdst[11] + arrdst[3]]).Add(arrdst);
                            }
                        }
                    }

                    // Each group becomes one complete ticket: header, optional price heading and
                    // cancel banner, item lines, then tail.
                    foreach (string key in orditem.Keys)
                    {
                        // The list and the builder are recreated together so that rows written
                        // through recpKitchen land in this group's list and not in the previous
                        // ticket.
                        lstRuleStringKitchen = new List<string[]>();
                        recpKitchen = new ReceiptBuilder<DocumentPrinter>(lstRuleStringKitchen);
                        ArrayList orditemSouce = (ArrayList)orditem[key];
                        if (_saledate != "")
                        {
                            // Only the _saledate path looks up a place type from _saledate and
                            // _check_no; the header call in the other path passes none.
                            var placeType = Util.GetPlaceType(_saledate, _check_no);

                            InsertHeader(lstRuleStringKitchen, defPrinter, _tablename, _saledate + _check_no, _Rush, isReprint, isUpdate, placeType);
                        }
                        else
                        {
                            // The table text is field 12 of the group's first row, so rows need at
                            // least 13 fields or this throws IndexOutOfRangeException. A key
                            // shorter than 13 characters makes Substring throw
                            // ArgumentOutOfRangeException. A group is never empty, so index 0
                            // always exists.
                            InsertHeader(lstRuleStringKitchen, defPrinter, ((string[])orditemSouce[0])[12], key.Substring(0, 13), _Rush, isReprint, isUpdate);
                        }

                        // Setting CF122 value 16 to "1" turns on the unit-price column: this
                        // heading here and a price on each item row below. In this mode the
                        // heading text is the literal "Unit Price"; mode 1 uses print message 1104
                        // instead.
                        if (clsConfig.codevals("CF122", 16) == "1")//단가항목 처리 추가.
                        {
                            PrintOrderHeader(lstRuleStringKitchen, "Unit Price");
                        }

                        // On an all-cancel ticket a large reversed banner, message 5337, leads the
                        // item lines. Every row then takes the cancel branch below, because that
                        // branch is chosen whenever the quantity is negative or _AllCanceled is
                        // set.
                        if (_AllCanceled)
                        {
                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT3", ""));
                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "REVR", clsConfig.getprintmsg("5337")));
                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                        }

                        foreach (string[] okey in orditemSouce)
                        {
                            // The unit price is field 10 parsed as double and formatted with the
                            // current precision. It stays empty when the row has 10 or fewer
                            // fields, when field 10 is empty, or when the price setting is off.
                            // double.Parse uses the current culture and throws on non-numeric
                            // text.
                            string unitPriceString = "";
                            if (okey.Length > 10 && !string.IsNullOrEmpty(okey[10]?.ToString()))
                            {
                                if (clsConfig.codevals("CF122", 16) == "1")
                                    unitPriceString = Util.GetNumberByCurrentPrecision(double.Parse(okey[10].ToString()));
                            }

                            // strqty is the quantity text printed before a name. temp is a marker
                            // appended to sub-row names.
                            double dQty = 0;
                            string strqty = "";
                            string temp = "";

                            // A non-empty field 8 makes temp " *". Only the indented sub-row lines
                            // append it; item rows and memo rows never show it.
                            if (okey.Length > 8 && !string.IsNullOrEmpty(okey[8]))
                            {
                                temp = " *";
                            }

                            // The quantity comes from field 1 through str2float. A non-zero value
                            // uses the default ToString, so 2.5 gives "2.5", while zero leaves
                            // strqty empty. An empty field 1 leaves dQty at 0, which routes the
                            // row to the normal branch.
                            if (!string.IsNullOrEmpty(okey[1]))
                            {
                                dQty = clsUtil.str2float(okey[1]);
                                if (dQty != 0)
                                {
                                    strqty = dQty.ToString();
                                }
                                // Field 7 equal to "1" replaces the text with str2qty's format.
                                // This happens even when the quantity is zero, unlike the plain
                                // ToString above.
                                if (okey[7] == "1")
                                {
                                    strqty = clsUtil.str2qty(dQty.ToString());
                                }
                            }

                            // Only rows of exactly 10 or 13 fields are checked for a flag in their
                            // third-from-last field, which is index 7 or index 10. When that flag
                            // is "1", a non-zero quantity is reformatted with _sqtyformat and
                            // _unit is appended. For example, 1.5 with format "0.00" and unit "kg"
                            // gives "1.50 kg", and zero gives " kg".
                            if (okey.Length == 10 || okey.Length == 13)
                            {
                                if (!string.IsNullOrEmpty(okey[okey.Length - 3]) && okey[okey.Length - 3] == "1")
                                {
                                    if (dQty != 0)
                                    {
                                        strqty = dQty.ToString(_sqtyformat);
                                    }

                                    if (!string.IsNullOrEmpty(_unit) && _unit != "")
                                    {
                                        strqty = strqty + " " + _unit;
                                    }
                                }
                            }

                            // Normal rows have a non-negative quantity on a ticket that is not
                            // all-canceled. Negative rows, and every row of an all-cancel ticket,
                            // go to the reversed cancel branch further down.
                            if (dQty >= 0 && !_AllCanceled)
                            {
                                // An empty name marks a memo row. Its text comes from field 5,
                                // indented four spaces, in FONT2, and FONT1 is restored right
                                // after.
                                if (string.IsNullOrEmpty(okey[2]))
                                {
                                    //memo
                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "MEMO", "    " + okey[5]));
                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                }
                                else
                                {
                                    //KEYKEY
                                    if (okey[4] == "0" && !_AllCanceled)
                                    {
                                        // Field 4 equal to "0" selects the item-row layout. An
                                        // empty quantity becomes four spaces before RecpForm gets
                                        // it, so the name starts after a blank quantity column.
                                        if (string.IsNullOrEmpty(strqty))
                                        {
                                            strqty = "    ";
                                        }

                                        // AddChangePrintMsg is called with the row, _ordList and
                                        // highlightStyle only when field 6 is empty or below 1.
                                        // Non-numeric field 6 makes Convert.ToInt32 throw. Mode 1
                                        // uses the threshold 2 instead.
                                        if (string.IsNullOrEmpty(okey[6]) || System.Convert.ToInt32(okey[6]) < 1)
                                        {
                                            AddChangePrintMsg(lstRuleStringKitchen, okey, _ordList, highlightStyle);
                                        }

                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD2", ""));
                                        // A "[[" in the name splits it in two. The part before it,
                                        // minus the one character just before the marker, is the
                                        // printed name; the text from three characters after the
                                        // marker's start is the second name. For example, "Burger
                                        // [[ B2" gives "Burger" and "B2". A marker at position 0
                                        // makes Substring(0, -1) throw.
                                        if (okey[2].IndexOf("[[") >= 0)
                                        {
                                            string outt = okey[2].Substring(0, okey[2].IndexOf("[[") - 1);
                                            string secName = okey[2].Substring(okey[2].IndexOf("[[") + 3);

                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                            // The second-name line, message 2451 followed by "#: "
                                            // and the second name, is written in BOLD1 before the
                                            // item row itself. That BOLD1 overrides the BOLD2 set
                                            // just above.
                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("2451") + "#: " + secName));

                                            // The quantity-and-name text from RecpForm and
                                            // unitPriceString go into one double-aligned row
                                            // through the builder tied to this group's list. Mode
                                            // 0 passes null and 2 here, while mode 1 passes 2 and
                                            // 1 with RecpForm2 text.
                                            recpKitchen.AddDoubleAlignmentRichString(RecpForm(strqty, outt, false), unitPriceString, null, 2);
                                            // PrintSecondNameOfItem receives the full name
                                            // including the "[[" part, not the split pieces.
                                            PrintSecondNameOfItem(lstRuleStringKitchen, okey[2]);

                                            // The second-language line from field 9 is added only
                                            // when dual-language kitchen output is on and the
                                            // field is non-empty. The same check guards every
                                            // field 9 line below.
                                            if (!string.IsNullOrEmpty(okey[9]) && _kitchenDualLang)
                                            {
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", RecpForm("  ", okey[9], true)));
                                            }
                                        }
                                        else
                                        {
                                            recpKitchen.AddDoubleAlignmentRichString(RecpForm(strqty, okey[2], false), unitPriceString, null, 2);

                                            PrintSecondNameOfItem(lstRuleStringKitchen, okey[2]);
                                            
                                            if (!string.IsNullOrEmpty(okey[9]) && _kitchenDualLang)
                                            {
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", RecpForm("  ", okey[9], true)));
                                            }
                                        }

                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                    }
                                    else
                                    {
                                        // Sub-rows of kind "1" also get AddChangePrintMsg. Other
                                        // non-zero kinds do not, and sub-rows ignore the field 6
                                        // threshold.
                                        if (okey[4].Equals("1"))
                                        {
                                            AddChangePrintMsg(lstRuleStringKitchen, okey, _ordList, highlightStyle);
                                        }

                                        //pot
                                        if (okey[2] != null && okey[2] != "")
                                        {
                                            // strspace is the four-space indent that puts sub-row
                                            // lines under their item.
                                            string strspace = "    ";
                                            string name = okey[2];

                                            // Kind "1" rows print their name in angle brackets,
                                            // for example "< Sauce >", after any second-name line.
                                            // They print no quantity.
                                            if (okey[4] == "1")
                                            {
                                                if (okey[2].IndexOf("[[") >= 0)
                                                {
                                                    string secName = okey[2].Substring(okey[2].IndexOf("[[") + 3);
                                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", RecpForm("  ", okey[9], true)));
                                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("2451") + "#: " + secName));
                                                    name = okey[2].Substring(0, okey[2].IndexOf("[[") - 1);
                                                }

                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", "< " + name + " >"));

                                                if (!string.IsNullOrEmpty(okey[9]) && _kitchenDualLang)
                                                {
                                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", "< " + okey[9] + " >"));
                                                }
                                            }
                                            else
                                            {
                                                // Other kinds print an indented line: four spaces,
                                                // the quantity, the name with the "[[" part dropped,
                                                // and " *" when field 8 is set. The second name
                                                // itself is not printed for them.
                                                if (okey[2].IndexOf("[[") >= 0)
                                                {
                                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD2", ""));
                                                    string out1 = okey[2].Substring(0, okey[2].IndexOf("[[") - 1);
                                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", strspace + strqty + " " + out1 + temp));
                                                    if (!string.IsNullOrEmpty(okey[9]) && _kitchenDualLang)
                                                    {
                                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD2", ""));
                                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", strspace + "  " + okey[9]));
                                                    }
                                                }
                                                else
                                                {
                                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD2", ""));

                                                    // A field 6 above 1 widens the gap between quantity
                                                    // and name from one space to three. For quantity "1"
                                                    // and name "Salt" this gives "    1   Salt" instead
                                                    // of "    1 Salt". Here field 6 is parsed without an
                                                    // empty check, so an empty string throws
                                                    // FormatException.
                                                    if (System.Convert.ToInt32(okey[6]) > 1)
                                                    {
                                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", strspace + strqty + "   " + okey[2] + temp));
                                                    }
                                                    else
                                                    {
                                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", strspace + strqty + " " + okey[2] + temp));
                                                    }

                                                    if (!string.IsNullOrEmpty(okey[9]) && _kitchenDualLang)
                                                    {
                                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", strspace + "  " + okey[9]));
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {

                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", strqty + " " + okey[2]));

                                            if (!string.IsNullOrEmpty(okey[9]) && _kitchenDualLang)
                                            {
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", "  " + okey[9]));
                                            }
                                        }

                                        // Each sub-row block ends by setting BOLD1 rather than
                                        // FONT1. The next row therefore starts in BOLD1 until it
                                        // sets its own font.
                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                    }
                                }
                            }
                            else
                            {
                                //prefix
                                if (okey[6] != "" && System.Convert.ToInt32(okey[6]) > 1)
                                {
                                    // In the cancel section, rows with field 6 above 1 print
                                    // without a quantity. A null field 6 passes the != "" test and
                                    // Convert.ToInt32 returns 0 for it, so the quantity stays.
                                    strqty = "";
                                }

                                // The per-row cancel banner, message 5373 reversed in FONT2,
                                // precedes a row only on a ticket that is not all-canceled, with
                                // field 4 below 2 and field 6 empty or below 2. Because &&
                                // short-circuits, field 4 is not parsed at all on an all-cancel
                                // ticket.
                                if (!_AllCanceled && System.Convert.ToInt32(okey[4]) < 2 && (string.IsNullOrEmpty(okey[6]) || System.Convert.ToInt32(okey[6]) < 2))
                                {
                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "REVR", clsConfig.getprintmsg("5373")));
                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                }

                                // A canceled memo row prints field 5 without the four-space indent
                                // that normal memo rows get.
                                if (string.IsNullOrEmpty(okey[2]))
                                {
                                    ////memo
                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "MEMO", okey[5]));
                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                }
                                else
                                {
                                    ////KEYKEY
                                    if (okey[4] == "0")
                                    {
                                        // Canceled item rows have no change message and no unit
                                        // price, and every line goes in as a reversed STR record
                                        // rather than through recpKitchen.
                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD2", ""));

                                        if (okey[2].IndexOf("[[") >= 0)
                                        {
                                            string outt = okey[2].Substring(0, okey[2].IndexOf("[[") - 1);
                                            string secName = okey[2].Substring(okey[2].IndexOf("[[") + 3);

                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "REVR", clsConfig.getprintmsg("2451") + "#: " + secName));

                                            // As in the normal branch, the second-name line
                                            // precedes the item row. Here RecpForm is called with
                                            // true instead of false.
                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "REVR", RecpForm(strqty, outt, true)));

                                            if (!string.IsNullOrEmpty(okey[9]) && _kitchenDualLang)
                                            {
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "REVR", RecpForm(" ", okey[9], true)));
                                            }
                                        }
                                        else
                                        {
                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "REVR", RecpForm(strqty, okey[2], true)));

                                            if (!string.IsNullOrEmpty(okey[9]) && _kitchenDualLang)
                                            {
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "REVR", RecpForm(" ", okey[9], true)));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        ////pot
                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD2", ""));

                                        // Canceled sub-rows follow the same kind "1" and
                                        // other-kind rules as normal sub-rows, but every line is
                                        // reversed. Kind "1" also prints no second-language line
                                        // here.
                                        if (okey[2] != null && okey[2] != "")
                                        {
                                            string strspace = "    ";
                                            string name = okey[2];

                                            if (okey[4] == "1")
                                            {
                                                if (okey[2].IndexOf("[[") >= 0)
                                                {
                                                    string secName = okey[2].Substring(okey[2].IndexOf("[[") + 3);
                                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "REVR", clsConfig.getprintmsg("2451") + "#: " + secName));
                                                    name = okey[2].Substring(0, okey[2].IndexOf("[[") - 1);
                                                }
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "REVR", "< " + name + " >"));
                                            }
                                            else
                                            {
                                                if (okey[2].IndexOf("[[") >= 0)
                                                {
                                                    string out1 = okey[2].Substring(0, okey[2].IndexOf("[[") - 1);
                                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "REVR", strspace + strqty + " " + out1 + temp));

                                                    if (!string.IsNullOrEmpty(okey[9]) && _kitchenDualLang)
                                                    {
                                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "REVR", strspace + "  " + okey[9]));
                                                    }
                                                }
                                                else
                                                {
                                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD2", ""));

                                                    // Same one-space or three-space gap rule on field 6
                                                    // as in the normal branch, and the same
                                                    // FormatException for an empty field 6.
                                                    if (System.Convert.ToInt32(okey[6]) > 1)
                                                    {
                                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "REVR", strspace + strqty + "   " + okey[2] + temp));
                                                    }
                                                    else
                                                    {
                                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "REVR", strspace + strqty + " " + okey[2] + temp));
                                                    }

                                                    if (!string.IsNullOrEmpty(okey[9]) && _kitchenDualLang)
                                                    {
                                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "REVR", strspace + "  " + okey[9]));
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "REVR", strqty + " " + okey[2]));

                                            if (!string.IsNullOrEmpty(okey[9]) && _kitchenDualLang)
                                            {
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "REVR", "  " + okey[9]));
                                            }
                                        }

                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                    }
                                }
                            }
                        }

                        // The tail gets the same table and order text as the header. That is
                        // either the parameters, or field 12 of the first row plus the key split
                        // into its first 8 and next 5 characters. Every tail also receives the
                        // other printers' lists.
                        if (_saledate != "")
                            InsertTail(lstRuleStringKitchen, _custinfo, _tablename, _saledate, _check_no, _m_tinfo, ttlarrProtItemList);
                        else
                            InsertTail(lstRuleStringKitchen, _custinfo, ((string[])orditemSouce[0])[12], key.Substring(0, 8), key.Substring(8, 5), _m_tinfo, ttlarrProtItemList);
                        // The list is stored by reference. Lines added to it later, before the
                        // print loop, still print with this ticket.
                        arrPrinters.Add(lstRuleStringKitchen);
                    }           // end printerlist
                }
                else if (_makeoption == 1)
                {
                    // default
                    if (_saledate != "")
                    {
                        // Mode 1 with _saledate prints every row of this printer on one ticket. It
                        // is built on the list created at the top, so the original recpKitchen
                        // already writes into it.
                        var placeType = Util.GetPlaceType(_saledate, _check_no);

                        InsertHeader(lstRuleStringKitchen, defPrinter, _tablename, _saledate + _check_no, _Rush, isReprint, isUpdate, placeType);

                        // In this layout the all-cancel banner comes before the unit-price
                        // heading, the reverse of mode 0, and the heading text is print message
                        // 1104.
                        if (_AllCanceled)
                        {
                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT3", ""));
                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "REVR", clsConfig.getprintmsg("5337")));
                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                        }

                        if (clsConfig.codevals("CF122", 16) == "1")//단가항목 처리 추가.
                        {
                            PrintOrderHeader(lstRuleStringKitchen, clsConfig.getprintmsg("1104"));
                        }

                        // Unit price, marker and quantity text are derived exactly as in mode 0,
                        // including the str2qty override and the 10 or 13 field unit rule.
                        foreach (string[] okey in arrProtItemList)
                        {
                            string unitPriceString = "";
                            if (okey.Length > 10 && !string.IsNullOrEmpty(okey[10]?.ToString()))
                            {
                                if (clsConfig.codevals("CF122", 16) == "1")
                                    unitPriceString = Util.GetNumberByCurrentPrecision(double.Parse(okey[10].ToString()));
                            }

                            double dQty = 0;
                            string strqty = "";
                            string temp = "";

                            if (okey.Length > 8 && !string.IsNullOrEmpty(okey[8]))
                            {
                                temp = " *";
                            }

                            if (!string.IsNullOrEmpty(okey[1]))
                            {
                                dQty = clsUtil.str2float(okey[1]);

                                if (dQty != 0)
                                {
                                    strqty = dQty.ToString();
                                }

                                if (okey[7] == "1")
                                {
                                    strqty = clsUtil.str2qty(dQty.ToString());
                                }
                            }

                            if (okey.Length == 10 || okey.Length == 13)
                            {
                                if (!string.IsNullOrEmpty(okey[okey.Length - 3]) && okey[okey.Length - 3] == "1")
                                {
                                    if (dQty != 0)
                                    {
                                        strqty = dQty.ToString(_sqtyformat);
                                    }
                                    if (!string.IsNullOrEmpty(_unit) && _unit != "")
                                    {
                                        strqty = strqty + " " + _unit;
                                    }
                                }
                            }

                            // The branch choice is the same as in mode 0: normal for non-negative
                            // quantities on a ticket that is not all-canceled, reversed otherwise.
                            if (dQty >= 0 && !_AllCanceled)
                            {
                                if (string.IsNullOrEmpty(okey[2]))
                                {
                                    //memo
                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
                                    // A memo keeps the four-space indent and FONT2, then FONT1 is
                                    // restored.
                                    string strspace = "    ";
                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "MEMO", strspace + okey[5]));
                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                }
                                else
                                {
                                    //KEYKEY
                                    if (okey[4] == "0")
                                    {
                                        // The change-message threshold here is field 6 below 2, so
                                        // rows whose level is 1 also get AddChangePrintMsg, unlike
                                        // mode 0. An empty quantity is not padded to four spaces
                                        // in this layout.
                                        if (string.IsNullOrEmpty(okey[6]) || System.Convert.ToInt32(okey[6]) < 2)
                                        {
                                            AddChangePrintMsg(lstRuleStringKitchen, okey, _ordList, highlightStyle);
                                        }

                                        // Rows whose field 6 is above 1 get a four-space indent on
                                        // their second-name and second-language lines only. The
                                        // item row itself carries no such indent.
                                        string space = "";
                                        if (!string.IsNullOrEmpty(okey[6]) && System.Convert.ToInt32(okey[6]) > 1)
                                        {
                                            space = "    ";
                                        }
                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD2", ""));

                                        if (okey[2].IndexOf("[[") >= 0)
                                        {
                                            string outt = okey[2].Substring(0, okey[2].IndexOf("[[") - 1);
                                            string secName = okey[2].Substring(okey[2].IndexOf("[[") + 3);

                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", space + clsConfig.getprintmsg("2451") + "#: " + secName));
                                            // The row text is RecpForm2 of the quantity with -3,
                                            // followed directly by the name. It is paired with
                                            // unitPriceString through the builder using 2 and 1.
                                            recpKitchen.AddDoubleAlignmentRichString(RecpForm2(strqty, -3) + outt, unitPriceString, 2, 1);
                                            PrintSecondNameOfItem(lstRuleStringKitchen, okey[2]);
                                            if (!string.IsNullOrEmpty(okey[9]) && _kitchenDualLang)
                                            {
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", RecpForm(" ", space + okey[9], true)));
                                            }
                                        }
                                        else
                                        {
                                            recpKitchen.AddDoubleAlignmentRichString(RecpForm2(strqty, -3) + okey[2], unitPriceString, 2, 1);
                                            PrintSecondNameOfItem(lstRuleStringKitchen, okey[2]);
                                            if (!string.IsNullOrEmpty(okey[9]) && _kitchenDualLang)
                                            {
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", RecpForm(" ", space + okey[9], true)));
                                            }
                                        }

                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                    }
                                    else
                                    {
                                        // Sub-rows of kind "1" get AddChangePrintMsg, the same as
                                        // in mode 0.
                                        if (okey[4].Equals("1"))
                                        {
                                            AddChangePrintMsg(lstRuleStringKitchen, okey, _ordList, highlightStyle);
                                        }

                                        string space = "";

                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD2", ""));

                                        // Besides a non-empty name, this layout requires field 4
                                        // to parse above 0. A negative kind such as "-1" falls to
                                        // the plain quantity-and-name line below, and a
                                        // non-numeric field 4 throws FormatException.
                                        if (okey[2] != null && okey[2] != "" && System.Convert.ToInt32(okey[4]) > 0)
                                        {
                                            string strspace = "    ";

                                            // For kind "1" the second-name line comes before the
                                            // bracketed name, and a bracketed second-language line
                                            // follows it when enabled.
                                            if (okey[4] == "1")
                                            {
                                                string name = okey[2];
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                                if (okey[2].IndexOf("[[") >= 0)
                                                {
                                                    string secName = okey[2].Substring(okey[2].IndexOf("[[") + 3);
                                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("2451") + "#: " + secName));
                                                    name = okey[2].Substring(0, okey[2].IndexOf("[[") - 1);
                                                }

                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", "< " + name + " >"));

                                                if (!string.IsNullOrEmpty(okey[9]) && _kitchenDualLang)
                                                {
                                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", "< " + okey[9] + " >"));
                                                }
                                            }
                                            else
                                            {
                                                if (okey[2].IndexOf("[[") >= 0)
                                                {
                                                    string out1 = okey[2].Substring(0, okey[2].IndexOf("[[") - 1);
                                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD2", ""));
                                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", strspace + strqty + " " + space + out1 + temp));

                                                    if (!string.IsNullOrEmpty(okey[9]) && _kitchenDualLang)
                                                    {
                                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", strspace + "  " + space + okey[9]));
                                                    }
                                                }
                                                else
                                                {
                                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD2", ""));

                                                    // Same one-space or three-space gap rule on field 6
                                                    // as in mode 0. An empty field 6 throws here.
                                                    if (System.Convert.ToInt32(okey[6]) > 1)
                                                    {
                                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", strspace + strqty + "   " + space + okey[2] + temp));
                                                    }
                                                    else
                                                    {
                                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", strspace + strqty + " " + space + okey[2] + temp));
                                                    }

                                                    if (!string.IsNullOrEmpty(okey[9]) && _kitchenDualLang)
                                                    {
                                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", strspace + "  " + space + okey[9]));
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // The fallback line for negative kinds has the
                                            // quantity, a space and the name, with no indent and
                                            // no " *" marker.
                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", strqty + " " + space + okey[2]));

                                            if (!string.IsNullOrEmpty(okey[9]) && _kitchenDualLang)
                                            {
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", "  " + space + okey[9]));
                                            }
                                        }

                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                    }
                                }
                            }
                            else
                            {
                                //prefix
                                if (okey[6] != "" && System.Convert.ToInt32(okey[6]) > 1)
                                {
                                    // As in mode 0, canceled rows with field 6 above 1 print
                                    // without a quantity.
                                    strqty = "";
                                }

                                // Same banner condition as in mode 0, but the line is added
                                // without the FONT2/FONT1 wrapping, so it prints in the current
                                // font.
                                if (!_AllCanceled && System.Convert.ToInt32(okey[4]) < 2 && (string.IsNullOrEmpty(okey[6]) || System.Convert.ToInt32(okey[6]) < 2))
                                {
                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "REVR", clsConfig.getprintmsg("5373")));
                                }

                                if (string.IsNullOrEmpty(okey[2]))
                                {
                                    ////memo
                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                    // A canceled memo in this layout uses FONT1 and a four-space
                                    // indent, while a normal memo uses FONT2.
                                    string strspace = "    ";
                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "MEMO", strspace + okey[5]));
                                }
                                else
                                {
                                    ////KEYKEY
                                    if (okey[4] == "0")
                                    {
                                        // Rows whose field 6 is above 1 get the four-space indent
                                        // on their second-name and second-language lines.
                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD2", ""));
                                        string space = "";
                                        if (!string.IsNullOrEmpty(okey[6]) && System.Convert.ToInt32(okey[6]) > 1)
                                        {
                                            space = "    ";
                                        }

                                        if (okey[2].IndexOf("[[") >= 0)
                                        {
                                            string outt = okey[2].Substring(0, okey[2].IndexOf("[[") - 1);
                                            string secName = okey[2].Substring(okey[2].IndexOf("[[") + 3);

                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "REVR", space + clsConfig.getprintmsg("2451") + "#: " + secName));
                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD2", ""));
                                            // ALIGNDOUBLEREVR records carry the left text and the
                                            // unit price in one string joined by "|", instead of
                                            // going through recpKitchen. For quantity "2", name
                                            // "Tea" and price "3.50", the text is RecpForm2's
                                            // quantity followed by "Tea|3.50"; with the price
                                            // column off, it ends in a bare "|".
                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLEREVR", RecpForm2(strqty, -3) + outt + "|" + unitPriceString));

                                            if (!string.IsNullOrEmpty(okey[9]) && _kitchenDualLang)
                                            {
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "REVR", RecpForm(" ", space + okey[9], true)));
                                            }
                                        }
                                        else
                                        {
                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLEREVR", RecpForm2(strqty, -3) + okey[2] + "|" + unitPriceString));

                                            if (!string.IsNullOrEmpty(okey[9]) && _kitchenDualLang)
                                            {
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "REVR", RecpForm(" ", space + okey[9], true)));
                                            }
                                        }

                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                    }
                                    else
                                    {
                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD2", ""));

                                        // Same field 4 above 0 rule as the normal branch; a
                                        // negative kind falls to the ALIGNDOUBLEREVR fallback
                                        // line.
                                        if (okey[2] != null && okey[2] != "" && System.Convert.ToInt32(okey[4]) > 0)
                                        {
                                            string strspace = "    ";

                                            if (okey[4] == "1")
                                            {
                                                string name = okey[2];
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                                if (okey[2].IndexOf("[[") >= 0)
                                                {
                                                    string secName = okey[2].Substring(okey[2].IndexOf("[[") + 3);
                                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "REVR", clsConfig.getprintmsg("2451") + "#: " + secName));
                                                    name = okey[2].Substring(0, okey[2].IndexOf("[[") - 1);
                                                }
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "REVR", "< " + name + " >"));

                                                if (!string.IsNullOrEmpty(okey[9]) && _kitchenDualLang)
                                                {
                                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "REVR", "< " + okey[9] + " >"));
                                                }
                                            }
                                            else
                                            {
                                                if (okey[2].IndexOf("[[") >= 0)
                                                {
                                                    string out1 = okey[2].Substring(0, okey[2].IndexOf("[[") - 1);
                                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD2", ""));
                                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "REVR", strspace + strqty + " " + out1 + temp));

                                                    if (!string.IsNullOrEmpty(okey[9]) && _kitchenDualLang)
                                                    {
                                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "REVR", strspace + "  " + okey[9]));
                                                    }
                                                }
                                                else
                                                {
                                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));

                                                    if (System.Convert.ToInt32(okey[6]) > 1)
                                                    {
                                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "REVR", strspace + strqty + "   " + okey[2] + temp));
                                                    }
                                                    else
                                                    {
                                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "REVR", strspace + strqty + " " + okey[2] + temp));
                                                    }

                                                    if (!string.IsNullOrEmpty(okey[9]) && _kitchenDualLang)
                                                    {
                                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "REVR", strspace + "  " + okey[9]));
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // The fallback for negative kinds uses ALIGNDOUBLEREVR
                                            // with no "|" part, so no price is attached.
                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLEREVR", RecpForm2(strqty, -3) + okey[2]));

                                            if (!string.IsNullOrEmpty(okey[9]) && _kitchenDualLang)
                                            {
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "REVR", "  " + okey[9]));
                                            }
                                        }
                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                    }
                                }
                            }
                        }

                        // The tail always uses the parameters directly. Exactly one ticket is
                        // added in this layout, even when the row list is empty.
                        InsertTail(lstRuleStringKitchen, _custinfo, _tablename, _saledate, _check_no, _m_tinfo, ttlarrProtItemList);
                        arrPrinters.Add(lstRuleStringKitchen);
                    }
                    else
                    {
                        // Mode 1 without _saledate groups rows by field 10 + field 11 only, so
                        // rows that differ only in field 3 share a ticket. The key must be at
                        // least 13 characters because the tail splits it 8 + 5.
                        SortedList orditem = new SortedList();

                        foreach (string[] arrdst in arrProtItemList)
                        {
                            // 출력 시간 체크 : 보드유지
                            if (!orditem.Contains(arrdst[10] + arrdst[11]))
                            {
                                ArrayList arrItem = new ArrayList();
                                arrItem.Add(arrdst);
                                orditem.Add(arrdst[10] + arrdst[11], arrItem);
                            }
                            else
                            {
                                ((ArrayList)orditem[arrdst[10] + arrdst[11]]).Add(arrdst);
                            }
                        }

                        // Groups are visited in sorted key order, one ticket each.
                        foreach (string key in orditem.Keys)
                        {
                            // Only the list is renewed. recpKitchen is not rebuilt because this
                            // layout never writes through it.
                            lstRuleStringKitchen = new List<string[]>();
                            // The header below takes its table text from field 12 of the first row
                            // and uses the whole key as its order text. GetPlaceType is still
                            // called, with the empty _saledate.
                            ArrayList orditemSouce = (ArrayList)orditem[key];

                            // 프린터별 리스트 출력 (KEY값 첫 값은 TAG)
                            InsertHeader(lstRuleStringKitchen, defPrinter, ((string[])orditemSouce[0])[12], key, _Rush, isReprint, isUpdate, Util.GetPlaceType(_saledate, _check_no));

                            // The all-cancel banner is the same as in the other layouts. There is
                            // no unit-price heading in this layout.
                            if (_AllCanceled)
                            {
                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT3", ""));
                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "REVR", clsConfig.getprintmsg("5337")));
                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            }

                            // This layout has no unit price, no AddChangePrintMsg calls, and no
                            // str2qty formatting from field 7.
                            foreach (string[] okey in orditemSouce)
                            {
                                double dQty = 0;
                                string strqty = "";
                                string temp = "";

                                // SHARERQTY 일경우 수량 * 표시
                                if (okey.Length > 8 && !string.IsNullOrEmpty(okey[8]))
                                {
                                    temp = " *";
                                }

                                if (!string.IsNullOrEmpty(okey[1]))
                                {
                                    dQty = clsUtil.str2float(okey[1]);

                                    if (dQty != 0)
                                    {
                                        strqty = dQty.ToString();
                                    }
                                    else
                                    {
                                        // Unlike the other layouts, a zero quantity prints as four
                                        // spaces rather than empty. An empty field 1 still leaves
                                        // strqty empty.
                                        strqty = "    ";
                                    }
                                }

                                // The 10 or 13 field unit rule is the same as above; it can
                                // overwrite the four spaces with " " + _unit for a zero quantity.
                                if (okey.Length == 10 || okey.Length == 13)
                                {
                                    if (!string.IsNullOrEmpty(okey[okey.Length - 3]) && okey[okey.Length - 3] == "1")
                                    {
                                        if (dQty != 0)
                                        {
                                            strqty = dQty.ToString(_sqtyformat);
                                        }

                                        if (!string.IsNullOrEmpty(_unit) && _unit != "")
                                        {
                                            strqty = strqty + " " + _unit;
                                        }
                                    }
                                }

                                // Here _AllCanceled is not checked. Non-negative rows print in the
                                // normal style even on an all-cancel ticket, and only the banner
                                // above marks the ticket.
                                if (dQty >= 0)// 수량이 0 이상이면.
                                {
                                    if (string.IsNullOrEmpty(okey[2]))
                                    {
                                        //memo
                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT3", ""));
                                        // Memo text is printed in FONT3 without an indent.
                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "MEMO", okey[5]));
                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                    }
                                    else
                                    {
                                        //KEYKEY
                                        if (okey[4] == "0")
                                        {
                                            // Item rows print the name line first, in BOLD1
                                            // through RecpForm with true. The second name follows
                                            // it, indented four spaces in FONT1, the reverse of
                                            // the other layouts' order.
                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));

                                            if (okey[2].IndexOf("[[") >= 0)
                                            {
                                                string outt = okey[2].Substring(0, okey[2].IndexOf("[[") - 1);
                                                string secName = okey[2].Substring(okey[2].IndexOf("[[") + 3);

                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", RecpForm(strqty, outt, true)));
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", "    " + clsConfig.getprintmsg("2451") + "#: " + secName));
                                            }
                                            else
                                            {
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", RecpForm(strqty, okey[2], true)));
                                            }

                                            // The second-language line uses a three-space indent
                                            // in FONT1.
                                            if (!string.IsNullOrEmpty(okey[9]) && _kitchenDualLang)
                                            {
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", "   " + okey[9]));
                                            }

                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                        }
                                        else
                                        {
                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));

                                            // Same field 4 above 0 rule as mode 1 with _saledate;
                                            // negative kinds fall to the plain line further down.
                                            if (okey[2] != null && okey[2] != "" && System.Convert.ToInt32(okey[4]) > 0)
                                            {
                                                string strspace = "    ";

                                                if (okey[4] == "1")
                                                {
                                                    string name = okey[2];
                                                    // Kind "1" rows use FONT1: optional second-name
                                                    // line, then the bracketed name, then an optional
                                                    // bracketed second-language line.
                                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));

                                                    if (okey[2].IndexOf("[[") >= 0)
                                                    {
                                                        string secName = okey[2].Substring(okey[2].IndexOf("[[") + 3);
                                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("2451") + "#: " + secName));
                                                        name = okey[2].Substring(0, okey[2].IndexOf("[[") - 1);
                                                    }
                                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", "< " + name + " >"));

                                                    if (!string.IsNullOrEmpty(okey[9]) && _kitchenDualLang)
                                                    {
                                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", "< " + okey[9] + " >"));
                                                    }
                                                }
                                                else
                                                {
                                                    if (okey[2].IndexOf("[[") >= 0)
                                                    {
                                                        string out1 = okey[2].Substring(0, okey[2].IndexOf("[[") - 1);
                                                        // Other-kind sub-rows use BOLD3 with the four-space
                                                        // indent, quantity, name and " *" marker.
                                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD3", ""));
                                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", strspace + strqty + " " + out1 + temp));

                                                        if (!string.IsNullOrEmpty(okey[9]) && _kitchenDualLang)
                                                        {
                                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));

                                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", strspace + "  " + okey[9]));
                                                        }
                                                    }
                                                    else
                                                    {
                                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD3", ""));

                                                        // Same field 6 gap rule; an empty field 6 throws
                                                        // here.
                                                        if (System.Convert.ToInt32(okey[6]) > 1)
                                                        {
                                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", strspace + strqty + "   " + okey[2] + temp));
                                                        }
                                                        else
                                                        {
                                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", strspace + strqty + " " + okey[2] + temp));
                                                        }

                                                        if (!string.IsNullOrEmpty(okey[9]) && _kitchenDualLang)
                                                        {
                                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", strspace + "  " + okey[9]));
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // The fallback line holds the quantity and the name
                                                // only.
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", strqty + " " + okey[2]));

                                                if (!string.IsNullOrEmpty(okey[9]) && _kitchenDualLang)
                                                {
                                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", "  " + okey[9]));
                                                }
                                            }

                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                        }
                                    }
                                }
                                else // item qty < 0
                                {
                                    //prefix
                                    if (_AllCanceled)
                                    {
                                        // In this layout the per-row 5373 banner, with style REV,
                                        // is added only on all-cancel tickets. That is the
                                        // opposite condition of the other layouts, and it is
                                        // reached only by negative rows.
                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT3", ""));
                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "REV", clsConfig.getprintmsg("5373")));
                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                    }

                                    // A canceled memo prints in FONT3 without an indent, the same
                                    // as a normal memo in this layout.
                                    if (string.IsNullOrEmpty(okey[2]))
                                    {
                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT3", ""));
                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "MEMO", okey[5]));
                                        lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                    }
                                    else
                                    {
                                        //KEYKEY
                                        if (okey[4] == "0")
                                        {
                                            // FONT3 is set and then BOLD3; the item line uses the
                                            // same RecpForm and second-name order as the normal
                                            // rows above.
                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT3", ""));
                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD3", ""));

                                            if (okey[2].IndexOf("[[") >= 0)
                                            {
                                                string outt = okey[2].Substring(0, okey[2].IndexOf("[[") - 1);
                                                string secName = okey[2].Substring(okey[2].IndexOf("[[") + 3);

                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", RecpForm(strqty, outt, true)));
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", "    " + clsConfig.getprintmsg("2451") + "#: " + secName));
                                            }
                                            else
                                            {
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", RecpForm(strqty, okey[2], true)));
                                            }

                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                        }
                                        else
                                        {
                                            ////pot
                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT3", ""));
                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "BOLD3", ""));

                                            // A "((" in a canceled sub-row name splits off an
                                            // extra message. The part before it, minus one
                                            // character, is the name, and the text from three
                                            // characters after the marker's start is printed
                                            // indented as "< message >" in FONT1. For example,
                                            // "Soup ((-extra" gives "Soup" and "< extra >".
                                            if (okey[2] != null && okey[2] != "" && okey[2].IndexOf("((") >= 0) // POT 음식 우선제공으로 인한 차액 표시 nnnn((- #1234))
                                            {
                                                string strspace = "    ";
                                                string outt = okey[2].Substring(0, okey[2].IndexOf("((") - 1);
                                                string attrPriMsg = okey[2].Substring(okey[2].IndexOf("((") + 3);

                                                // The name part may still contain a "[[" second
                                                // name, which is split by the same one-character and
                                                // three-character offsets.
                                                if (outt.IndexOf("[[") >= 0)
                                                {
                                                    string secName = outt.Substring(outt.IndexOf("[[") + 3);
                                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", strqty + " " + outt.Substring(0, outt.IndexOf("[[") - 1)));
                                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", strspace + clsConfig.getprintmsg("2451") + "#: " + secName));
                                                }
                                                else
                                                {
                                                    lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", strqty + " " + outt));
                                                }
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                                // The message line always follows the name, or the
                                                // name and second name, and is printed in FONT1.
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", strspace + "< " + attrPriMsg + " >"));
                                            }
                                            else
                                            {
                                                // Names without "((" print as quantity, a space and
                                                // the full name, with any "[[" part left in.
                                                lstRuleStringKitchen.Add(DocumentPrinter.GetContent("STR", "", strqty + " " + okey[2]));
                                            }

                                            lstRuleStringKitchen.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                        }
                                    }
                                }
                            }

                            // The tail takes the table text from field 12 of the first row and the
                            // key split into its first 8 and next 5 characters, the same as the
                            // header's source.
                            InsertTail(lstRuleStringKitchen, _custinfo, ((string[])orditemSouce[0])[12], key.Substring(0, 8), key.Substring(8, 5), _m_tinfo, ttlarrProtItemList);
                            arrPrinters.Add(lstRuleStringKitchen);
                        }
                    }
                }
            }

            #region ㄹㅇ 프린트 해야됨
            // This runs after all tickets are built. recpKitchen still refers to the last builder
            // created, so the blank line and the "-" rule go to the list that builder was
            // constructed around. In mode 0 that is the last group's ticket, which arrPrinters
            // holds by reference.
            recpKitchen.AddEmptyLine(1);
            recpKitchen.AddRichString("-", 1, 1, Alignment.Left);

            // Each ticket is printed in the order it was added. When arrPrinters is empty, no
            // printer object is created at all.
            foreach (List<string[]> plist in arrPrinters)
            {
                // Every ticket goes to the port returned for _cukey, as an LPT-type printer with
                // "K00". defPrinter is not used here; it only appears in the header text.
                DocumentPrinter dp = new DocumentPrinter($"{DocumentPrinter.GetKitchenPrintPort(_cukey)}", CALDEFEN.clsPOSPrint.PRINTTYPE.LPT, "K00");

                // Each list is printed together with the kitchenNameSpace value read at the start.
                dp.PrintData(plist, kitchenNameSpace);
                // A new printer object is created and disposed for every ticket rather than shared
                // across the loop.
                dp.Dispose();
            }
            #endregion
        }

        #endregion
    }
}
