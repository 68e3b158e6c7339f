/* POPs schema: functions */

/* ---- names ---- */
CREATE FUNCTION dbo.F_GETEMPNAME(@code char(6)) RETURNS nvarchar(50) AS
BEGIN
    RETURN (SELECT LASTNAME FROM EMPLOYEE WHERE EMPLOYEE_CODE = @code)
END
GO
CREATE FUNCTION dbo.F_GETTABLENAME(@tab_code varchar(10)) RETURNS nvarchar(50) AS
BEGIN
    RETURN (SELECT NAME FROM TAB WHERE TAB_CODE = @tab_code)
END
GO
CREATE FUNCTION dbo.F_GETCUSTOMERNAME(@code char(8)) RETURNS nvarchar(101) AS
BEGIN
    RETURN (SELECT CASE WHEN ISNULL(FIRSTNAME, '') = '' THEN LASTNAME ELSE FIRSTNAME + ' ' + ISNULL(LASTNAME, '') END
            FROM CUSTOMER WHERE CUSTOMER_CODE = @code)
END
GO

/* ---- business date and numbering ---- */
/* business date yyyyMMdd of @date when the business day starts at @time ('HH:mm') */
CREATE FUNCTION dbo.F_HDATE(@date datetime, @time varchar(5)) RETURNS char(8) AS
BEGIN
    RETURN CONVERT(char(8), DATEADD(minute, -(CAST(LEFT(@time, 2) AS int) * 60 + CAST(RIGHT(@time, 2) AS int)), @date), 112)
END
GO
/* next opening time of the business day (CF110 FILED2 = 'HHmm') */
CREATE FUNCTION dbo.F_NEXTOPENTIME() RETURNS datetime AS
BEGIN
    DECLARE @t varchar(4), @m int
    SELECT @t = FILED2 FROM BAS_D WHERE BASH_CODE = 'CF' AND BASD_CODE = '110'
    SET @m = CAST(LEFT(@t, 2) AS int) * 60 + CAST(RIGHT(@t, 2) AS int)
    RETURN DATEADD(minute, @m, DATEADD(day, 1, CONVERT(datetime, CONVERT(char(8), DATEADD(minute, -@m, GETDATE()), 112))))
END
GO
/* SALEDATE (8) + next CHECK_NO (5) of the current business day; the caller logs it in CHECK_NUM */
CREATE FUNCTION dbo.F_CHECKNO(@time varchar(5)) RETURNS char(13) AS
BEGIN
    DECLARE @d char(8)
    SET @d = dbo.F_HDATE(GETDATE(), @time)
    RETURN @d + RIGHT('0000' + CONVERT(varchar(10), ISNULL((SELECT MAX(CAST(CHECK_NO AS int)) FROM CHECK_NUM WHERE SALEDATE = @d), 0) + 1), 5)
END
GO
/* open checks on a table */
CREATE FUNCTION dbo.F_CHECKNO_COUNT(@tab_code varchar(10)) RETURNS int AS
BEGIN
    RETURN (SELECT COUNT(*) FROM ORDER_H WHERE TAB_CODE = @tab_code)
END
GO
/* HDATE (8) + next HNO (4) of the current business day in CASH or CASHIER_BANK; the HNO also follows those of the calendar day,
   which CashierIn writes its rows under (from midnight to the day close time the two differ) */
CREATE FUNCTION dbo.F_HDATEHNO(@table varchar(20), @time varchar(5)) RETURNS varchar(12) AS
BEGIN
    DECLARE @d char(8), @c char(8)
    SET @d = dbo.F_HDATE(GETDATE(), @time)
    SET @c = CONVERT(char(8), GETDATE(), 112)
    RETURN @d + RIGHT('000' + CONVERT(varchar(10), ISNULL(CASE WHEN @table = 'CASH'
                    THEN (SELECT MAX(CAST(HNO AS int)) FROM CASH WHERE HDATE IN (@d, @c))
                    ELSE (SELECT MAX(CAST(HNO AS int)) FROM CASHIER_BANK WHERE HDATE IN (@d, @c)) END, 0) + 1), 4)
END
GO
/* next HNO of a stock-adjustment header */
CREATE FUNCTION dbo.F_GETHNO_SAH(@htype char(2), @hdate char(8)) RETURNS char(4) AS
BEGIN
    RETURN RIGHT('000' + CONVERT(varchar(10), ISNULL((SELECT MAX(CAST(HNO AS int)) FROM SAH WHERE HTYPE = @htype AND HDATE = @hdate), 0) + 1), 4)
END
GO

/* ---- prices and points ---- */
/* price of an item by order type: D dine-in, T take-out, R delivery, anything else the sales price */
CREATE FUNCTION dbo.F_GET_PRICE(@type char(1), @item_code varchar(6)) RETURNS numeric(11,3) AS
BEGIN
    RETURN (SELECT CASE @type WHEN 'D' THEN ISNULL(DINEINPRICE, PRICE) WHEN 'T' THEN ISNULL(QSERVEPRICE, PRICE)
                              WHEN 'R' THEN ISNULL(DELIVERYPRICE, PRICE) ELSE PRICE END
            FROM ITEM WHERE ITEM_CODE = @item_code)
END
GO
/* reward points of an open check: point type '1' = one point per whole unit of the net amount, otherwise none */
CREATE FUNCTION dbo.F_CALCPOINT(@saledate char(8), @check_no char(5), @point_type varchar(10)) RETURNS numeric(11,3) AS
BEGIN
    RETURN ISNULL((SELECT CASE WHEN @point_type = '1' THEN FLOOR(AMT - DC_ALL) ELSE 0 END
                   FROM ORDER_H WHERE SALEDATE = @saledate AND CHECK_NO = @check_no), 0)
END
GO

/* ---- taxes ---- */
/* the part of tax @n (1, 2, 3) in the amount of tax @tax, split over the tax rates of CF101..CF103 (FILED2) in proportion, rounded to
   3 places, tax 3 taking the rest; all of it tax 1 when no rate counts. @charge 0: every rate (ORDER_H.TAX, see PROC_SALE_PROCESS);
   5 / 6: the rates of the taxes on the surcharge / on the delivery charge (FILED5 / FILED6 set), the taxes the library computed
   SURCHARGE_TAX / DEL_CHARGE_TAX with */
CREATE FUNCTION dbo.F_TAX_SPLIT(@tax numeric(11,3), @n int, @charge int) RETURNS numeric(11,3) AS
BEGIN
    DECLARE @R1 numeric(9,4), @R2 numeric(9,4), @R3 numeric(9,4), @T1 numeric(11,3), @T2 numeric(11,3)
    SELECT @R1 = ISNULL(SUM(CASE WHEN B.BASD_CODE = '101' THEN B.RATE END), 0), @R2 = ISNULL(SUM(CASE WHEN B.BASD_CODE = '102' THEN B.RATE END), 0),
           @R3 = ISNULL(SUM(CASE WHEN B.BASD_CODE = '103' THEN B.RATE END), 0)
    FROM (SELECT BASD_CODE, CASE WHEN ISNULL(FILED2, '') = '' THEN 0
                                 WHEN @charge = 5 AND ISNULL(FILED5, '') IN ('', '0') THEN 0
                                 WHEN @charge = 6 AND ISNULL(FILED6, '') IN ('', '0') THEN 0
                                 ELSE CAST(FILED2 AS numeric(9,4)) END AS RATE
          FROM BAS_D WHERE BASH_CODE = 'CF' AND BASD_CODE IN ('101', '102', '103')) B
    SET @T1 = CASE WHEN @R1 + @R2 + @R3 = 0 THEN ISNULL(@tax, 0) ELSE ROUND(ISNULL(@tax, 0) * @R1 / (@R1 + @R2 + @R3), 3) END
    SET @T2 = CASE WHEN @R1 + @R2 + @R3 = 0 THEN 0 ELSE ROUND(ISNULL(@tax, 0) * @R2 / (@R1 + @R2 + @R3), 3) END
    RETURN CASE @n WHEN 1 THEN @T1 WHEN 2 THEN @T2 ELSE ISNULL(@tax, 0) - @T1 - @T2 END
END
GO

/* ---- security: the employee code when the employee's class (BASH_SC) reaches the class the function 'SUnnn'
        requires (its BAS_D FILED1, empty = anybody), 'X' when it does not, NULL when there is no such employee ---- */
CREATE FUNCTION dbo.F_SECURITY(@password nvarchar(50), @su varchar(5)) RETURNS varchar(6) AS
BEGIN
    RETURN (SELECT MIN(CASE WHEN ES.BASH_SC >= ISNULL(B.FILED1, '') THEN ES.EMPLOYEE_CODE ELSE 'X' END)
            FROM EMPLOYEE_SECURITY ES
            LEFT JOIN BAS_D B ON B.BASH_CODE = LEFT(@su, 2) AND B.BASD_CODE = RIGHT(@su, 3)
            WHERE ES.LOGINPW = @password)
END
GO
CREATE FUNCTION dbo.F_SECURITY_EMPCODE(@emp_code char(6), @su varchar(5)) RETURNS varchar(6) AS
BEGIN
    RETURN (SELECT MIN(CASE WHEN ES.BASH_SC >= ISNULL(B.FILED1, '') THEN ES.EMPLOYEE_CODE ELSE 'X' END)
            FROM EMPLOYEE_SECURITY ES
            LEFT JOIN BAS_D B ON B.BASH_CODE = LEFT(@su, 2) AND B.BASD_CODE = RIGHT(@su, 3)
            WHERE ES.EMPLOYEE_CODE = @emp_code)
END
GO
CREATE FUNCTION dbo.F_SECURITY_EMPCARD(@card varchar(50), @su varchar(5)) RETURNS varchar(6) AS
BEGIN
    RETURN (SELECT MIN(CASE WHEN ES.BASH_SC >= ISNULL(B.FILED1, '') THEN ES.EMPLOYEE_CODE ELSE 'X' END)
            FROM EMPLOYEE_SECURITY ES
            JOIN EMPLOYEE E ON E.EMPLOYEE_CODE = ES.EMPLOYEE_CODE
            LEFT JOIN BAS_D B ON B.BASH_CODE = LEFT(@su, 2) AND B.BASD_CODE = RIGHT(@su, 3)
            WHERE E.EMPLOYEE_CARD = @card)
END
GO

/* ---- cashier shift (CASHIER_BANK row @hdate/@hno/@cashbox): rows of its cash box and POS between cashier-in and cashier-out (or now) ---- */
CREATE FUNCTION dbo.F_BEGINNING_BALANCE(@hdate char(8), @hno char(4), @cashbox char(5)) RETURNS numeric(11,3) AS
BEGIN
    RETURN ISNULL((SELECT SUM(CASHERINAMT) FROM CASHIER_BANK WHERE HDATE = @hdate AND HNO = @hno AND CASHBOX = @cashbox), 0)
END
GO
CREATE FUNCTION dbo.F_CASH_TOTAL(@hdate char(8), @hno char(4), @posid int, @cashbox char(5)) RETURNS numeric(11,3) AS
BEGIN
    RETURN ISNULL((SELECT SUM(A.TAPPAMT) FROM VIEW_SALE_AC A
                   JOIN CASHIER_BANK CB ON CB.HDATE = @hdate AND CB.HNO = @hno AND CB.CASHBOX = @cashbox AND A.CASHBOX = CB.CASHBOX
                    AND A.POS_ID = CB.POS_ID AND A.REG_DATE BETWEEN CB.CASHIERIN AND ISNULL(CB.CASHIEROUT, GETDATE())
                   WHERE A.PAY_TYPE = 'PY100'), 0)
END
GO
/* house-account settlements paid in cash / in any tender during the shift */
CREATE FUNCTION dbo.F_HOUSE_CASHIN(@hdate char(8), @hno char(4), @posid int, @cashbox char(5)) RETURNS numeric(11,3) AS
BEGIN
    RETURN ISNULL((SELECT SUM(AC.APPAMT) FROM CUSTOMER_AC AC
                   JOIN CASHIER_BANK CB ON CB.HDATE = @hdate AND CB.HNO = @hno AND CB.CASHBOX = @cashbox AND AC.CASHBOX = CB.CASHBOX
                    AND AC.POS_ID = CB.POS_ID AND AC.REG_DATE BETWEEN CB.CASHIERIN AND ISNULL(CB.CASHIEROUT, GETDATE())
                   WHERE AC.PAY_TYPE = 'PY100'), 0)
END
GO
CREATE FUNCTION dbo.F_HOUSEPAY(@hdate char(8), @hno char(4), @posid int, @cashbox char(5)) RETURNS numeric(11,3) AS
BEGIN
    RETURN ISNULL((SELECT SUM(AC.APPAMT) FROM CUSTOMER_AC AC
                   JOIN CASHIER_BANK CB ON CB.HDATE = @hdate AND CB.HNO = @hno AND CB.CASHBOX = @cashbox AND AC.CASHBOX = CB.CASHBOX
                    AND AC.POS_ID = CB.POS_ID AND AC.REG_DATE BETWEEN CB.CASHIERIN AND ISNULL(CB.CASHIEROUT, GETDATE())), 0)
END
GO
CREATE FUNCTION dbo.F_CASHIERBANK_CASHIERIN(@hdate char(8), @hno char(4), @cashbox char(5)) RETURNS datetime AS
BEGIN
    RETURN (SELECT MAX(CASHIERIN) FROM CASHIER_BANK WHERE HDATE = @hdate AND HNO = @hno AND CASHBOX = @cashbox)
END
GO
CREATE FUNCTION dbo.F_CASHIERBANK_CASHIEROUT(@hdate char(8), @hno char(4), @cashbox char(5)) RETURNS datetime AS
BEGIN
    RETURN (SELECT MAX(CASHIEROUT) FROM CASHIER_BANK WHERE HDATE = @hdate AND HNO = @hno AND CASHBOX = @cashbox)
END
GO

/* ---- kitchen tickets (rows: PORT = printer code of ITEM_PRINT, QTY, NAME, SNO, LNO, MEMO, TNO, WEIGHTCHK, SUB_PORT, SUB_NAME;
        no PRICE / IsEntertainer: callers take those from ORDER_D) ---- */
/* lines of a check entered at @posid and not on hold; @update = '1': only lines added or changed since the check was last saved */
CREATE FUNCTION dbo.F_KITCHEN(@saledate char(8), @check_no char(5), @update char(1), @posid char(2)) RETURNS TABLE AS
RETURN (SELECT PORT, QTY, NAME, SNO, LNO, MEMO, TNO, WEIGHTCHK, SUB_PORT, SUB_NAME
        FROM VIEW_KITCHEN
        WHERE SALEDATE = @saledate AND CHECK_NO = @check_no AND POS_ID = @posid
          AND (HOLDTIME IS NULL OR HOLDTIME <= GETDATE())
          AND (@update <> '1' OR REG_DATE >= LAST_DATE OR SizeChanged = 1))
GO
/* one line (SNO) of a check now; @hold = 1: only while it is on hold */
CREATE FUNCTION dbo.F_KITCHENNOW(@saledate char(8), @check_no char(5), @sno int, @hold int) RETURNS TABLE AS
RETURN (SELECT PORT, QTY, NAME, SNO, LNO, MEMO, TNO, WEIGHTCHK, SUB_PORT, SUB_NAME, SALEDATE, CHECK_NO, TABNAME
        FROM VIEW_KITCHEN
        WHERE SALEDATE = @saledate AND CHECK_NO = @check_no AND SNO = @sno AND CANCELLED = 0
          AND (@hold = 0 OR HOLDTIME IS NOT NULL))
GO
/* held lines entered at @posid whose hold time has passed */
CREATE FUNCTION dbo.F_HOLDKITCHEN(@posid char(2)) RETURNS TABLE AS
RETURN (SELECT PORT, QTY, NAME, SNO, LNO, MEMO, TNO, WEIGHTCHK, SUB_PORT, SUB_NAME, SALEDATE, CHECK_NO, TABNAME
        FROM VIEW_KITCHEN
        WHERE POS_ID = @posid AND HOLDTIME < GETDATE() AND CANCELLED = 0)
GO
/* void tickets for every live line of an open check, on the kitchen printers of @posid; LNO = ORDER_D.LNO */
CREATE FUNCTION dbo.F_KITCHENVOID(@saledate char(8), @check_no char(5), @posid char(2)) RETURNS TABLE AS
RETURN (SELECT PORT, QTY, NAME, SNO, ORG_LNO AS LNO, MEMO, TNO, WEIGHTCHK, SUB_PORT, SUB_NAME
        FROM VIEW_KITCHEN
        WHERE SALEDATE = @saledate AND CHECK_NO = @check_no AND CANCELLED = 0
          AND (HOLDTIME IS NULL OR HOLDTIME <= GETDATE())
          AND PORT IN (SELECT BAS_PT FROM POSUNIT WHERE POS_ID = @posid))
GO
/* void tickets for the lines of a posted sale, on the kitchen printers of @posid */
CREATE FUNCTION dbo.F_KITCHENVOID_SALE(@hdate char(8), @hno char(4), @posid char(2)) RETURNS TABLE AS
RETURN (SELECT IP.BAS_PT AS PORT, CASE WHEN K.KIND = 'I' THEN SD.QTY END AS QTY,
               CASE WHEN K.KIND = 'I' THEN I.NAME1 ELSE K.TXT END AS NAME, SD.SNO, SD.LNO, '' AS MEMO, K.TNO, I.WEIGHTCHK,
               CAST(NULL AS varchar(5)) AS SUB_PORT, CASE WHEN K.KIND = 'I' THEN I.NAME2 END AS SUB_NAME
        FROM SALE_D SD
        JOIN ITEM I ON I.ITEM_CODE = SD.ITEM_SUBMENU
        JOIN ITEM_PRINT IP ON IP.ITEM_CODE = SD.ITEM_SUBMENU
        JOIN (SELECT HDATE, HNO, SNO, LNO, 'I' AS KIND, CAST(NULL AS nvarchar(200)) AS TXT, 0 AS TNO FROM SALE_D
              UNION ALL
              SELECT SM.HDATE, SM.HNO, SM.SNO, SM.LNO, 'M',
                     CASE WHEN SM.MODIFIER_HCODE = '9999' AND SM.MODIFIER_ECODE = '999999' THEN SM.MODIFIER_ENTITY_UNAME
                          ELSE ISNULL(B.NAME + ' - ', '') + ME.NAME END, SM.TNO
              FROM SALE_M SM
              LEFT JOIN MODIFIER_ENTITY ME ON ME.MODIFIER_ECODE = SM.MODIFIER_ECODE
              LEFT JOIN BAS_D B ON B.BASH_CODE = LEFT(SM.ADDITIONAL_CODE, 2) AND B.BASD_CODE = RIGHT(SM.ADDITIONAL_CODE, 3)) K
          ON K.HDATE = SD.HDATE AND K.HNO = SD.HNO AND K.SNO = SD.SNO AND K.LNO = SD.LNO
        WHERE SD.HDATE = @hdate AND SD.HNO = @hno AND SD.QTY > 0
          AND IP.BAS_PT IN (SELECT BAS_PT FROM POSUNIT WHERE POS_ID = @posid))
GO

/* containers / tare weights offered for a weighed item: BAS_D 'CW' rows (FILED1 weight, FILED2 item code or empty for all items) */
CREATE FUNCTION dbo.F_WEIGHT_CW(@item_code varchar(6)) RETURNS TABLE AS
RETURN (SELECT BASH_CODE + BASD_CODE AS BAS_CW, NAME, FILED1
        FROM BAS_D
        WHERE BASH_CODE = 'CW' AND HIDE = '0' AND (ISNULL(FILED2, '') = '' OR FILED2 = @item_code))
GO
