/*
 * Writes one announcement row, numbering it itself.
 */
using System;
using ZENMETOR.Util;

namespace POPsAPI.Repositories
{
    public class AnnouncementRepository : BaseRepository
    {
        // POS 들에 보일 공지 (BAS_NT = 'NTnnn' 공지 종류), 번호는 MAX + 1
        public static void InsertAnnouncement(string basNt, string title, string contents, string startDate, string endDate, bool active)
        {
            // The number is computed inside the same INSERT ... SELECT as the highest ANNOUNCE_NO
            // plus 1, so an empty table gets 1. DateTime.Parse throws on a bad date before the
            // statement runs, and active is stored as "1" or "0".
            clsDBProcess.DBExec(clsDBProcess.Command(
                " INSERT INTO ANNOUNCEMENT (ANNOUNCE_NO, BAS_NT, TITLE, CONTENTS, START_DATE, END_DATE, ACTIVE, REG_EMPCODE, REG_DATE) " +
                " SELECT COALESCE(MAX(ANNOUNCE_NO), 0) + 1, @p0, @p1, @p2, @p3, @p4, @p5, @p6, GETDATE() FROM ANNOUNCEMENT ",
                basNt, title, contents, DateTime.Parse(startDate), DateTime.Parse(endDate), active ? "1" : "0", clsUtil.getempno()));
        }
    }
}
