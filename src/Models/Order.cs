/*
 * Data an external source hands to order insertion. It covers the order header with its items and
 * each item's size, modifiers, sub items and kitchen memos. It also holds the delivery address and
 * the OrderID that names the saved check by sale date and check number.
 */
using System.Collections.Generic;
using POPs;

namespace Models
{
    // 외부(모바일/웹/콜센터)에서 받은 주문. OrderRepository.InsertOrder 가 ORDER_H/D/M/K 로 저장한다
    public class Order
    {
        // takeOut/TAKEOUT, delivery/DELIVERY 는 같은 주문 유형이다: InsertOrder 는 같은 OrderType 으로
        // BUSI_TYPE(FromProcType: 대문자 이름) 과 포장/배달 처리(소문자 이름) 를 함께 정한다
        public enum OrderTypeEnum
        {
            /// <summary>
            /// takeOut and delivery share the values 1 and 3 with TAKEOUT and DELIVERY. A switch
            /// can therefore list only one name per value, and ToString on 1 or 3 may return either
            /// name.
            /// </summary>
            DINEIN = 0,
            TAKEOUT = 1,
            EATIN = 2,
            DELIVERY = 3,
            CARRYOUT = 4,
            postpaid = 5,
            takeOut = TAKEOUT,
            delivery = DELIVERY
        }

        /// <summary>
        /// Defaults to DINEIN, the 0 value, when not set.
        /// </summary>
        public OrderTypeEnum OrderType { get; set; }
        public string TableCode { get; set; }
        public TABLEINFO TableInfo { get; set; }
        public CustomerInfo Customer { get; set; }
        public DeliveryInfo DeliveryInfo { get; set; }
        public string ServiceProviderName { get; set; }
        public string ServerEmpCode { get; set; }
        public string CarNumber { get; set; }
        public string Note { get; set; }
        public bool HoldOrder { get; set; }
        public bool NoTax { get; set; }
        /// <summary>
        /// A plain double, so leaving it unset gives 0; OverrideSumTax is nullable, so an unset tax
        /// can be told apart from a tax of 0.
        /// </summary>
        public double OverrideAmt { get; set; }
        public double? OverrideSumTax { get; set; }
        /// <summary>
        /// Created with the object, so a collection initializer adds to it directly, as the example
        /// program does.
        /// </summary>
        public List<OrderItem> OrderItems { get; set; } = new List<OrderItem>();
    }

    /// <summary>
    /// Immutable once built; it pairs the sale date and check number by which ORDER_H rows are
    /// selected.
    /// </summary>
    public class OrderID
    {
        public string SaleDate { get; private set; }
        public string CheckNo { get; private set; }

        public OrderID(string saleDate, string checkNo)
        {
            SaleDate = saleDate;
            CheckNo = checkNo;
        }
    }

    public class OrderItem
    {
        public string ItemCode { get; set; }
        public string Name { get; set; }
        public double Qty { get; set; }
        public double OverridePrice { get; set; }
        public bool IsFree { get; set; }
        public bool Cancelled { get; set; }
        public double DCAmt { get; set; }
        public string DCBas { get; set; }
        public string DiscountAuth { get; set; }
        /// <summary>
        /// null means not given, as opposed to 0.
        /// </summary>
        public int? HoldTimeInMinute { get; set; }
        public int? SeatNo { get; set; }
        public string Saleman { get; set; }
        public ItemSize Size { get; set; }
        public List<Modifier> Modifiers { get; set; } = new List<Modifier>();
        /// <summary>
        /// Items nest: a sub item is itself an OrderItem with its own modifiers and sub items.
        /// </summary>
        public List<OrderItem> SubItems { get; set; } = new List<OrderItem>();
        /// <summary>
        /// Reuses the kitchen memo objects from the kitchen memo model as they are.
        /// </summary>
        public List<KitchenMemo.KitchenMemos> KitchenMemos { get; set; } = new List<KitchenMemo.KitchenMemos>();
    }

    public class ItemSize
    {
        public string SizeCode { get; set; }
        public double Price { get; set; }
    }

    public class Modifier
    {
        public string ModifierHCode { get; set; }
        public string ModifierECode { get; set; }
        public string AdditionalCode { get; set; }
        public string Name { get; set; }
        public double OverridePrice { get; set; }
    }

    public class DeliveryInfo
    {
        public string Address { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        /// <summary>
        /// A plain double, so an unset delivery charge is 0.
        /// </summary>
        public double DeliveryCharge { get; set; }
        // ORDER_DEL.DEL_COMP 에 따옴표 없이 들어간다
        public int DeliveryComp { get; set; }
        public string DeliveryMemo { get; set; }
    }

    public class StatusOrder
    {
        public string RemoteSaleDate { get; set; }
        public string RemoteCheckNo { get; set; }
    }
}
