/*
 * Builds a tree of kitchen ticket lines. A MenuItem holds its own memos and set components, a
 * SubMenuItem is a component under a parent code, and OrderList wraps menu items for printing. All
 * of them share SNO, LNO and IsEdit through BaseKitchenMemoObject, whose CompareTo orders lines by
 * those two numbers.
 */
using System;
using System.Collections.Generic;

namespace Models.KitchenMemo
{
    public enum SubProcessType
    {
        NORMAL,
        SUBMENU,
        MODIFIER
    }

    // 주문 줄(SNO, LNO)에 붙는 주방표 항목. List<BaseKitchenMemoObject>.Sort() 는 SNO, LNO 숫자 순
    public abstract class BaseKitchenMemoObject : IComparable
    {
        public string SNO { get; set; }
        public string LNO { get; set; }
        public bool IsEdit { get; set; }

        /// <summary>
        /// Returns 1 when obj is null or not a kitchen memo object, so such entries sort before
        /// this one.
        /// </summary>
        public int CompareTo(object obj)
        {
            var other = obj as BaseKitchenMemoObject;
            if (other == null)
                return 1;
            // Compares numbers, not text: SNO "9" sorts before "10", where a string compare would
            // put "10" first. LNO decides only when SNO is equal.
            int result = LineNo(SNO).CompareTo(LineNo(other.SNO));
            return result != 0 ? result : LineNo(LNO).CompareTo(LineNo(other.LNO));
        }

        private static int LineNo(string no)
        {
            int n;
            return int.TryParse(no, out n) ? n : 0;
        }
    }

    // 주방 메모: BAS_KM 코드(GetKitchenMemoCode) 또는 직접 입력한 글(GetKitchenMemo, IsUserInput)
    public class KitchenMemos : BaseKitchenMemoObject
    {
        public string GetKitchenMemoCode { get; set; }
        public string GetKitchenMemo { get; set; }
        public bool IsUserInput { get; set; }

        public KitchenMemos(string sNo, string lNo, string kitchenMemoCode, string kitchenMemo, bool isEdit)
        {
            SNO = sNo;
            LNO = lNo;
            GetKitchenMemoCode = kitchenMemoCode;
            GetKitchenMemo = kitchenMemo;
            IsEdit = isEdit;
        }
    }

    public class MenuItem : BaseKitchenMemoObject
    {
        public string Price { get; private set; }
        public string ItemCode { get; private set; }
        public string ItemName { get; private set; }
        public SubProcessType SubProcess { get; private set; }
        /// <summary>
        /// Both lists exist from construction and their references cannot be replaced, so callers
        /// add through them and never see null; duplicates are not rejected.
        /// </summary>
        public List<KitchenMemos> KitchenMemoList { get; } = new List<KitchenMemos>();
        public List<SubMenuItem> SubMenuItems { get; } = new List<SubMenuItem>();

        public MenuItem(string sNo, string price, string lNo, string itemCode, string itemName, SubProcessType subProcess)
        {
            SNO = sNo;
            Price = price;
            LNO = lNo;
            ItemCode = itemCode;
            ItemName = itemName;
            SubProcess = subProcess;
        }

        public void AddKitchenMemo(KitchenMemos kitchenMemo)
        {
            KitchenMemoList.Add(kitchenMemo);
        }

        public void AddSubMenuItem(SubMenuItem subMenuItem)
        {
            SubMenuItems.Add(subMenuItem);
        }
    }

    // 세트 구성 품목: 상위 메뉴 코드(PItemCode) 아래의 한 줄
    public class SubMenuItem : MenuItem
    {
        public string PItemCode { get; private set; }

        /// <summary>
        /// A component's sub process is always SUBMENU; this constructor takes lNo third, after
        /// price, like the base constructor.
        /// </summary>
        public SubMenuItem(string sNo, string price, string lNo, string pItemCode, string itemCode, string itemName)
            : base(sNo, price, lNo, itemCode, itemName, SubProcessType.SUBMENU)
        {
            PItemCode = pItemCode;
        }
    }

    // 주방표에 넘기는 주문 목록: 변경된(IsEdit) 메뉴에 변경 표시를 찍는다
    public class OrderList
    {
        /// <summary>
        /// Starts empty and stays non-null unless a caller assigns null.
        /// </summary>
        public List<Order> Orders { get; set; } = new List<Order>();

        public class Order
        {
            /// <summary>
            /// Set once, in the constructor.
            /// </summary>
            public MenuItem GetMenuItem { get; private set; }

            public Order(MenuItem menuItem)
            {
                GetMenuItem = menuItem;
            }
        }
    }
}
