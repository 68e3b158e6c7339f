/*
 * Looks up a cash drawer's name by prefixing its code with CB.
 */
using ZENMETOR.Util;

namespace POPsAPI.Repositories
{
    public class CashDrawerRepository : BaseRepository
    {
        // 캐시박스 이름: BAS_D ('CB', basdCode).NAME
        public static string GetCashDrawerName(string basdCode)
        {
            return clsConfig.codeval("CB" + basdCode);
        }
    }
}
