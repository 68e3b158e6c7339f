/*
 * Plain data holders for a customer's name and phone and for one stored customer address.
 */
namespace Models
{
    public class CustomerInfo
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Phone { get; set; }
    }

    // CUSTOMER_ADDRESS 한 행
    public class CustomerAddress
    {
        public string Address_Code { get; set; }
        public string Customer_Code { get; set; }
        public string Address { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        /// <summary>
        /// Hide is an int, not a bool, so any stored integer passes through unchanged.
        /// </summary>
        public int Hide { get; set; }

        /// <summary>
        /// Leaves every string null and Hide at 0; callers then set the properties one by one.
        /// </summary>
        public CustomerAddress()
        {
        }

        /// <summary>
        /// Copies each argument into the property at the same position; no value is checked.
        /// </summary>
        public CustomerAddress(string addressCode, string customerCode, string address, string street, string city, string state, string zip, int hide)
        {
            Address_Code = addressCode;
            Customer_Code = customerCode;
            Address = address;
            Street = street;
            City = city;
            State = state;
            Zip = zip;
            Hide = hide;
        }
    }
}
