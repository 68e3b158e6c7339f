-- BTN_LAYOUT: button layout of the order forms, read by clsConfig.GetBtnLayoutInfo (BtnLayoutController).
--   LAYOUTTYPE '0' = position / font row, '1' = enable row (ENABLECHK '1' = button disabled).
--   POS_ID '' = shared by every POS; CODE = the button's unique code; X, Y, PAGE = its cell.
--   FONTCOLOR = 'RRGGBB' hex.
CREATE TABLE BTN_LAYOUT (
    POS_ID      varchar(2)    NOT NULL DEFAULT '',
    FORMTYPE    varchar(10)   NOT NULL,
    BUSI_TYPE   varchar(1)    NOT NULL DEFAULT '',
    LAYOUTTYPE  char(1)       NOT NULL,
    CODE        varchar(20)   NOT NULL DEFAULT '',
    X           int           NOT NULL DEFAULT 0,
    Y           int           NOT NULL DEFAULT 0,
    PAGE        int           NOT NULL DEFAULT 0,
    ENABLECHK   char(1)       NOT NULL DEFAULT '0',
    FONTKIND    nvarchar(50)  NULL,
    FONTSIZE    numeric(4,1)  NULL,
    FONTCOLOR   char(6)       NULL,
    PRIMARY KEY (POS_ID, FORMTYPE, BUSI_TYPE, LAYOUTTYPE, CODE)
)
GO

-- ANNOUNCEMENT: notices shown to the POS clients (AnnouncementRepository.InsertAnnouncement).
--   BAS_NT = notice kind 'NTnnn'; ANNOUNCE_NO = MAX + 1; ACTIVE '1' = shown.
CREATE TABLE ANNOUNCEMENT (
    ANNOUNCE_NO  int             NOT NULL PRIMARY KEY,
    BAS_NT       char(5)         NOT NULL,
    TITLE        nvarchar(200)   NULL,
    CONTENTS     nvarchar(2000)  NULL,
    START_DATE   datetime        NULL,
    END_DATE     datetime        NULL,
    ACTIVE       char(1)         NOT NULL DEFAULT '1',
    REG_EMPCODE  char(6)         NULL,
    REG_DATE     datetime        NULL DEFAULT GETDATE()
)
GO
