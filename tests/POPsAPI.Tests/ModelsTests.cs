using System.Collections.Generic;
using Models.KitchenMemo;
using Xunit;

namespace POPsAPI.Tests
{
    // Models.KitchenMemo: OrderHelper.CreateOrderListByPrint sorts the pending sub-menu lines before it adds them to their menu item
    public class ModelsTests
    {
        [Fact]
        public void KitchenMemoObjects_SortBySnoThenLnoAsNumbers()
        {
            var list = new List<BaseKitchenMemoObject>
            {
                new SubMenuItem("10", "0", "1", "P1", "I1", "a"),
                new SubMenuItem("2", "0", "3", "P1", "I2", "b"),
                new SubMenuItem("2", "0", "1", "P1", "I3", "c")
            };
            list.Sort();
            // SNO "10" lands after "2", so the order compares SNO and then LNO as numbers; string
            // order would put "10/1" first.
            Assert.Equal(new[] { "2/1", "2/3", "10/1" }, list.ConvertAll(o => o.SNO + "/" + o.LNO));
        }
    }
}
