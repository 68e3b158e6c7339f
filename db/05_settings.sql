/* POPs settings rows: BAS_D codes, messages, the POS '01' with its devices, one manager. No sales, orders or menu. */

/* ---- CF: configuration (codevals("CFnnn", n) = FILEDn) ---- */
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, FILED4, FILED5, FILED6, FILED11, FILED12, FILED15, HIDE) VALUES ('CF', '100', 'Store', 'POPs Restaurant', '100 Main Street', '10001', 'Tel. 555-0100', 'New York', 'NY', '', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, FILED2, FILED5, FILED6, FILED9, HIDE) VALUES ('CF', '101', 'Tax 1', 'TAX', '8', '1', '1', '0', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, FILED2, FILED5, FILED6, HIDE) VALUES ('CF', '102', 'Tax 2', 'TAX 2', '0', '0', '0', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, FILED2, FILED5, FILED6, HIDE) VALUES ('CF', '103', 'Tax 3', 'TAX 3', '0', '0', '0', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED5, FILED6, FILED7, FILED8, FILED9, FILED11, FILED12, HIDE) VALUES ('CF', '109', 'Tax exemption / TIN', '0', '0', '0', '0', '', '', '', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED2, FILED12, FILED13, FILED14, FILED15, FILED16, HIDE) VALUES ('CF', '110', 'Business day / cash drawer', '0600', '0', '0', '0', '0', '0', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED13, FILED14, FILED15, HIDE) VALUES ('CF', '111', 'Dine-in surcharge', '', '', '', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED13, FILED14, FILED15, HIDE) VALUES ('CF', '112', 'Take-out surcharge', '', '', '', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED13, FILED14, FILED15, HIDE) VALUES ('CF', '114', 'Delivery charge', '', '', '', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED4, FILED5, FILED6, FILED9, FILED10, FILED15, FILED16, HIDE) VALUES ('CF', '118', 'Surcharge / tip / weight', '0', '', '0', '0', '0', '0', '0', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, FILED2, FILED3, FILED4, FILED5, FILED6, FILED7, FILED8, FILED10, FILED13, FILED15, FILED17, FILED18, FILED19, FILED20, HIDE) VALUES ('CF', '120', 'Receipt', '0', 'F1100', '1', '0', '1', '1', '0', '0', '0', '0', '0', '0', '0', '0', 'Thank you for dining with us', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, FILED2, FILED3, FILED6, FILED10, FILED11, FILED13, FILED15, FILED20, HIDE) VALUES ('CF', '121', 'Order bill', '0', 'F2100', '1', '0', '0', '0', '0', '0', 'Thank you', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, FILED3, FILED6, FILED7, FILED10, FILED11, FILED12, FILED14, FILED15, FILED16, FILED18, HIDE) VALUES ('CF', '122', 'Kitchen ticket', '0', '1', '0', '0', '0', '0', '0', '0', '0', '0', '0', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, FILED20, HIDE) VALUES ('CF', '123', 'Wait-number ticket', '0', 'Please wait for your number', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED6, FILED7, FILED11, FILED16, HIDE) VALUES ('CF', '124', 'Miscellaneous', '1', '0', '0', '1', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED8, HIDE) VALUES ('CF', '130', 'Points', '0', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED16, HIDE) VALUES ('CF', '135', 'Network', '127.0.0.1', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, FILED2, FILED3, FILED4, FILED5, FILED6, FILED7, FILED8, FILED9, FILED10, HIDE) VALUES ('CF', '143', 'Card gateway', '', '127.0.0.1', '', '', '', '', '', '', '', '', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, FILED2, FILED3, HIDE) VALUES ('CF', '150', 'Suggested tips', '15', '18', '20', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, FILED2, HIDE) VALUES ('CF', '153', 'Online orders', '0', '2,3,4,5,6,7', '0')

/* ---- FM: formats (FILED1 display format, FILED2 input digits, FILED3 decimal places, FILED4 decimal handling) ---- */
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, FILED2, FILED3, FILED4, HIDE) VALUES ('FM', '100', 'Amount', '#,##0.00', '12', '2', '0', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, FILED2, FILED3, FILED4, HIDE) VALUES ('FM', '101', 'Rounding', '#,##0.00', '12', '2', '0', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, FILED2, FILED3, FILED4, HIDE) VALUES ('FM', '102', 'Quantity', '#,##0.###', '12', '3', '0', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, FILED2, FILED3, FILED4, HIDE) VALUES ('FM', '107', 'Vendor amount', '#,##0.00', '12', '2', '0', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, FILED2, FILED3, FILED4, HIDE) VALUES ('FM', '110', 'Price', '#,##0.00', '12', '2', '0', '0')

/* ---- SR: receipt extra header line, SMS sender ---- */
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, FILED2, HIDE) VALUES ('SR', '102', 'Receipt / SMS', '', '', '0')

/* ---- PY: tenders (FILED20 = message id printed for the tender) ---- */
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED20, HIDE) VALUES ('PY', '100', 'CASH', '1584', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED20, HIDE) VALUES ('PY', '101', 'CARD', '5198', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED20, HIDE) VALUES ('PY', '102', 'CHECK', '1586', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED20, HIDE) VALUES ('PY', '103', 'GIFT', '1886', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED20, HIDE) VALUES ('PY', '104', 'HOUSE ACCOUNT', '1644', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED20, HIDE) VALUES ('PY', '105', 'POINT', '5308', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED20, HIDE) VALUES ('PY', '106', 'COUPON', '5625', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED20, HIDE) VALUES ('PY', '107', 'CHARITY', '6211', '0')

/* ---- DC: discounts (FILED1 rate %, FILED2 amount; DC999 = open amount) ---- */
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, HIDE) VALUES ('DC', '101', '10% OFF', '10', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED2, HIDE) VALUES ('DC', '102', '5 OFF', '5', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, HIDE) VALUES ('DC', '999', 'OPEN DISCOUNT', '0')

/* ---- CB cash boxes, PT printers, MS sizes, MA modifier additions, KM kitchen memos, CW tare weights, NT notice kinds, CU currency units ---- */
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, HIDE) VALUES ('CB', '101', 'Cash Drawer 1', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, HIDE) VALUES ('PT', '101', 'Kitchen 1', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, HIDE) VALUES ('PT', '102', 'Kitchen 2', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, HIDE) VALUES ('PT', '103', 'Label', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, HIDE) VALUES ('PT', '104', 'Delivery', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, HIDE) VALUES ('MS', '101', 'Small', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, HIDE) VALUES ('MS', '102', 'Medium', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, HIDE) VALUES ('MS', '103', 'Large', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, HIDE) VALUES ('MA', '101', 'ADD', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, HIDE) VALUES ('MA', '102', 'NO', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, HIDE) VALUES ('MA', '103', 'EXTRA', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, HIDE) VALUES ('MA', '104', 'LIGHT', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, HIDE) VALUES ('KM', '101', 'No onion', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, HIDE) VALUES ('KM', '102', 'Less salt', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, HIDE) VALUES ('KM', '103', 'Spicy', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, FILED2, HIDE) VALUES ('CW', '101', 'Container', '0.050', '', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, HIDE) VALUES ('NT', '103', 'Notice from a device', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, HIDE) VALUES ('CU', '100', '100', '100', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, HIDE) VALUES ('CU', '101', '50', '50', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, HIDE) VALUES ('CU', '102', '20', '20', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, HIDE) VALUES ('CU', '103', '10', '10', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, HIDE) VALUES ('CU', '104', '5', '5', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, HIDE) VALUES ('CU', '105', '2', '2', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, HIDE) VALUES ('CU', '106', '1', '1', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, HIDE) VALUES ('CU', '107', '0.5', '0.5', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, HIDE) VALUES ('CU', '108', '0.25', '0.25', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, HIDE) VALUES ('CU', '109', '0.1', '0.1', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, HIDE) VALUES ('CU', '110', '0.05', '0.05', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, HIDE) VALUES ('CU', '111', '0.01', '0.01', '0')

/* ---- VN card processors (CF143 FILED1) ---- */
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, HIDE) VALUES ('VN', '100', 'Elavon', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, HIDE) VALUES ('VN', '101', 'Precidia', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, HIDE) VALUES ('VN', '102', 'POSLink', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, HIDE) VALUES ('VN', '103', 'Datacap', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, HIDE) VALUES ('VN', '104', 'MerchantWarehouse', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, HIDE) VALUES ('VN', '105', 'NHN TeleCheck', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, HIDE) VALUES ('VN', '106', 'Simple receipt VAN', '0')

/* ---- SC security classes, SU security functions (HIDE '0' = protected; FILED1 = lowest class allowed) ---- */
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, HIDE) VALUES ('SC', '101', 'Staff', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, HIDE) VALUES ('SC', '102', 'Manager', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, HIDE) VALUES ('SC', '103', 'Administrator', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, HIDE) VALUES ('SU', '100', 'Manager override', 'SC102', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, HIDE) VALUES ('SU', '600', 'Back office', 'SC102', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, HIDE) VALUES ('SU', '631', 'Mobile device access', 'SC101', '0')
INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, HIDE) VALUES ('SU', '632', 'Kitchen / wait-list device access', 'SC101', '0')
GO

/* ---- this terminal and its devices ---- */
INSERT INTO POS (POS_ID, POS_NAME, NAME, POSTYPE, LANGUAGE, SECOUNDLANGUAGE, PRTLANGUAGE, CASHBOX, SECURITY) VALUES ('01', 'POS 01', 'POS 01', 0, 'ENG', NULL, 'ENG', 'CB101', '0')
INSERT INTO POSUNIT (POS_ID, UNITTYPE, BAS_PT, PORT, NAME, POSMODEL, PORTPROP, VALUE1, VALUE2) VALUES
    ('01', 'R00', NULL, 'R00', 'Receipt Printer', NULL, NULL, NULL, NULL),
    ('01', 'B00', NULL, 'B00', 'Bill Printer', NULL, NULL, NULL, NULL),
    ('01', 'C00', NULL, 'COM9', 'Customer Display', 'MD300', '9600,None,8,One,None', 'Welcome', 'POPs Restaurant'),
    ('01', 'K01', 'PT101', 'K01', 'Kitchen 1', NULL, NULL, NULL, NULL),
    ('01', 'K02', 'PT102', 'LPT1', 'Kitchen 2', NULL, NULL, NULL, NULL),
    ('01', 'K04', 'PT104', 'K04', 'Delivery Slip', NULL, NULL, NULL, NULL)
INSERT INTO TAB (TAB_CODE, NAME, LOCK, STATE) VALUES ('1000', 'Counter', 'N', '0')
INSERT INTO ACCOUNT (ACCOUNT_CODE, NAME) VALUES ('7001', 'Cashier-in float')
INSERT INTO EMPLOYEE (EMPLOYEE_CODE, LASTNAME, EMPLOYEE_CARD, REG_EMPCODE) VALUES ('100000', 'Manager', NULL, '100000')
INSERT INTO EMPLOYEE_SECURITY (EMPLOYEE_CODE, LOGINPW, BASH_SC) VALUES ('100000', '1234', 'SC102')
GO

/* ---- MESSAGE: texts of getmsg / getprintmsg by id (ARA NULL = English is used) ---- */
INSERT INTO MESSAGE (MSG_ID, ENG, ARA) VALUES
    ('1052', 'Tip Adjust', N'تعديل الإكرامية'),
    ('1100', 'No', N'لا'),
    ('1104', 'Price', N'السعر'),
    ('1137', 'Delivery', N'توصيل'),
    ('1153', 'ITEM LIST', N'قائمة الأصناف'),
    ('1224', 'Half', N'نصف'),
    ('1248', 'Table Lock', N'قفل الطاولة'),
    ('1263', 'Address', N'العنوان'),
    ('1264', 'City', N'المدينة'),
    ('1265', 'State', N'الولاية'),
    ('1299', 'This table is in use on {0}. Open it anyway?', N'هذه الطاولة مستخدمة على {0}. هل تريد فتحها على أي حال؟'),
    ('1309', 'Employee Card', N'بطاقة الموظف'),
    ('1344', 'Qty', N'الكمية'),
    ('1348', 'Cash Counted', N'النقد المعدود'),
    ('1376', 'Surcharge', N'رسوم إضافية'),
    ('1443', 'RECEIPT', N'إيصال'),
    ('1444', 'BILL', N'فاتورة'),
    ('1446', 'WAITING NUMBER', N'رقم الانتظار'),
    ('1517', 'Delivery Charge', N'رسوم التوصيل'),
    ('1523', 'Amount', N'المبلغ'),
    ('1525', 'Description', N'البيان'),
    ('1534', 'Card Number', N'رقم البطاقة'),
    ('1550', 'Order No', N'رقم الطلب'),
    ('1584', 'Cash', N'نقدي'),
    ('1585', 'Total', N'الإجمالي'),
    ('1586', 'Check', NULL),
    ('1594', 'Total', N'الإجمالي'),
    ('1595', 'Sub Total', N'المجموع الفرعي'),
    ('1612', 'Discount', N'الخصم'),
    ('1620', 'POS', N'نقطة البيع'),
    ('1644', 'House Account', N'الحساب الآجل'),
    ('1645', 'Net Total', N'الصافي'),
    ('1649', 'Customer', N'العميل'),
    ('1701', 'Tax 1', N'الضريبة 1'),
    ('1702', 'Tax 2', N'الضريبة 2'),
    ('1703', 'Tax 3', N'الضريبة 3'),
    ('1745', 'This card is not registered.', N'هذه البطاقة غير مسجلة.'),
    ('1763', 'The card terminal did not answer in time.', N'لم يستجب جهاز البطاقات في الوقت المحدد.'),
    ('1766', 'REPRINT', N'إعادة طباعة'),
    ('1775', 'Date', N'التاريخ')
INSERT INTO MESSAGE (MSG_ID, ENG, ARA) VALUES
    ('1777', 'Refund Reason', N'سبب الاسترداد'),
    ('1778', 'Tender', N'طريقة الدفع'),
    ('1836', 'Tip', N'الإكرامية'),
    ('1846', 'Security', N'الأمان'),
    ('1868', 'Orders Amount', N'مبلغ الطلبات'),
    ('1886', 'Gift Card', N'بطاقة الهدية'),
    ('1911', 'Count', N'العدد'),
    ('1983', 'Adjustment', N'تسوية'),
    ('2052', 'Available Points', N'النقاط المتاحة'),
    ('2095', 'Paid In', N'إيداع نقدي'),
    ('2096', 'Paid Out', N'سحب نقدي'),
    ('2100', 'Points Earned', N'النقاط المكتسبة'),
    ('2194', 'CHANGE', NULL),
    ('2270', 'Check Lock', N'قفل الفاتورة'),
    ('2271', 'This check is open on {0}. Open it anyway?', N'هذه الفاتورة مفتوحة على {0}. هل تريد فتحها على أي حال؟'),
    ('2429', 'The weight is not a multiple of the base weight.', N'الوزن ليس من مضاعفات الوزن الأساسي.'),
    ('2451', 'Seat', N'المقعد'),
    ('5019', 'Denomination', N'الفئة'),
    ('5037', 'Memo', N'ملاحظة'),
    ('5070', 'Balance', N'الرصيد'),
    ('5091', 'You have no permission for this function.', N'ليست لديك صلاحية لهذه الوظيفة.'),
    ('5092', 'Permission', N'الصلاحية'),
    ('5101', 'Enter your password.', N'أدخل كلمة المرور.'),
    ('5125', 'CASH', N'النقد'),
    ('5163', 'Name', N'الاسم'),
    ('5198', 'Card', N'بطاقة'),
    ('5209', 'Item', N'الصنف'),
    ('5217', 'The port of {0} cannot be opened.', N'تعذر فتح منفذ {0}.'),
    ('5218', 'Warning', N'تحذير'),
    ('5243', 'This table is locked by {0}. Open it anyway?', N'هذه الطاولة مقفلة من {0}. هل تريد فتحها على أي حال؟'),
    ('5249', 'Manual', N'يدوي'),
    ('5254', 'Discount', N'الخصم'),
    ('5257', 'Tip', N'الإكرامية'),
    ('5271', 'SALES TOTAL', N'إجمالي المبيعات'),
    ('5275', 'Balance', N'الرصيد'),
    ('5299', 'Printed', N'تاريخ الطباعة'),
    ('5308', 'Points', N'النقاط'),
    ('5309', 'REPRINT', N'إعادة طباعة'),
    ('5332', 'Remaining Points', N'النقاط المتبقية'),
    ('5337', 'ALL CANCELED', N'إلغاء الكل')
INSERT INTO MESSAGE (MSG_ID, ENG, ARA) VALUES
    ('5373', 'VOID', N'إلغاء'),
    ('5375', 'Employee', N'الموظف'),
    ('5377', 'Wrong password.', N'كلمة المرور غير صحيحة.'),
    ('5378', 'Password', N'كلمة المرور'),
    ('5386', 'GENERAL INFORMATION', N'معلومات عامة'),
    ('5390', 'CASHIER IN', N'فتح الصندوق'),
    ('5391', 'Cash Drawer', N'درج النقد'),
    ('5392', 'Total Cash', N'إجمالي النقد'),
    ('5393', 'CASH COUNT', N'عد النقد'),
    ('5399', 'Beginning Balance', N'الرصيد الافتتاحي'),
    ('5400', 'Cashier In', N'فتح الصندوق'),
    ('5401', 'Cashier Out', N'إغلاق الصندوق'),
    ('5402', 'TOTAL PAYMENTS', N'إجمالي المدفوعات'),
    ('5405', 'OTHER ACTIVITY', N'أنشطة أخرى'),
    ('5406', 'Cash Sales', N'المبيعات النقدية'),
    ('5413', 'Paid In', N'إيداع نقدي'),
    ('5414', 'Paid Out', N'سحب نقدي'),
    ('5438', 'No.', N'رقم'),
    ('5441', 'Zip', N'الرمز البريدي'),
    ('5442', 'Street', N'الشارع'),
    ('5443', 'Item Discount', N'خصم الأصناف'),
    ('5451', 'EAT IN', N'تناول في المطعم'),
    ('5452', 'TO GO', N'سفري'),
    ('5461', 'Item Sales', N'مبيعات الأصناف'),
    ('5482', 'RUSH', N'مستعجل'),
    ('5519', 'Customer', N'العميل'),
    ('5536', 'Paid', N'المدفوع'),
    ('5537', 'Exp. Date', N'تاريخ الانتهاء'),
    ('5552', 'Enter a manager password.', N'أدخل كلمة مرور المدير.'),
    ('5625', 'Coupon', N'قسيمة'),
    ('5698', 'Guests', N'عدد الضيوف'),
    ('5896', 'Approval No', N'رقم الموافقة'),
    ('5948', 'Suggested Tip', N'الإكرامية المقترحة'),
    ('5997', 'Paid In/Out', N'الإيداع والسحب'),
    ('5998', 'Refunds', N'المرتجعات'),
    ('5999', 'Voids', N'الإلغاءات'),
    ('6000', 'House Account Payments', N'مدفوعات الحساب الآجل'),
    ('6002', 'HOUSE ACCOUNT', N'الحساب الآجل'),
    ('6003', 'PARTIAL PAYMENTS', N'الدفعات الجزئية'),
    ('6004', 'GIFT CARD', N'بطاقة الهدية')
INSERT INTO MESSAGE (MSG_ID, ENG, ARA) VALUES
    ('6005', 'Activated', N'مفعّلة'),
    ('6006', 'Recharged', N'مشحونة'),
    ('6007', 'Redeemed', N'مستخدمة'),
    ('6008', 'Over/Short', N'الزيادة أو العجز'),
    ('6029', 'Note', N'ملاحظة'),
    ('6030', 'Item', N'الصنف'),
    ('6046', 'Total Discount', N'إجمالي الخصم'),
    ('6047', 'CUSTOMER RECEIPT', N'إيصال العميل'),
    ('6048', 'NO SHOW', N'عدم الحضور'),
    ('6049', 'Cash Paid', N'النقد المدفوع'),
    ('6053', 'Phone', N'الهاتف'),
    ('6054', 'DELIVERY SETTLEMENT', N'تسوية التوصيل'),
    ('6055', 'DELIVERY SUMMARY', N'ملخص التوصيل'),
    ('6056', 'Receipt No', N'رقم الإيصال'),
    ('6057', 'Date', N'التاريخ'),
    ('6058', 'Orders', N'الطلبات'),
    ('6077', 'E-mail is not set up.', N'البريد الإلكتروني غير مُعدّ.'),
    ('6087', 'Customer', N'العميل'),
    ('6088', 'Points', N'النقاط'),
    ('6090', 'POINT CUSTOMER INFO', N'معلومات نقاط العميل'),
    ('6091', 'Member Card', N'بطاقة العضوية'),
    ('6114', 'Shortage', N'العجز'),
    ('6158', 'TIN', N'الرقم الضريبي'),
    ('6211', 'Charity', N'التبرعات'),
    ('6225', 'Approval', N'الموافقة'),
    ('6227', 'Void', N'إلغاء'),
    ('6233', 'Service Charge', N'رسوم الخدمة'),
    ('6234', 'Cash Back', N'استرداد نقدي'),
    ('6235', 'Entry', N'طريقة الإدخال'),
    ('6236', 'Swiped', N'تمرير'),
    ('6237', 'Chip', N'شريحة'),
    ('6238', 'Charge', NULL),
    ('6239', 'Card No', N'رقم البطاقة'),
    ('6240', 'Card Holder', N'حامل البطاقة'),
    ('6241', 'Card Type', N'نوع البطاقة'),
    ('6242', 'Ref No', N'الرقم المرجعي'),
    ('6243', 'Auth Code', N'رمز التفويض'),
    ('6244', 'Trans No', N'رقم العملية'),
    ('6245', 'Amount', N'المبلغ'),
    ('6246', 'Signature', N'التوقيع')
INSERT INTO MESSAGE (MSG_ID, ENG, ARA) VALUES
    ('6247', 'Recharge', N'إعادة الشحن'),
    ('6248', 'Refunds only with this receipt.', N'لا يتم الاسترداد إلا بهذا الإيصال.'),
    ('6249', 'Pager No', N'رقم جهاز النداء'),
    ('6250', 'Application', NULL),
    ('6251', 'CUSTOMER COPY', N'نسخة العميل'),
    ('6252', 'MERCHANT COPY', N'نسخة التاجر'),
    ('6253', 'VOID ERROR', N'خطأ في الإلغاء'),
    ('6254', 'PLEASE CANCEL MANUALLY', N'يرجى الإلغاء يدويًا'),
    ('6255', 'Merchant ID', N'رقم التاجر'),
    ('6256', 'POS', N'نقطة البيع'),
    ('6257', 'Invoice', N'الفاتورة'),
    ('6258', 'DECLINED', N'مرفوضة'),
    ('6259', 'Date', N'التاريخ'),
    ('6260', 'Terminal ID', N'رقم الجهاز'),
    ('6261', 'Batch', N'الدفعة'),
    ('6262', 'Points Used', N'النقاط المستخدمة'),
    ('6263', 'PREPAYMENT', N'دفعة مقدمة'),
    ('6264', 'Prepaid', N'المدفوع مسبقًا'),
    ('6265', 'TABLE MOVE', N'نقل الطاولة'),
    ('6266', 'TABLE JOIN', N'دمج الطاولات'),
    ('6267', 'From', N'من'),
    ('6268', 'To', N'إلى'),
    ('6269', 'Employee', N'الموظف'),
    ('6270', 'Refund', N'استرداد'),
    ('6271', 'THANK YOU FOR DINING WITH US', N'شكرًا لزيارتكم'),
    ('6272', 'Return', N'مرتجع'),
    ('6273', 'New items', N'أصناف جديدة'),
    ('6274', 'UPDATE', N'تعديل'),
    ('6275', 'DELIVERY INFORMATION', N'معلومات التوصيل'),
    ('6276', 'Orders', N'الطلبات'),
    ('6283', 'House Account Collections', N'تحصيلات الحساب الآجل'),
    ('6336', 'Other Orders', N'طلبات أخرى'),
    ('6358', 'Table {0} is calling for service.', N'الطاولة {0} تطلب الخدمة.'),
    ('6359', 'Table {0} asks for the check.', N'الطاولة {0} تطلب الحساب.'),
    ('6585', 'Car No', N'رقم السيارة'),
    ('6597', 'Message: {0}', N'رسالة: {0}'),
    ('6605', 'Yes', N'نعم')
GO
