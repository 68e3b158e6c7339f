/*
 * Checks initialization, then looks up an item code by exact NAME1 match and returns DBSelect's
 * string result.
 */
using ZENMETOR.Util;

namespace POPsAPI.Repositories
{
    public class ItemRepository : BaseRepository
    {
        public static string GetItemCodeByName(string name)
        {
            OnMethodCalled();
            return clsDBProcess.DBSelect(@"SELECT ITEM_CODE FROM ITEM WHERE NAME1 ='" + EscapeSql(name) + "'", true);
        }
    }

}
