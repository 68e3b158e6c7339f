namespace POPsAPI.Common {
    /// <summary>
    /// Type of POPs Managemnt Notification 
    /// </summary>
    public enum POPsManagemntNotificationType {
        /// <summary>
        /// Values are implicit 0 to 4, so inserting or reordering members renumbers the members
        /// after it.
        /// </summary>
        Tender, 
        CashierIn,
        CashierOut,
        CancelledOrder,
        BackOffice
    };
}
