/*
 * Small value types: price kinds for a price lookup, an item to move in inventory, and tax names
 * with their IDs.
 */
namespace Models
{
    // Util.GetItemPrice: F_GET_PRICE 가격 종류
    public enum ITEM_PRICE
    {
        /// <summary>
        /// Values follow declaration order from 0, so inserting or reordering members changes the
        /// numbers that callers pass.
        /// </summary>
        SALES_PRICE,
        DISPOSEABLE_PRICE,
        TAKEAWAY_PRICE,
        DELIVERY_PRICE
    }

    // ServiceHelper.TransferInvItems 재고 이동 품목
    public class InventoryItem
    {
        public string ItemCode { get; set; }
        public double Qty { get; set; }
        /// <summary>
        /// UnitCost is decimal while Qty is double, so multiplying them needs an explicit
        /// conversion.
        /// </summary>
        public decimal UnitCost { get; set; }
    }

    // Util.GetTaxesInfo: 세금 1~3 이름(CF101~103)과 세금 ID(CF109)
    public class TaxInfo
    {
        public string Tax1Name { get; private set; }
        public string Tax2Name { get; private set; }
        public string Tax3Name { get; private set; }
        public string Tax1ID { get; private set; }
        public string Tax2ID { get; private set; }
        public string Tax3ID { get; private set; }

        /// <summary>
        /// The setters are private, so the six values are fixed once the object is built.
        /// </summary>
        public TaxInfo(string tax1Name, string tax2Name, string tax3Name, string tax1ID, string tax2ID, string tax3ID)
        {
            Tax1Name = tax1Name;
            Tax2Name = tax2Name;
            Tax3Name = tax3Name;
            Tax1ID = tax1ID;
            Tax2ID = tax2ID;
            Tax3ID = tax3ID;
        }
    }
}
