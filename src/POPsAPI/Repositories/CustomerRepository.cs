/*
 * Builds T-SQL text for the CUSTOMER, CUSTOMER_CRM, CUSTOMER_ADDRESS and CITY tables and runs it
 * through clsDBProcess. Every text value placed inside a quoted literal first goes through
 * EscapeSql, which doubles single quotes. Key generation differs between the two writers:
 * InsertCustomer computes the next code inside its SQL batch, while InsertCustomerAddresss reads
 * the next code once and then increments it in C#. Address writes are gathered in one
 * StringBuilder and sent in a single DBExec call.
 */
using ZENMETOR.Util;
using POPsAPI.Exceptions;
using Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace POPsAPI.Repositories
{
   public class CustomerRepository : BaseRepository
    {
        #region customer
        public static string InsertCustomer(CustomerInfo customer)
        {
            // Throws NotInitallizedException before any SQL is built if Initializer is not
            // initialized or cannot reach the database.
            OnMethodCalled();
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" declare @code char(8) ");
                // The next code is MAX+1 with a floor of 10000000. An empty table gives 10000001,
                // and a table whose highest code is 10000005 gives 10000006.
                sb.AppendLine(" select @code =  ISNULL(MAX(CUSTOMER_CODE),10000000) + 1 from customer");
                sb.AppendLine(" ");
                sb.AppendLine(" INSERT INTO CUSTOMER (");
                sb.AppendLine("   CUSTOMER_CODE");
                sb.AppendLine(" , CUSTOMERTYPE");
                sb.AppendLine(" , CUSTOMER_GROUP");
                sb.AppendLine(" , CUSTOMER_CARD");
                sb.AppendLine(" , LASTNAME");
                sb.AppendLine(" , FIRSTNAME");
                sb.AppendLine(" , PHONE");
                sb.AppendLine(" , REG_DATE)");
                sb.AppendLine("OUTPUT Inserted.CUSTOMER_CODE");
                sb.AppendLine("  Values ");
                sb.AppendLine("  ( ");
                sb.AppendLine("   @code");
                // Every customer created here gets type '0' and group 'MB100'.
                sb.AppendLine(" , '0'");
                sb.AppendLine(" , 'MB100'");
                sb.AppendLine(" , @code");
                // EscapeSql turns O'Brien into O''Brien. A null name makes EscapeSql return null,
                // so the concatenation produces '' and an empty string is stored.
                sb.AppendLine(" , '" + EscapeSql(customer.LastName) + "'");
                sb.AppendLine(" , '" + EscapeSql(customer.FirstName) + "'");
                sb.AppendLine(" , '" + EscapeSql(customer.Phone) + "'");
                sb.AppendLine(" , GETDATE()");
                sb.AppendLine(" )");
                sb.AppendLine();

                // This second INSERT runs in the same batch and reuses @code, which ties the CRM
                // row to the customer just inserted.
                sb.AppendLine("INSERT INTO CUSTOMER_CRM (");

                sb.AppendLine("  CUSTOMER_CODE");
                sb.AppendLine(", EMPLOYEE_CODE");
                sb.AppendLine(", ALIAS");
                sb.AppendLine(", BIRTHDAY");
                sb.AppendLine(", BIRTHTYPE");
                sb.AppendLine(", MARRIAGEDATE");
                sb.AppendLine(", BAS_JB)");
                sb.AppendLine("VALUES (");
                sb.AppendLine("@code");
                // The employee code comes from clsUtil.getempno(). BIRTHTYPE is set to 0 and the
                // other CRM columns are NULL.
                sb.AppendLine(", '" + ZENMETOR.Util.clsUtil.getempno() + "'");
                sb.AppendLine(", NULL");
                sb.AppendLine(", NULL");
                sb.AppendLine(", 0");
                sb.AppendLine(", NULL");
                sb.AppendLine(", NULL )");
                return clsDBProcess.DBSelect(sb.ToString(), true);

            }
            catch
            {
                // Any failure, including one raised inside DBSelect, is replaced by a
                // DataProcessException with a fixed message. The original exception is not passed
                // on.
                throw new DataProcessException("Error inserting customer");
            }
        }

        /// <summary>
        /// A match on either Mobile or Phone counts. A null, empty or whitespace result from
        /// DBSelect becomes null.
        /// </summary>
        public static string GetCustomerCodeByPhone(string phone)
        {
            DataTable result = new DataTable();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SELECT CUSTOMER_CODE FROM CUSTOMER ");
            sb.AppendLine(String.Format("WHERE Mobile = '{0}' or Phone = '{0}'", EscapeSql(phone)));
            var ret = clsDBProcess.DBSelect(sb.ToString(), true);
            if (!String.IsNullOrWhiteSpace(ret))
            {
                return ret;
            }

            return null;
        }

        public static String GetPhoneByCustomerCode(string customerCode)
        {
            DataTable result = new DataTable();
            StringBuilder sb = new StringBuilder();
            // ISNULL returns Phone and falls back to Mobile only when Phone is NULL. An
            // empty-string Phone is not NULL, so it is returned as empty, and the method then
            // returns null.
            sb.AppendLine("SELECT isnull(Phone, Mobile) FROM CUSTOMER ");
            sb.AppendLine(String.Format("WHERE CUSTOMER_CODE = '{0}'", EscapeSql(customerCode)));
            String ret = clsDBProcess.DBSelect(sb.ToString(), true);
            return !String.IsNullOrWhiteSpace(ret) ? ret : null;
        }

        /// <summary>
        /// Returns a display label, for example "Smith (5551234)", or "Unknown (5551234)" when no
        /// last name is found.
        /// </summary>
        public static string GetCustomerName(string phone)
        {
            DataTable result = new DataTable();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SELECT LASTNAME FROM CUSTOMER ");
            sb.AppendLine(String.Format("WHERE Mobile = '{0}' or Phone = '{0}'", EscapeSql(phone)));
            var ret = clsDBProcess.DBSelect(sb.ToString(), true);
            if (!String.IsNullOrWhiteSpace(ret))
            {
                return ret + " (" + phone + ")";
            }

            return "Unknown" + " (" + phone + ")";
        }
        #endregion


        #region customer address
        /// <summary>
        /// The filter HIDE &lt;&gt; 1 also drops rows whose HIDE is NULL, because comparing NULL
        /// gives unknown in SQL. A DBNull column becomes "" through ToString.
        /// </summary>
        public static List<CustomerAddress> GetAddressesByCustomerCode(string customerCode)
        {
            List<CustomerAddress> result = new List<CustomerAddress>();
            DataTable dt = new DataTable();
            clsDBProcess.DBSelect(String.Format("select * from CUSTOMER_ADDRESS where HIDE <> 1 and CUSTOMER_CODE = '{0}' ", EscapeSql(customerCode)), dt, true, true);

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                CustomerAddress row = new CustomerAddress(
                     dt.Rows[i]["ADDRESS_CODE"].ToString()
                    , dt.Rows[i]["CUSTOMER_CODE"].ToString()
                    , dt.Rows[i]["Address"].ToString()
                    , dt.Rows[i]["Street"].ToString()
                    , dt.Rows[i]["City"].ToString()
                    , dt.Rows[i]["State"].ToString()
                    , dt.Rows[i]["Zip"].ToString()
                    , 0);

                result.Add(row);
            }

            return result;
        }

        /// <summary>
        /// Uses the same visibility filter as above and reads only the first matching row. Returns
        /// null when no row matches.
        /// </summary>
        public static CustomerAddress  GetAddressInfoByAddressCode(string addressCode)
        {
            
            DataTable dt = new DataTable();
            clsDBProcess.DBSelect(String.Format("select * from CUSTOMER_ADDRESS where HIDE <> 1 and ADDRESS_CODE = '{0}' ", EscapeSql(addressCode)), dt, true, true);

            if (dt.Rows.Count > 0)
            {
                CustomerAddress row = new CustomerAddress(
                dt.Rows[0]["ADDRESS_CODE"].ToString()
               , dt.Rows[0]["CUSTOMER_CODE"].ToString()
               , dt.Rows[0]["Address"].ToString()
               , dt.Rows[0]["Street"]?.ToString()
               , dt.Rows[0]["City"]?.ToString()
               , dt.Rows[0]["State"]?.ToString()
               , dt.Rows[0]["Zip"]?.ToString()
               , 0);
                return row;
            }
            return null;


            
        }

        public static void InsertCustomerAddresss(List<CustomerAddress> addresses, string customerCode)
        {
            // Returns without doing anything for a null or empty list or an empty customer code.
            if (addresses == null || addresses.Count == 0 || string.IsNullOrEmpty(customerCode))
                return;


            // The next code is read once: MAX+1 with a floor of 100000000, so an empty table gives
            // 100000001. It is then incremented in C# for each new address, so a table maximum of
            // 100000010 gives 100000011 and then 100000012.
            var addressCode = clsDBProcess.DBSelect("select ISNULL(MAX(ADDRESS_CODE), 100000000) + 1 from CUSTOMER_ADDRESS", true);
            StringBuilder sbInsert = new StringBuilder();
            foreach (CustomerAddress address in addresses)
            {
                // An address with no Address_Code is inserted with HIDE 0. An address that has a
                // code updates the existing row with that code.
                if (string.IsNullOrEmpty(address.Address_Code)) //Insert
                {
                    sbInsert.AppendLine(string.Format(@" insert into CUSTOMER_ADDRESS (ADDRESS_CODE, CUSTOMER_CODE, Address,Street,City,State,Zip, HIDE)
                                values('{0}', '{1}', N'{2}', N'{3}',N'{4}',N'{5}' , N'{6}', 0);", addressCode, EscapeSql(customerCode), EscapeSql(address.Address), EscapeSql(address.Street), EscapeSql(address.City), EscapeSql(address.State), EscapeSql(address.Zip)));
                    // Writes the assigned code back into the caller's object, so the caller can
                    // see the new keys after this method returns.
                    address.Address_Code = addressCode;
                    addressCode = (int.Parse(addressCode) + 1).ToString();
                }
                else //Update
                {
                    sbInsert.AppendLine(string.Format(@" update CUSTOMER_ADDRESS set Address=N'{0}',Street=N'{1}', City=N'{2}', State=N'{3}', Zip=N'{4}' 
                                                            where ADDRESS_CODE='{5}';", EscapeSql(address.Address), EscapeSql(address.Street), EscapeSql(address.City), EscapeSql(address.State), EscapeSql(address.Zip), EscapeSql(address.Address_Code)));
                }

                // Each address adds a guarded CITY insert. Because the IF NOT EXISTS checks run in
                // order inside the batch, a city repeated in the list is inserted only once.
                InsertCity(sbInsert, address.City);
            }

            // All the inserts, updates and city statements are sent together in one DBExec call.
            clsDBProcess.DBExec(sbInsert.ToString(), true);
        }
        #endregion
        #region City
        /// <summary>
        /// Appends an IF NOT EXISTS block that inserts the city into CITY only when no row with
        /// that name exists.
        /// </summary>
        private static void InsertCity(StringBuilder builder, string city)
        {
            builder.AppendLine(String.Format(@"  IF NOT EXISTS (SELECT City FROM CITY WHERE City = '{0}')", EscapeSql(city)));
            builder.AppendLine("BEGIN");
            builder.AppendLine(String.Format(" INSERT INTO CITY (City) VALUES ('{0}')", EscapeSql(city)));
            builder.AppendLine("END");
        }
        #endregion



    }
}
