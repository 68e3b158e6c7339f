/*
 * Builds and sends printer output: kitchen memos, table-move and join slips, and text for the
 * customer display. A print job is an ArrayList of lines, where entries beginning "PRTF(" are
 * formatting directives and all other entries are text. InsertHeader and InsertTail frame a memo.
 * PrintKitchenNow, PrintKitchenNow_Reprint and MakeHoldKitchenBill load this POS's kitchen units
 * and the order rows, then pass them to MakeKitchenContent. PrintoutInternal takes a SortedList of
 * jobs whose keys are looked up as bas_pt values, opens an LPT, serial or Windows raw printer for
 * each, and sends the lines. Printout only queues clones on m_prtal, while kitchenPrintout prints
 * at once; WriteCDP reuses one serial printer held in wcdpout.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using Models.KitchenMemo;
using POPsAPI.Exceptions;
using PrintXP.POSPrinter;
using CALDEFEN;
using ZENMETOR.Util;
using static CALDEFEN.clsPOSPrint;

namespace POPsAPI.Common
{
	public partial class OrdCommon
	{
		/// <summary>
		/// Finds the first order line whose SNO equals res[3] and LNO equals res[4], skipping
		/// SubMenuItem entries. If that line is marked edited, appends message 2194 in a larger
		/// font, wrapped in on/off toggles of the directive named by FontColorVoid. Any exception
		/// is logged and swallowed, so the caller continues with whatever was already appended.
		/// </summary>
		private void AddChangePrintMsg(ArrayList cubill, string[] res, OrderList ordList, string FontColorVoid)
		{
			if (ordList == null) return;

			try
			{
				foreach (OrderList.Order order in ordList.Orders)
				{
					var menuItem = order.GetMenuItem;
					if (menuItem.SNO.Equals(res[3]) && menuItem.LNO.Equals(res[4]) && !(menuItem is SubMenuItem))
					{
						if (menuItem.IsEdit)
						{
							cubill.Add("PRTF(" + FontColorVoid + ",1)");
							cubill.Add("PRTF(FONT,1)");
							cubill.Add(ZENMETOR.Util.clsConfig.getmsg("2194"));
							cubill.Add("PRTF(FONT,0)");
							cubill.Add("PRTF(" + FontColorVoid + ",0)");
						}
						// Stops at the first main-item match, whether or not it was edited, so
						// later orders with the same SNO/LNO are never checked.
						break;
					}
				}
			}
			catch (Exception Ex)
			{
				clsUtil.writeerrlog("Kitchen Memo print Change Insert Error : " + Ex.ToString() + Environment.NewLine + " AddChangePrintMsg ");
			}
		}

		/// <summary>
		/// Returns 0, or -1 if any printer throws. Negative PrintData codes are only logged and do
		/// not change the result. One failing key does not stop the remaining keys from printing.
		/// </summary>
		private int PrintoutInternal(SortedList _sl, string _strLanguage)
		{
			// The count passed to PrintData comes from CF122 position 3. When prtTF is "T" and the
			// count is 0, the count is raised to 1 for this call only and prtTF is cleared, so a
			// later call with 0 passes 0 again.
			int num = Convert.ToInt32(clsConfig.codevals("CF122", 3));
			int result = 0;
			if (prtTF == "T" && num == 0)
			{
				prtTF = "";
				num = 1;
			}
			// Two lookups keyed by bas_pt, one for the port and one for the model. SortedList.Add
			// throws if getPorts returns the same bas_pt twice.
			SortedList sortedList = new SortedList();
			SortedList sortedList2 = new SortedList();
			DataRow[] ports = clsConfig.getPorts();
			foreach (DataRow dataRow in ports)
			{
				sortedList.Add(dataRow["bas_pt"].ToString(), dataRow["port"].ToString());
				sortedList2.Add(dataRow["bas_pt"].ToString(), dataRow["posmodel"].ToString());
			}
			foreach (string key in _sl.Keys)
			{
				// A job key with no configured unit gets an empty port. That falls through to
				// WinRawPrinter with an empty name and is then logged as a blank port.
				string obj = ((sortedList[key] == null) ? "" : sortedList[key].ToString());
				string text = ((sortedList2[key] == null) ? "" : sortedList2[key].ToString());
				// Serial settings default to 9600 baud, no parity, 8 data bits and no handshake. A
				// configured string is split on commas: [0] baud, [1] parity name, [2] data bits,
				// [4] handshake name; [3] is not read. An unrecognised name keeps the default.
				// Parsing happens before the try, so a short or non-numeric string throws out of
				// the method.
				string pOSPRTCONFIG = clsConfig.GetPOSPRTCONFIG(key);
				int baudRate = 9600;
				Parity parity = Parity.None;
				int dataBits = 8;
				Handshake handshake = Handshake.None;
				if (pOSPRTCONFIG != "")
				{
					string[] array = pOSPRTCONFIG.Split(',');
					baudRate = Convert.ToInt32(array[0]);
					switch (array[1])
					{
						case "None":
							parity = Parity.None;
							break;
						case "Even":
							parity = Parity.Even;
							break;
						case "Mark":
							parity = Parity.Mark;
							break;
						case "Odd":
							parity = Parity.Odd;
							break;
						case "Space":
							parity = Parity.Space;
							break;
					}
					dataBits = Convert.ToInt32(array[2]);
					switch (array[4])
					{
						case "None":
							handshake = Handshake.None;
							break;
						case "RequestToSend":
							handshake = Handshake.RequestToSend;
							break;
						case "RequestToSendXOnXOff":
							handshake = Handshake.RequestToSendXOnXOff;
							break;
						case "XOnXOff":
							handshake = Handshake.XOnXOff;
							break;
					}
				}
				ArrayList arrayList = (ArrayList)_sl[key];
				Console.WriteLine(key);
				POSPrinter printer = null;
				clsPOSPrint.PRINTTYPE printType = clsPOSPrint.PRINTTYPE.LPT;
				

				// Model MD210 selects the USB print type; every other model uses LPT.
				if (text == "MD210")
				{
					printType = clsPOSPrint.PRINTTYPE.USB;
				}
				else
				{
					printType = clsPOSPrint.PRINTTYPE.LPT;
				}
				try
				{
 					// The port prefix chooses the transport: "LPT…" goes to a parallel printer,
 					// "COM…" to a serial printer, and anything else is treated as a Windows
 					// printer name.
 					if (obj.StartsWith("LPT"))
 					{
						printer = new LPTPOSPrinter(obj.Trim(), printType, clsConfig.CFLang);
					}
					else if (obj.StartsWith("COM"))
					{
						printer = new SerialPOSPrinter(obj.Trim(), baudRate, dataBits, parity, handshake, printType, clsConfig.CFLang);
					}
					else
					{
						printer = new WinRawPrinter(obj.Trim(), printType, clsConfig.CFLang);
					}
					int num2 = printer.PrintData(arrayList, num);
					if (num2 < 0)
					{
						clsUtil.writeerrlog(obj + " Print Error");
						// -4 gets an extra timeout log line after the generic error line.
						if (num2 == -4)
						{
							clsUtil.writeerrlog(obj + " Target Device Timed Out.. ");
						}
					}
					if (string.IsNullOrEmpty(obj))
					{
						clsUtil.writeerrlog(key + "\tPORT is Blank");
					}
				}
				catch (Exception ex)
				{
					clsUtil.writeerrlog(key + "\t" + obj + " Print Error : " + ex.ToString());
					result = -1;
				}
				finally
				{
					// Only serial printers are disposed here. This releases the COM port so the
					// next key, or the next call, can reopen it.
					if (printer != null && printer is SerialPOSPrinter)
					{
						((SerialPOSPrinter)printer).Dispose();
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Appends a memo header to _orgbill. _checkno is the sale date and check number joined,
		/// matched against SALEDATE + CHECK_NO, and the five characters after the first eight are
		/// printed as the check number, so it must be at least 13 characters long. Optional blocks
		/// depend on CF122 flags: customer name (11), guest count (12), table/check placement (14),
		/// image (1) and highlight style (7).
		/// </summary>
		private void InsertHeader(string _name, string _tablename, string _checkno, ArrayList _orgbill, bool Rush, bool isReprint, bool isUpdate)
		{
			DataTable dataTable = null;
			if (clsConfig.codevals("CF122", 11) == "1")
			{
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.AppendLine("SELECT CUSTOMER_CODE");
				stringBuilder.AppendLine("     , ISNULL(LASTNAME, '') AS LASTNAME");
				stringBuilder.AppendLine("     , ISNULL(MIDDLEINITIAL, '') AS MIDDLEINITIAL");
				stringBuilder.AppendLine("     , ISNULL(FIRSTNAME, '') AS FIRSTNAME");
				stringBuilder.AppendLine("     , ISNULL(PHONE, '') AS PHONE");
				stringBuilder.AppendLine("     , ISNULL(MOBILE, '') AS MOBILE");
				stringBuilder.AppendLine("     , ISNULL(CUSTOMER_CARD, '') AS CUSTOMER_CARD");
				stringBuilder.AppendLine("FROM CUSTOMER");
				stringBuilder.AppendLine("WHERE CUSTOMER_CODE = (");
				// A blank customer code becomes NULL, so the outer equality matches no row and the
				// customer block is skipped.
				stringBuilder.AppendLine("\t\t\t\t\t\tSELECT CASE WHEN RTRIM(CUSTOMER_CODE) = '' THEN NULL ELSE CUSTOMER_CODE END AS CUSTOMER_CODE");
				stringBuilder.AppendLine("\t\t\t\t\t\tFROM ORDER_H");
				stringBuilder.AppendLine("\t\t\t\t\t\tWHERE SALEDATE + CHECK_NO = '" + QuoteSqlLiteral(_checkno) + "'");
				stringBuilder.AppendLine("\t\t\t\t\t\t)");
				dataTable = new DataTable();
				// A failed query or zero rows sets the table back to null; the later blocks test
				// only for null.
				if (clsDBProcess.DBSelect(stringBuilder.ToString(), dataTable, true, true) != 0)
				{
					dataTable = null;
				}
				else if (dataTable.Rows.Count == 0)
				{
					dataTable = null;
				}
			}
			DataTable dataTable2 = null;
			if (clsConfig.codevals("CF122", 12) == "1")
			{
				dataTable2 = new DataTable();
				// BUSI_TYPE is selected as well, but only PERSON from the first row is printed.
				if (clsDBProcess.DBSelect($"SELECT PERSON, BUSI_TYPE FROM ORDER_H WHERE SALEDATE + CHECK_NO = '{QuoteSqlLiteral(_checkno)}'", dataTable2, true, true) != 0)
				{
					dataTable2 = null;
				}
				else if (dataTable2.Rows.Count == 0)
				{
					dataTable2 = null;
				}
			}
			// Reprint, update and rush banners use REVR by default, or COLOR when CF122 position 7
			// is "1". The table/check block always uses COLOR.
			string text = "REVR";
			if (!string.IsNullOrEmpty(clsConfig.codevals("CF122", 7)) && clsConfig.codevals("CF122", 7) == "1")
			{
				text = "COLOR";
			}
			string str = "COLOR";
			// Each job built in this file starts with PRTF(@).
			_orgbill.Add("PRTF(@)");
			if (clsConfig.codevals("CF122", 1) == "1")
			{
				_orgbill.Add("PRTF(ALIGN,C)");
				_orgbill.Add("PRTF(IMAGE, 0)");
			}
			_orgbill.Add("");
			_orgbill.Add("");
			_orgbill.Add("PRTF(ALIGN,C)");
			_orgbill.Add("");
			_orgbill.Add("PRTF(FONT,2)");
			_orgbill.Add(_name);
			if (isReprint)
			{
				_orgbill.Add("PRTF(" + text + ",1)");
				_orgbill.Add("PRTF(FONT,1)");
				_orgbill.Add(ZENMETOR.Util.clsConfig.getmsg("5309"));
				_orgbill.Add("PRTF(" + text + ",0)");
			}
			if (isUpdate)
			{
				_orgbill.Add("PRTF(" + text + ",1)");
				_orgbill.Add("PRTF(FONT,1)");
				_orgbill.Add("Order Changed");
				_orgbill.Add("PRTF(" + text + ",0)");
			}
			_orgbill.Add("PRTF(ALIGN,L)");
			_orgbill.Add("PRTF(FONT,0)");
			if (dataTable2 != null && clsConfig.codevals("CF122", 12) == "1")
			{
				_orgbill.Add(line);
				_orgbill.Add("PRTF(FONT,2)");
				_orgbill.Add("PRTF(ALIGN,R)");
				_orgbill.Add("Guest : " + dataTable2.Rows[0]["PERSON"].ToString());
				_orgbill.Add("PRTF(FONT,0)");
				_orgbill.Add("PRTF(ALIGN,L)");
			}
			if (Rush)
			{
				_orgbill.Add("");
				_orgbill.Add("PRTF(ALIGN,C)");
				_orgbill.Add("PRTF(FONT,1)");
				_orgbill.Add("PRTF(" + text + ",1)");
				_orgbill.Add("RUSH  ORDER");
				_orgbill.Add("PRTF(FONT,0)");
				_orgbill.Add("PRTF(" + text + ",0)");
				_orgbill.Add("PRTF(ALIGN,L)");
			}
			// CF122 position 14 "0" prints the table/check block here, "1" prints it in InsertTail
			// instead, and any other value prints it in neither place.
			if (clsConfig.codevals("CF122", 14) == "0")
			{
				_orgbill.Add(line);
				_orgbill.Add("PRTF(FONT,2)");
				_orgbill.Add("PRTF(" + str + ",1)");
				_orgbill.Add("PRTF(FONT,5)");
				// Width 21 here, against 20 in InsertTail.
				_orgbill.Add(aligndouble(_tablename, _checkno.Substring(8, 5), 21));
				_orgbill.Add("PRTF(BOLD1,0)");
				_orgbill.Add("PRTF(FONT,1)");
			}
			if (dataTable != null)
			{
				DataRow dataRow = dataTable.Rows[0];
				_orgbill.Add("PRTF(FONT,0)");
				_orgbill.Add(line);
				_orgbill.Add("PRTF(BOLD1,1)");
				// The name is printed only if some part is non-blank, and the parts are joined
				// with single spaces that skip blanks. For example, first "A", middle "" and last
				// "B" give "A B".
				if ((dataRow["FIRSTNAME"].ToString() + dataRow["MIDDLEINITIAL"].ToString() + dataRow["LASTNAME"].ToString()).Trim() != "")
				{
					string value = string.Empty;
					value += dataRow["FIRSTNAME"].ToString().Trim();
					value += ((dataRow["MIDDLEINITIAL"].ToString().Trim() == "") ? string.Empty : (" " + dataRow["MIDDLEINITIAL"].ToString().Trim()));
					value += ((dataRow["LASTNAME"].ToString().Trim() == "") ? string.Empty : (" " + dataRow["LASTNAME"].ToString().Trim()));
					_orgbill.Add(aligndouble("CUST. NAME : ", value, PRTMAXWITH));
				}
			}
			_orgbill.Add("PRTF(FONT,0)");
			// This turns COLOR off even when the table block that turned it on was skipped.
			_orgbill.Add("PRTF(" + str + ",0)");
			_orgbill.Add(line);
		}

		/// <summary>
		/// Appends the footer: time and server name, an optional table/check line, an optional
		/// pager line, then six line feeds and a full cut. It must be the last thing added to a
		/// job. The server code is looked up with the sale date and check number as separate
		/// columns, unlike InsertHeader's joined value.
		/// </summary>
		private void InsertTail(ArrayList _orgbill, string custinfo, string _tablename, string _saledate, string _checkno)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("SELECT SERVER_EMPCODE FROM ORDER_H ");
			stringBuilder.AppendLine(string.Format("WHERE SALEDATE = '{0}' AND CHECK_NO = '{1}'", QuoteSqlLiteral(_saledate), QuoteSqlLiteral(_checkno)));
			string empcode = clsDBProcess.DBSelect(stringBuilder.ToString(), true);
			_orgbill.Add(line);
			_orgbill.Add(aligndouble(DateTime.Now.ToString(), clsUtil.getempname(empcode), PRTMAXWITH));
			if (clsConfig.codevals("CF122", 14) == "1")
			{
				_orgbill.Add(line);
				_orgbill.Add("PRTF(FONT,2)");
				_orgbill.Add("PRTF(COLOR,1)");
				_orgbill.Add(aligndouble(_tablename, (_saledate + _checkno).Substring(8, 5), 20));
			}
			// The pager line prints whenever TablePagerNo is non-null, even if it is empty.
			if (m_tinfo.TablePagerNo != null)
			{
				_orgbill.Add("");
				_orgbill.Add("PRTF(ALIGN,C)");
				_orgbill.Add("PRTF(FONT,1)");
				_orgbill.Add("PRTF(BOLD1,0)");
				_orgbill.Add(m_tinfo.TablePagerLabel + " : " + m_tinfo.TablePagerNo);
				_orgbill.Add("PRTF(FONT,0)");
				_orgbill.Add("");
			}
			_orgbill.Add("PRTF(LINEFEED,6)");
			_orgbill.Add("PRTF(CUT,F)");
		}

		/// <summary>
		/// Writes two lines to the customer display unit C00. The width comes from the model: MD300
		/// 20, MD305 16, MD306 20 with the CDPUSB type. Any other model leaves the width at 0,
		/// which truncates both lines to empty. Nothing is sent when C00 has no port.
		/// </summary>
		public void WriteCDP(string _line1, string _line2)
		{
			ArrayList arrayList = new ArrayList();
			string text = clsDBProcess.DBSelect("select POSMODEL from posunit where unittype='C00' and pos_id = '" + QuoteSqlLiteral(clsUtil.getposid()) + "'", true);
			int num = 0;
			clsPOSPrint.PRINTTYPE pt = PRINTTYPE.CDP;
			
			if (text == "MD300")
			{
				num = 20;
			}
			else if (text == "MD305")
			{
				num = 16;
			}
			else if (text == "MD306")
			{
				num = 20;
				pt = PRINTTYPE.CDPUSB;
			}
			string pORTPROP = clsConfig.GetPORTPROP("C00");
			string pORT = clsConfig.GetPORT("C00");
			if (string.IsNullOrEmpty(pORT))
			{
				return;
			}
			int baudRate = 9600;
			Parity parity = Parity.None;
			int dataBits = 8;
			Handshake handshake = Handshake.None;
			// Same comma-separated layout as in PrintoutInternal. These settings only matter on
			// the first call, because the printer is kept in wcdpout afterwards.
			if (pORTPROP != "")
			{
				string[] array = pORTPROP.Split(',');
				baudRate = Convert.ToInt32(array[0]);
				switch (array[1])
				{
					case "None":
						parity = Parity.None;
						break;
					case "Even":
						parity = Parity.Even;
						break;
					case "Mark":
						parity = Parity.Mark;
						break;
					case "Odd":
						parity = Parity.Odd;
						break;
					case "Space":
						parity = Parity.Space;
						break;
				}
				dataBits = Convert.ToInt32(array[2]);
				switch (array[4])
				{
					case "None":
						handshake = Handshake.None;
						break;
					case "RequestToSend":
						handshake = Handshake.RequestToSend;
						break;
					case "RequestToSendXOnXOff":
						handshake = Handshake.RequestToSendXOnXOff;
						break;
					case "XOnXOff":
						handshake = Handshake.XOnXOff;
						break;
				}
			}
			// The display printer is created once and reused. If creation fails, it is logged,
			// wcdpout stays null and nothing is written; the next call tries again.
			if (wcdpout == null)
			{
				try
				{
					wcdpout = new SerialPOSPrinter(pORT, baudRate, dataBits, parity, handshake, pt, clsConfig.CFLang);
				}
				catch (Exception ex)
				{
					clsUtil.L4NLogger.AppendLog("CDP Error", ZENMETOR.Util.Log4NetLogger.LogType.fatal, ex);
				}
			}

			arrayList.Add("PRTF(@)");
			// Each line is padded with spaces or cut to exactly the width. With width 20, "HELLO"
			// gains 15 spaces and a 25-character line keeps its first 20. Both are sent as one
			// entry, so the second line starts at character 20.
			if (_line1.Length < num)
			{
				string text2 = "";
				for (int num2 = num; num2 > _line1.Length; num2--)
				{
					text2 += " ";
				}
				_line1 += text2;
			}
			else
			{
				_line1 = _line1.Substring(0, num);
			}
			if (_line2.Length < num)
			{
				string text3 = "";
				for (int num3 = num; num3 > _line2.Length; num3--)
				{
					text3 += " ";
				}
				_line2 += text3;
			}
			else
			{
				_line2 = _line2.Substring(0, num);
			}
			arrayList.Add(_line1 + _line2);
			if (wcdpout != null)
			{
				wcdpout.PrintData(arrayList, 1);
			}
		}

		/// <summary>
		/// The welcome text is C00 values 1 and 2.
		/// </summary>
		public void WriteCDPWelcome()
		{
			string value = clsConfig.GetValue("C00", 1);
			string value2 = clsConfig.GetValue("C00", 2);
			WriteCDP(value, value2);
		}

		/// <summary>
		/// A one-shot 10-second timer that restores the welcome text. Each call creates its own
		/// timer, and the handler runs on a thread-pool thread.
		/// </summary>
		public void ClearCDPWait()
		{
			System.Timers.Timer timer = new System.Timers.Timer(10000.0);
			timer.Elapsed += tmr_Elapsed;
			timer.Enabled = true;
		}

		/// <summary>
		/// Disables the timer after writing so it fires only once.
		/// </summary>
		private void tmr_Elapsed(object sender, ElapsedEventArgs e)
		{
			System.Timers.Timer timer = (System.Timers.Timer)sender;
			WriteCDPWelcome();
			timer.Enabled = false;
		}

		/// <summary>
		/// For each kitchen (K__), B00 and R00 unit on this POS that has a COM port, tries to open
		/// the port. On failure it shows a modal message 5217 with {0} replaced by a label: message
		/// 1444 for B00, 1443 for R00, or the unit name for kitchen units. Each failing port blocks
		/// until its dialog is closed.
		/// </summary>
		public void CheckPorts()
		{
			DataTable dataTable = new DataTable();
			clsDBProcess.DBSelect("select unittype,port,name from posunit " + Environment.NewLine + "where pos_id = '" + QuoteSqlLiteral(clsUtil.getposid()) + "' and (unittype like 'K__' or unittype in ('B00','R00'))" + Environment.NewLine + "and port like 'COM%'", dataTable, true, true);
			if (dataTable.Rows.Count > 0)
			{
				foreach (DataRow row in dataTable.Rows)
				{
					if (CheckPort(row[1].ToString()) != 0)
					{
						string text = "";
						string text2 = "";
						if (row[0].ToString() == "B00")
						{
							text = clsConfig.getmsg("1444");
						}
						else if (row[0].ToString() == "R00")
						{
							text = clsConfig.getmsg("1443");
						}
						else
						{
							text = row[2].ToString();
						}
						text2 = clsConfig.getmsg("5217");
						text2 = text2.Replace("{0}", text);
						using (F_BAS_MESSAGE f_BAS_MESSAGE = new F_BAS_MESSAGE(clsConfig.getmsg("5218"), text2))
						{
							f_BAS_MESSAGE.StartPosition = FormStartPosition.CenterScreen;
							f_BAS_MESSAGE.ShowDialog();
						}
					}
				}
			}
			dataTable.Dispose();
		}

		/// <summary>
		/// Uses fixed 9600 8N1 settings rather than the configured ones. The using block releases
		/// the port before returning.
		/// </summary>
		private int CheckPort(string _port)
		{
			using (SerialPOSPrinter printer = new SerialPOSPrinter(_port, 9600, 8, Parity.None, Handshake.None, PRINTTYPE.LPT, clsConfig.CFLang))
			{
				return printer.PrintData(new ArrayList(), 0);   // 보낼 것 없이 포트만 연다: 열 수 없으면 -1
			}
		}

		/// <summary>
		/// Queues a shallow clone, so the caller may clear or reuse its list. Lines inside a cloned
		/// SortedList's jobs are still shared.
		/// </summary>
		public void Printout(ArrayList _al)
		{
			if (_al != null)
			{
				m_prtal.Add(_al.Clone());
			}
		}

		public void Printout(SortedList _sl)
		{
			if (_sl != null)
			{
				m_prtal.Add(_sl.Clone());
			}
		}

		private void ImmediatePrintout(ArrayList _al)
		{
			if (_al != null)
			{
				PrintoutInternal(_al, clsConfig.CFLang);
			}
		}

		/// <summary>
		/// Prints synchronously, bypassing the m_prtal queue.
		/// </summary>
		public void kitchenPrintout(SortedList _sl)
		{
			if (_sl != null)
			{
				PrintoutInternal(_sl, clsConfig.CFLang);
			}
		}

		/// <summary>
		/// Does nothing for an empty job or a missing port. Otherwise writes only text lines,
		/// skipping PRTF directives. Every entry is cast to string.
		/// </summary>
		private void KitchenLog(ArrayList _al, string _strport)
		{
			if (_al.Count == 0 || string.IsNullOrEmpty(_strport))
			{
				return;
			}
			clsUtil.writeinfolog("[KITCHEN]\t-----PORT : " + _strport ?? "");
			foreach (string item in _al)
			{
				if (!item.StartsWith("PRTF("))
				{
					clsUtil.writeinfolog("[KITCHEN]\t" + item ?? "");
				}
			}
			clsUtil.writeinfolog("[KITCHEN]\t----------------");
		}

		/// <summary>
		/// Runs on a background thread so the database lookup and serial write do not block the
		/// caller, and the thread does not keep the process alive. Each title and value pair goes
		/// through aligndouble at the display width, then the two-line overload runs, which repeats
		/// the model lookup.
		/// </summary>
		public void WriteCDP(string title1, string value1, string title2, string value2)
		{
			new Thread(delegate ()
			{
				string text = clsDBProcess.DBSelect("select POSMODEL from posunit where unittype='C00' and pos_id = '" + QuoteSqlLiteral(clsUtil.getposid()) + "'", true);
				int num = 0;
				if (text == "MD300")
				{
					num = 20;
				}
				else if (text == "MD305")
				{
					num = 16;
				}
				else if (text == "MD306")
				{
					num = 20;
				}
				string value3 = aligndouble(title1, value1, num);
				string value4 = aligndouble(title2, value2, num);
				WriteCDP(value3, value4);
			})
			{
				IsBackground = true
			}.Start();
		}

		/// <summary>
		/// Builds a TABLE MOVE slip, or a TABLE JOIN slip when bmove is false, and adds it to sltab
		/// under _curow's bas_pt. SortedList.Add throws if that printer already has an entry in
		/// sltab.
		/// </summary>
		public void MakeMoveTabBill(string _srctabname, string _tgttabname, bool bmove, ref SortedList sltab, DataRow _curow)
		{
			ArrayList arrayList = new ArrayList();
			arrayList.Add("PRTF(@)");
			arrayList.Add("PRTF(ALIGN,C)");
			arrayList.Add("PRTF(BOLD1,1)");
			arrayList.Add("PRTF(FONT,2)");
			if (bmove)
			{
				arrayList.Add("TABLE MOVE");
			}
			else
			{
				arrayList.Add("TABLE JOIN");
			}
			arrayList.Add("PRTF(BOLD1,0)");
			arrayList.Add("PRTF(ALIGN,L)");
			arrayList.Add("PRTF(FONT,0)");
			arrayList.Add("DATE:" + DateTime.Now.ToString());
			arrayList.Add(line);
			arrayList.Add("PRTF(BOLD1,1)");
			arrayList.Add("PRTF(FONT,2)");
			arrayList.Add("SOURCE TABLE : " + _srctabname);
			arrayList.Add("TARGET TABLE : " + _tgttabname);
			arrayList.Add("PRTF(FONT,0)");
			arrayList.Add("PRTF(BOLD1,0)");
			arrayList.Add(line);
			arrayList.Add("Process By : " + clsUtil.getempno());
			arrayList.Add("PRTF(LINEFEED,5)");
			arrayList.Add("PRTF(CUT,F)");
			sltab.Add(_curow["bas_pt"].ToString(), arrayList);
		}
		/// <summary>
		/// Maps this POS's kitchen units by bas_pt to port, name and model, then runs one batch.
		/// The batch reads held items from F_HOLDKITCHEN, then clears HOLDTIME on expired held
		/// rows, and its final UPDATE clears expired HOLDTIME on every ORDER_D row without a POS
		/// filter. Returns an empty list if either query fails.
		/// </summary>
		private SortedList MakeHoldKitchenBill()
		{
			SortedList sortedList = new SortedList();
			SortedList printNames = new SortedList();
			SortedList subPrintNames = new SortedList();
			SortedList sublPrintModels = new SortedList();
			ArrayList ardt = new ArrayList();
			int num = Convert.ToInt32(clsConfig.codevals("CF122", 6));
			if (clsDBProcess.DBSelect("select bas_pt,port,name,posmodel from posunit " + Environment.NewLine + "where pos_id = '" + QuoteSqlLiteral(clsUtil.getposid()) + "'" + Environment.NewLine + "and (unittype like 'K__') ", ardt, true) == 0)
			{
				foreach (string[] item in ardt)
				{
					printNames.Add(item[0], item[1]);
					subPrintNames.Add(item[0], item[2]);
					sublPrintModels.Add(item[0], item[3]);
				}
				ardt.Clear();

				var query = new StringBuilder();
				// A half quantity on an item that is not weight-checked prints as 1 with @half
				// appended to the name. For example, QTY 0.5 and NAME "X" become QTY 1 and "X (" +
				// message 1224 + ")".
				query.AppendLine("SELECT PORT, CASE WHEN QTY = 0.5 AND WEIGHTCHK <> '1' THEN 1 ELSE QTY END AS QTY ");
				query.AppendLine(", CASE WHEN QTY = 0.5 AND WEIGHTCHK <> '1' THEN NAME + @half ELSE NAME END AS NAME ");
				query.AppendLine(", SNO, LNO, MEMO, TNO, WEIGHTCHK, SUB_PORT ");
				query.AppendLine(", CASE WHEN QTY = 0.5 AND WEIGHTCHK <> '1' AND SUB_NAME IS NOT NULL AND SUB_NAME <> '' THEN SUB_NAME + @half ELSE SUB_NAME END AS SUB_NAME ");
				query.AppendLine(", SALEDATE, CHECK_NO, TABNAME ");
				query.AppendLine("FROM dbo.F_HOLDKITCHEN(@posid) ");
				// The SELECT comes before the UPDATEs in the batch, so the rows it reads still
				// carry their hold times.
				query.AppendLine("ORDER BY PORT,SNO,LNO, MEMO,TNO ");
				query.AppendLine("");
				query.AppendLine("UPDATE ORDER_D SET HOLDTIME=NULL ");
				query.AppendLine("WHERE SALEDATE + CHECK_NO + CONVERT(VARCHAR(5),SNO) IN(SELECT ");
				query.AppendLine("                                                        OD.SALEDATE+OD.CHECK_NO+CONVERT(VARCHAR(5),OD.SNO) FROM ORDER_D OD ");
				query.AppendLine("                                                        JOIN ITEM_PRINT IP ON OD.ITEM_SUBMENU = IP.ITEM_CODE");
				query.AppendLine("                                                        JOIN ITEM ON ITEM.ITEM_CODE = IP.ITEM_CODE");
				query.AppendLine("                                                        WHERE LNO='0' AND OD.POS_ID = @posid AND OD.HOLDTIME IS NOT NULL");
				query.AppendLine("                                                        AND OD.HOLDTIME < GETDATE())");
				query.AppendLine("");
				query.AppendLine("UPDATE ORDER_D SET HOLDTIME = NULL WHERE ORDER_D.HOLDTIME < GETDATE()");

				SqlCommand command = new SqlCommand();
				command.Parameters.AddWithValue("@posid", System.Data.SqlDbType.Char).Value = clsUtil.getposid();
				command.Parameters.AddWithValue("@half", System.Data.SqlDbType.NVarChar).Value = " (" + clsConfig.getmsg("1224") + ")";
				command.CommandText = query.ToString();

				if (clsDBProcess.DBSelect(command, ardt) == 0)
				{
					return MakeKitchenContent(ardt, printNames, subPrintNames, sublPrintModels, sortedList, num, false);
				}
			}
			return sortedList;
		}

		/// <summary>
		/// Reprints only the order rows whose column 3 is found in al_sno. Contains compares
		/// objects, so al_sno must hold strings equal to those values. Unlike the other builders, a
		/// failed query throws DataProcessException instead of returning an empty list.
		/// </summary>
		public SortedList PrintKitchenNow_Reprint(string strsaledate, string strcheck_no, ArrayList al_sno, bool ishold, bool Rush)
		{
			SortedList sortedList = new SortedList();
			SortedList sortedList2 = new SortedList();
			SortedList subPrintNames = new SortedList();
			SortedList sublPrintModels = new SortedList();
			ArrayList ardt = new ArrayList();
			int num = Convert.ToInt32(clsConfig.codevals("CF122", 6));

			// The business label is "EAT IN" for type E, "DELIVERY" for type R, and otherwise the
			// table name from F_GETTABLENAME.
			var BusinessType = clsDBProcess.DBSelect("select (case when BUSI_TYPE = 'E' then 'EAT IN'" + Environment.NewLine +
						"\t\twhen BUSI_TYPE = 'R' then 'DELIVERY'" + Environment.NewLine +
						"\t\telse dbo.F_GETTABLENAME(tab_code) end)" + Environment.NewLine +
						", CUSTOMERPHONE from order_h " + Environment.NewLine + "where saledate = '" + QuoteSqlLiteral(strsaledate) + "' and check_no = '" + QuoteSqlLiteral(strcheck_no) + "'", true);
			var CustomerPhone = clsDBProcess.DBSelect("select CUSTOMERPHONE from order_h " + Environment.NewLine + "where saledate = '" + QuoteSqlLiteral(strsaledate) + "' and check_no = '" + QuoteSqlLiteral(strcheck_no) + "'", true);

			clsDBProcess.DBSelect("select bas_pt,port,name,posmodel from posunit " + Environment.NewLine + "where pos_id = '" + QuoteSqlLiteral(clsUtil.getposid()) + "'" + Environment.NewLine + "and (unittype like 'K__') ", ardt, true);
			foreach (string[] item in ardt)
			{
				sortedList2.Add(item[0], item[1]);
				subPrintNames.Add(item[0], item[2]);
				sublPrintModels.Add(item[0], item[3]);
			}
			ardt.Clear();
			SqlCommand command = new SqlCommand();

			// The order's POS_ID is passed on so the query can cover orders entered on another
			// terminal.
			string otherPosId = clsDBProcess.DBSelect($"SELECT POS_ID FROM ORDER_D WHERE SALEDATE = '{QuoteSqlLiteral(strsaledate)}' AND CHECK_NO = '{QuoteSqlLiteral(strcheck_no)}'", true);

			GetKitchenQuery(command, strsaledate, strcheck_no, false, otherPosId);

			if (clsDBProcess.DBSelect(command, ardt) == 0)
			{
				var reprintRows = new ArrayList();
				foreach (string[] row in ardt)
				{
					if (!String.IsNullOrWhiteSpace(row[3]) && al_sno.Contains(row[3]))
						reprintRows.Add(row);
				}

				return MakeKitchenContent(reprintRows, sortedList2, subPrintNames, sublPrintModels, sortedList, num, BusinessType, strsaledate, strcheck_no, false, CustomerPhone, Rush, null, true, false, "0.000");
			}
			throw new DataProcessException("re-print");
		}

		/// <summary>
		/// Prints one order line (sno). ishold is passed to F_KITCHENNOW as 1 or 0. The same batch
		/// then clears HOLDTIME for that line after the rows are read. Returns an empty list if the
		/// query fails.
		/// </summary>
		public SortedList PrintKitchenNow(string strsaledate, string strcheck_no, string sno, bool ishold)
		{
			SortedList sortedList = new SortedList();
			SortedList sortedList2 = new SortedList();
			SortedList subPrintNames = new SortedList();
			SortedList sublPrintModels = new SortedList();
			ArrayList ardt = new ArrayList();
			int num = Convert.ToInt32(clsConfig.codevals("CF122", 6));
			clsDBProcess.DBSelect("select bas_pt,port,name,posmodel from posunit " + Environment.NewLine + "where pos_id = '" + QuoteSqlLiteral(clsUtil.getposid()) + "'" + Environment.NewLine + "and (unittype like 'K__') ", ardt, true);
			foreach (string[] item in ardt)
			{
				sortedList2.Add(item[0], item[1]);
				subPrintNames.Add(item[0], item[2]);
				sublPrintModels.Add(item[0], item[3]);
			}
			ardt.Clear();
			if (clsDBProcess.DBSelect($"select port,qty,name,sno,lno,memo,tno,weightchk,sub_port,sub_name,saledate,check_no,tabname from dbo.F_KITCHENNOW('" + QuoteSqlLiteral(strsaledate) + "','" + QuoteSqlLiteral(strcheck_no) + "','" + QuoteSqlLiteral(sno) + "'," + (ishold ? "1" : "0") + ") order by port,sno,lno,memo, tno" + Environment.NewLine + "update order_d set holdtime=null " + Environment.NewLine + "where saledate = '" + QuoteSqlLiteral(strsaledate) + "' and check_no = '" + QuoteSqlLiteral(strcheck_no) + "' and sno = '" + QuoteSqlLiteral(sno) + "' and holdtime is not null ", ardt, true) == 0)
			{
				return MakeKitchenContent(ardt, sortedList2, subPrintNames, sublPrintModels, sortedList, num, false);
			}
			return sortedList;
		}

		/// <summary>
		/// Doubles single quotes so a value can sit inside '…' in the SQL built above; for example
		/// a'b becomes a''b. Null is returned unchanged.
		/// </summary>
		private static string QuoteSqlLiteral(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}
	}
}
