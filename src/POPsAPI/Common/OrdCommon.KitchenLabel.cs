/*
 * Builds kitchen ticket content for the printer and sends it out. Label_Kitchen groups the order
 * rows stored under _cukey into tickets and lays out the item, set, memo and translated lines for
 * each one. It appends each ticket's tail with InsertTail and then prints every ticket to the
 * kitchen port for that key. The two private helpers add lines to the same kind of list:
 * InsertHeader adds the ticket header and AddChangePrintMsg adds an edit marker. Each content list
 * is a List<string[]> of GetContent commands. A FONT or FORMAT entry comes before the text it
 * applies to, so the order of the Add calls decides how the ticket looks.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using System.Collections.Generic;
using ZENMETOR.Util;

using Models.Enum;
using POPs;
using POPsAPI.Helper;
using KitchenMemo = Models.KitchenMemo;

namespace POPsAPI.Common
{
	public partial class OrdCommon
	{
		/// <summary>
		/// Gets the rows through _retsl[_cukey], which must be an ArrayList of string[]. Each row
		/// uses these fields: [1] quantity, [2] menu name, [3] grouping key, [4] row kind, [5] memo
		/// text, [6] a count checked against 1, [8] memo flag and [9] second-language name. With no
		/// sale date, fields [10], [11] and [12] are also read.
		/// </summary>
		public void Label_Kitchen(SortedList _retsl, int _makeoption, string _tablename, string _saledate, string _check_no, string _custinfo, bool _Rush, KitchenMemo.OrderList _ordList, string _sqtyformat, string _unit, bool _kitchenDualLang, string _cukey, TABLEINFO _m_tinfo, bool isReprint, bool isUpdate)
		{
			// Holds one finished content list per ticket. Printing starts only after every ticket
			// has been built.
			ArrayList alps = new ArrayList();
			List<string[]> arr = new List<string[]>();
			arr.Clear();

			// Maps each ticket key to its rows. A SortedList keeps the keys in order, so tickets
			// print in ascending key order.
			SortedList slStn = new SortedList();

			foreach( string[] ret in (ArrayList)_retsl[ _cukey ] )
			{
				// An empty _saledate means the rows can come from different checks. The key then
				// starts with the sale date and check number, for example "20240105" + "00012" +
				// ret[3], so rows from different checks never share a ticket.
				if( _saledate == string.Empty )
				{
					if( slStn.ContainsKey( ret[10] + ret[11] + ret[3] ) == false )
					{
						ArrayList alBawHalf = new ArrayList();
						alBawHalf.Add( ret );
						slStn.Add( ret[10] + ret[11] + ret[3] , alBawHalf );
					}
					else
					{
						((ArrayList)slStn[ ret[10] + ret[11] + ret[3] ]).Add( ret );
					}
				}
				else
				{
					// With a known sale date every row belongs to one check, so the grouping is by
					// ret[3] alone.
					if( slStn.ContainsKey( ret[3] ) == false )
					{
						ArrayList alBawHalf = new ArrayList();
						alBawHalf.Add( ret );
						slStn.Add( ret[3] , alBawHalf );
					}
					else
					{
						((ArrayList)slStn[ ret[3] ]).Add( ret );
					}
				}
			}

			foreach(string keys in slStn.Keys)
			{
				// Each ticket gets a fresh list. Reusing arr would make tickets already stored in
				// alps grow.
				arr = new List<string[]>();
				ArrayList alTemp = (ArrayList)slStn[ keys ];
				// 보류 주문 (_saledate 없음): 티켓마다 자기 테이블, 일자, 체크 번호
				string tablename = _saledate == string.Empty ? ((string[])alTemp[0])[12] : _tablename;
				// The key has to start with an 8-character date and a 5-character check number.
				// Substring throws if ret[10] and ret[11] together are shorter than 13 characters.
				string saledate = _saledate == string.Empty ? keys.Substring( 0, 8 ) : _saledate;
				string check_no = _saledate == string.Empty ? keys.Substring( 8, 5 ) : _check_no;

				// Starts each ticket with a blank line.
				arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent ( "STR", "", "" ) );

				StringBuilder sb = new StringBuilder();
				// Looks up the customer name for this ticket's check. A non-empty result adds a
				// large memo line before the items.
				sb.AppendLine("SELECT dbo.F_GETCUSTOMERNAME(CUSTOMER_CODE) AS NAME");
				sb.AppendLine("FROM ORDER_H");
				sb.AppendLine("WHERE SALEDATE + CHECK_NO = '" + EscapeSql( saledate+check_no ) + "'");
				string temps = clsDBProcess.DBSelect( sb.ToString(), true );

				if( temps != string.Empty )
				{
					arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent ( "FONT", "FONT3", "" ) );
					arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent ( "STR", "MEMO", clsConfig.getprintmsg( "6030" ) + ": " + temps ) );
					arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent ( "STR", "", "" ) );
				}

				// FONT1 is the default style for item lines. Each branch below returns to it or to
				// BOLD1 after its own styled lines.
				arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent ( "FONT", "FONT1", "" ) );

				foreach( string[] sTemp in alTemp )
				{
					double dQty = 0.0;
					string sQty = "";
					string memo = "";

					// A non-empty field [8] adds " *" after the item name. Only the indented
					// sub-item lines use this marker.
					if( sTemp.Length > 8 && !string.IsNullOrEmpty( sTemp[8] ) )
						memo = " *";

					// A zero or empty quantity leaves sQty empty, so no number prints. For
					// example, "2" gives "2".
					if( !string.IsNullOrEmpty( sTemp[1] ) )
					{
						dQty = clsUtil.str2float( sTemp[1] );
						if( dQty != 0.0 )
							sQty = dQty.ToString();
					}
					//SQTY 나온경우만 적용
					if( sTemp.Length == 10 || sTemp.Length == 13)
					{
						// Only rows of length 10 or 13 have this flag, at index 7 or 10. When it
						// is "1", the quantity uses _sqtyformat and the unit is appended, for
						// example "1.5 kg".
						if( !string.IsNullOrEmpty( sTemp[sTemp.Length - 3] ) && sTemp[sTemp.Length - 3] == "1" )
						{
							if( dQty != 0.0 )
								sQty = dQty.ToString( _sqtyformat );

							if( !string.IsNullOrEmpty( _unit ) && _unit != "" )
								sQty = sQty + " " + _unit;
						}
					}

					// A row with no menu name is a memo line. It prints field [5] indented in
					// FONT2.
					if( string.IsNullOrEmpty( sTemp[2] ) )
					{
						arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent ( "FONT", "FONT2", "" ) );
						arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent ( "STR", "MEMO", "    " + sTemp[5] ) );
						arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent ( "FONT", "FONT1", "" ) );
					}
					else if( sTemp[ 4 ] == "0" )
					{
						// Pads an empty quantity so the name still lines up in RecpForm.
						if( string.IsNullOrEmpty( sQty ) ) sQty = "    ";
						arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent ( "FONT", "BOLD2", "" ) );
						if( sTemp[ 2 ].IndexOf( "[[" ) >= 0 ) //SET 메뉴인 경우 변경일자 표시
						{
							// The name ends one character before "[[". The added time starts three
							// characters after it, skipping "[[" and one separator. For example,
							// in "Combo [[ 12:30", the name is "Combo" and the time is "12:30".
							string sSetMenuNm = sTemp[ 2 ].Substring( 0, sTemp[ 2 ].IndexOf( "[[" ) - 1 );
							string sTimeAdded = sTemp[ 2 ].Substring( sTemp[ 2 ].IndexOf( "[[" ) + 3 );

							arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent ( "FONT", "BOLD1", "" ) );
							arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent ( "STR", "", clsConfig.getprintmsg( "2451" ) + "#: " + sTimeAdded ) );
							arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent ( "FONT", "BOLD2", "" ) );
							arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent ( "STR", "", RecpForm( sQty, sSetMenuNm, true ) ) );
							if( !string.IsNullOrEmpty( sTemp[ 9 ] ) & _kitchenDualLang )
							{
								arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent ( "FONT", "BOLD1", "" ) );
								arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent ( "STR", "", RecpForm( "  ", sTemp[ 9 ], true ) ) );
							}
						}
						else
						{
							arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent ( "STR", "", RecpForm( sQty, sTemp[ 2 ], true ) ) );
							if( !string.IsNullOrEmpty( sTemp[ 9 ] ) & _kitchenDualLang )
							{
								arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent ( "FONT", "BOLD1", "" ) );
								arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent ( "STR", "", RecpForm( "  ", sTemp[ 9 ], true ) ) );
							}
						}
						arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent ( "FONT", "FONT1", "" ) );
					}
					else
					{
						// Field [2] is already known to be non-empty here, so this is always true.
						if( sTemp[2] != null && sTemp[2] != "" )
						{
							string sPre = "    ";
							string sMenu = sTemp[ 2 ];
							// Kind "1" prints the name between angle brackets in BOLD1. If the
							// name has the "[[" suffix, the second-language name and the added
							// time print first.
							if( sTemp[ 4 ] == "1" )
							{
								if( sTemp[ 2 ].IndexOf( "[[" ) >= 0 )
								{
									string sTimeAdded = sTemp[ 2 ].Substring( sTemp[ 2 ].IndexOf( "[[" ) + 3 );
									arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "FONT", "BOLD1", "" ) );
									arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "STR", "", RecpForm( "  ", sTemp[ 9 ], true ) ) );
									arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "STR", "", clsConfig.getprintmsg( "2451" ) + "#: " + sTimeAdded ) );
									sMenu = sTemp[ 2 ].Substring( 0, sTemp[ 2 ].IndexOf( "[[" ) - 1 );
								}
								arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent ( "FONT", "BOLD1", "" ) );
								arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent ( "STR", "", "< " + sMenu + " >" ) );
								if( !string.IsNullOrEmpty( sTemp[9] ) & _kitchenDualLang )
								{
									arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent ( "STR", "", "< " + sTemp[ 9 ] + " >" ) );
								}
							}
							else
							{
								if( sTemp[ 2 ].IndexOf( "[[" ) >= 0 ) //SET 메뉴인 경우 변경일자 표시
								{
									arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "FONT", "BOLD2", "" ) );
									// Set sub-items with an added time print indented, with the
									// time part removed.
									string sMenuWithoutTime = sTemp[ 2 ].Substring( 0, sTemp[ 2 ].IndexOf( "[[" ) - 1 );
									arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "STR", "", sPre + sQty + " " + sMenuWithoutTime + memo ) );
									if( !string.IsNullOrEmpty( sTemp[9] ) & _kitchenDualLang )
									{
										arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent ( "FONT", "BOLD2", "" ) );
										arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent ( "STR", "", sPre + "  " + sTemp[ 9 ] ) );
									}
								}
								else
								{
									arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent ( "FONT", "BOLD2", "" ) );
									// Field [6] must be an integer, or Convert.ToInt32 throws and
									// stops the whole print. A value above 1 widens the gap after
									// the quantity from one space to three.
									if( Convert.ToInt32( sTemp[ 6 ] ) > 1 )
									{
										arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "STR", "", sPre + sQty + "   " + sTemp[ 2 ] + memo ) );
									}
									else
									{
										arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "STR", "", sPre + sQty + " " + sTemp[ 2 ] + memo ) );
									}
									if( !string.IsNullOrEmpty( sTemp[9] ) & _kitchenDualLang )
									{
										arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent ( "FONT", "BOLD1", "" ) );
										arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent ( "STR", "", sPre + "  " + sTemp[ 9 ] ) );
									}
								}
							}
						}
						else
						{
							arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent ( "STR", "", sQty + " " + sTemp[ 2 ] ) );
							if( !string.IsNullOrEmpty( sTemp[9] ) & _kitchenDualLang )
							{
								arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent ( "FONT", "BOLD1", "" ) );
								arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent ( "STR", "", "  " + sTemp[ 9 ] ) );
							}
						}

						// Restores BOLD1 after every non-main item, so the next row does not keep
						// BOLD2.
						arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent ( "FONT", "BOLD1", "" ) );
					}
				}

				// InsertTail gets the per-ticket table, date and check, which come from the row
				// key when there is no sale date.
				InsertTail( arr, _custinfo, tablename, saledate, check_no, _m_tinfo );
				alps.Add( arr );
			}

			foreach( List<string[]> arraylist in alps )
			{
				// Opens a USB printer on the kitchen port for _cukey for each ticket, prints one
				// copy and disposes the printer before the next ticket.
				PrintXP.POSPrinter.DocumentPrinter STICargo = new PrintXP.POSPrinter.DocumentPrinter( string.Format( "{0}", PrintXP.POSPrinter.DocumentPrinter.GetKitchenPrintPort( _cukey ) ), CALDEFEN.clsPOSPrint.PRINTTYPE.USB, "K00" );
				STICargo.PrintData( arraylist, 1 );
				STICargo.Dispose();
			}
		}

		/// <summary>
		/// Adds a reversed edit banner before an item when the order list marks it as edited. The
		/// item is matched by res[3] as SNO and res[4] as LNO.
		/// </summary>
		private void AddChangePrintMsg( List<string[]> _arr, string[] res, KitchenMemo.OrderList ordList, string FontColorVoid )
		{
			// A null order list adds nothing.
			if( ordList == null ) { return; }

			try
			{
				foreach( var order in ordList.Orders )
				{
					var menItm = order.GetMenuItem;
					// Sub-menu items are skipped, so only a top-level item with matching numbers
					// can add the banner.
					if( menItm.SNO.Equals( res[ 3 ] ) && menItm.LNO.Equals( res[ 4 ] ) && !(menItm is KitchenMemo.SubMenuItem) )
					{
						if( menItm.IsEdit )
						{
							_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "FONT", "FONT2", "" ) );
							_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "STR", "REVR", clsConfig.getprintmsg( "2194" ) ) );
							_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "FONT", "FONT1", "" ) );
						}
						// Stops at the first match whether or not it was edited, so at most one
						// banner is added.
						return;
					}
				}
			}
			catch( Exception e1 )
			{
				// Any error is logged and not rethrown, so the ticket still prints without the
				// banner.
				clsUtil.writeerrlog( "Kitchen Memo print Change Insert Error : " + e1.ToString() + Environment.NewLine + " AddChangePrintMsg " );
			}
		}
		/// <summary>
		/// _checkno must be the 8-character sale date plus the 5-character check number, because
		/// the queries match SALEDATE + CHECK_NO against it and the check number is cut from
		/// position 8.
		/// </summary>
		private void InsertHeader( List<string[]> _arr, string _name, string _tablename, string _checkno, bool Rush, bool isReprint, bool isUpdate, SourceTypeEnum placeType = default(SourceTypeEnum) )
		{
			// The helper writes into the same _arr, so its lines keep their place among the direct
			// Add calls.
			var helper = new ReceiptBuilder<PrintXP.POSPrinter.DocumentPrinter>( _arr );

			// 고객명을 조회함
			DataTable dt = null;

			// The customer lookup runs only when clsConfig.codevals("CF122", 11) is "1".
			if( clsConfig.codevals( "CF122", 11 ) == "1" )
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine( "SELECT CUSTOMER_CODE" );
				sb.AppendLine( "     , dbo.F_GETCUSTOMERNAME(CUSTOMER_CODE) AS NAME" );
				sb.AppendLine( "     , ISNULL(PHONE, '') AS PHONE" );
				sb.AppendLine( "     , ISNULL(MOBILE, '') AS MOBILE" );
				sb.AppendLine( "     , ISNULL(CUSTOMER_CARD, '') AS CUSTOMER_CARD" );
				sb.AppendLine( "FROM CUSTOMER" );
				sb.AppendLine( "WHERE CUSTOMER_CODE = (" );
				// A blank customer code becomes NULL, so no customer row matches and the customer
				// block is skipped.
				sb.AppendLine( "						SELECT CASE WHEN RTRIM(CUSTOMER_CODE) = '' THEN NULL ELSE CUSTOMER_CODE END AS CUSTOMER_CODE" );
				sb.AppendLine( "						FROM ORDER_H" );
				sb.AppendLine( "						WHERE SALEDATE + CHECK_NO = '" + EscapeSql( _checkno ) + "'" );
				sb.AppendLine( "						)" );

				dt = new DataTable();
				// A non-zero result from DBSelect or an empty result sets dt to null, and null
				// later means no customer lines.
				if( clsDBProcess.DBSelect( sb.ToString(), dt, true, true ) != 0 )
				{
					dt = null;
				}
				else if( dt.Rows.Count == 0 )
				{
					dt = null;
				}
			}

			// 직원명
			DataTable dtEmp = null;
			// The order's PERSON is read only when position 12 is "1". Missing rows leave dtEmp
			// null.
			if( clsConfig.codevals( "CF122", 12 ) == "1" )
			{
				dtEmp = new DataTable();
				if( clsDBProcess.DBSelect( string.Format( "SELECT PERSON, BUSI_TYPE FROM ORDER_H WHERE SALEDATE + CHECK_NO = '{0}'", EscapeSql( _checkno ) ), dtEmp, true, true ) != 0 )
				{
					dtEmp = null;
				}
				else if( dtEmp.Rows.Count == 0 )
				{
					dtEmp = null;
				}
			}
			
			//HEADER
			if( clsConfig.codevals( "CF122", 1 ) == "1" )
			{
				// Adds a header image when position 1 is "1".
				_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "IMAGE", "", "" ) );
			}
			_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "FORMAT", "CENTER", "" ) );
			_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "STR", "", "" ) );

			_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "FONT", "FONT3", "" ) );

			_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "STR", "", _name ) );

			_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "FORMAT", "NEAR", "" ) );
			_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "FONT", "FONT1", "" ) );

			if( isReprint )     // reprint (포스에서 재출력 된 경우, 주방 프린터에 REPRINT 출력)
			{
				_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "STR", "", "" ) );
				_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "FONT", "FONT3", "" ) );
				_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "STR", "REVR", clsConfig.getprintmsg( "5309" ) ) );
				_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "FONT", "FONT1", "" ) );                
				_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "STR", "", "" ) );
			}

			if( isUpdate )     // update (포스에서 수정 된 경우, 주방 프린터에 UPDATE 출력)
			{
				_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "STR", "", "" ) );
				_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "FONT", "FONT3", "" ) );
				_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "STR", "REVR", clsConfig.getprintmsg( "6274" ) ) );
				_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "FONT", "FONT1", "" ) );
				_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "STR", "", "" ) );
			}

			// 직원명을 출력함
			if( dtEmp != null && clsConfig.codevals( "CF122", 12 ) == "1" )
			{
				// Prints the staff name right-aligned after a separator, then returns to FONT1 and
				// left alignment.
				_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "STR", "LINE1", "" ) );
				_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "FONT", "FONT2", "" ) );
				_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "FORMAT", "FAR", "" ) );
				_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "STR", "", clsConfig.getprintmsg( "5698" ) + " : " + dtEmp.Rows[0][ "PERSON" ].ToString() ) );
				_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "FONT", "FONT1", "" ) );
				_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "FORMAT", "NEAR", "" ) );
			}

			// Rush orders get a reversed banner under the header.
			if( Rush )
			{
				_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "STR", "", "" ) );

				_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "FONT", "FONT2", "" ) );

				_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "STR", "REVR", clsConfig.getprintmsg( "5482" ) ) );
				_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "FONT", "FONT1", "" ) );
				_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "FORMAT", "NEAR", "" ) );
			}

			// The car number query runs on every header, whatever the CF122 settings.
			string carNumber = clsDBProcess.DBSelect( string.Format( "SELECT CAR_NUMBER FROM ORDER_H WHERE SALEDATE + CHECK_NO = '{0}'", EscapeSql( _checkno ) ), true );
			if( !string.IsNullOrEmpty( carNumber ) )
			{
				_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "FONT", "BOLD4", "" ) );
				_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "STR", "", clsConfig.getprintmsg( "6585" ) + " : " + carNumber ) );
			}
			else if( clsConfig.codevals( "CF122", 14 ) == "0" )
			{
				// With no car number, a separator still goes above the table block when position
				// 14 is "0".
				_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "STR", "LINE1", "" ) );
			}
			
			if( clsConfig.codevals( "CF122", 14 ) == "0" )
			{
				_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "FONT", "BOLD5", "" ) );
				if( PrintTranslation.CanPrintInSecondLanguage )
				{
					_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "STR", "", PrintTranslation.GetWordBySecondaryLanguage( _tablename ) ) );
				}
				_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "FONT", "BOLD5", "" ) );
				// Prints the primary-language table name and the 5-character check number on one
				// line, aligned to both sides. _checkno must be at least 13 characters or
				// Substring throws.
				_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "STR", "ALIGNDOUBLE", Str2Content( PrintTranslation.GetWordByPrimaryLanguage( _tablename ), _checkno.Substring( 8, 5 ) ) ) );
				_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "FONT", "FONT1", "" ) );
			}

			//DATA
			//고객명이 있는 경우만 표시
			if( dt != null)
			{
				// Only the first customer row is used.
				DataRow drCust = dt.Rows[0];
				_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "FONT", "FONT1", "" ) );
				_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "FONT", "BOLD2", "" ) );
				
				// An empty customer name skips the separator and order-source label too.
				if( drCust["NAME"].ToString() != "" )
				{
					string sCustNm = drCust["NAME"].ToString().Trim();

					_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "STR", "LINE1", "" ) );
					
					string typeOfOrder = "";
					// Maps the order source to a label printed on the right of the customer line.
					// POS, marketplace and unknown sources get no label.
					switch( placeType )
					{
						case SourceTypeEnum.CALLCENTER:
							typeOfOrder = "(Call Center)";
							break;
						case SourceTypeEnum.POPS_CLOUD:
							typeOfOrder = "(POPs Cloud)";
							break;
						case SourceTypeEnum.POPSW_PLUS_WEB:
						case SourceTypeEnum.CONTACTLE_FRANCE_WEB:
							typeOfOrder = "(POPsW+ Order)";
							break;
						case SourceTypeEnum.MYPOPS_MOBILE:
							typeOfOrder = "(MyPOPs Order)";
							break;
						case SourceTypeEnum.POPSMARKETPLACE:
						case SourceTypeEnum.POS:
						default:
							typeOfOrder = "";
							break;
					}

					// The last argument is null when there is no source label, or 1 when there is
					// one.
					helper.AddDoubleAlignmentRichString( clsConfig.getprintmsg( "6087" ) + " : " + sCustNm, typeOfOrder, null, (typeOfOrder == "" ? default( int? ) : 1) );
					if( PrintTranslation.CanPrintInSecondLanguage )
					{
						PrintLineInSecondaryLanguage( _arr, clsConfig.getprintmsg( "6087" ) + " : " + sCustNm );
					}
				}
			}
            // Ends the header in FONT1 with a separator line, so item lines start in the default
            // style.
            _arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "FONT", "FONT1", "" ) );
			_arr.Add( PrintXP.POSPrinter.DocumentPrinter.GetContent( "STR", "LINE1", "" ) );
		}
	}
}
