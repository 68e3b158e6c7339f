/*
 * Manages SERVICE_PROVIDER rows. One method inserts a provider under a newly allocated numeric
 * code and returns that code, and the other looks up a code by exact name. Both send a null name
 * as an empty string and read the first column of the first result row.
 */
using System.Text;
using ZENMETOR.Util;
using System.Data;
using System.Data.SqlClient;
using POPsAPI.Exceptions;

namespace POPsAPI.Repositories
{
    public class ServiceProviderRepository : BaseRepository
    {
        public static string InsertServiceProvider(string name)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
             
                sb.AppendLine("  SET XACT_ABORT ON");
                sb.AppendLine("  BEGIN TRAN");
                sb.AppendLine("  DECLARE @code varchar(max)");
                // The next code is the current maximum plus one, or 1000 for an empty table.
                // UPDLOCK and HOLDLOCK keep the lock until commit, so concurrent inserts wait
                // instead of reading the same maximum. XACT_ABORT rolls back the whole transaction
                // on any error.
                sb.AppendLine("  set @code = 	(SELECT ISNULL(MAX(SPROVIDER_CODE) + 1, 1000) FROM SERVICE_PROVIDER WITH (UPDLOCK, HOLDLOCK))");
                sb.AppendLine(" INSERT INTO SERVICE_PROVIDER (SPROVIDER_CODE, NAME, HIDE)");
                // OUTPUT returns the new code as the result row read below.
                sb.AppendLine(" OUTPUT Inserted.SPROVIDER_CODE");
                sb.AppendLine(" VALUES");
                sb.AppendLine(" (");
                sb.AppendLine("   @code");
                sb.AppendLine(" , @name");
                sb.AppendLine(" , 0");
                sb.AppendLine(" )");
                sb.AppendLine("  COMMIT TRAN");

                SqlCommand command = new SqlCommand(sb.ToString());
                command.Parameters.AddWithValue("@name", name ?? string.Empty);

                var dt = new DataTable();
                if (clsDBProcess.DBSelect(command, dt, true) == 0 && dt.Rows.Count > 0)
                {
                    return dt.Rows[0][0].ToString();
                }
                // Returns an empty string when the select fails or returns no row. Any exception
                // surfaces as DataProcessException.
                return string.Empty;
            }
            catch
            {
                throw new DataProcessException("Error while inserting service provider");
            }
        }

        public static string GetServiceProviderCodeByName(string name)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SELECT SPROVIDER_CODE FROM SERVICE_PROVIDER ");
            sb.AppendLine("WHERE NAME = @name");

            SqlCommand command = new SqlCommand(sb.ToString());
            command.Parameters.AddWithValue("@name", name ?? string.Empty);

            string code = null;
            var dt = new DataTable();
            // When several providers share a name, the first row returned is used, and the query
            // sets no order.
            if (clsDBProcess.DBSelect(command, dt, true) == 0 && dt.Rows.Count > 0)
            {
                code = dt.Rows[0][0].ToString();
            }

            // A blank or missing code is reported as null rather than an empty string.
            if (!string.IsNullOrWhiteSpace(code))
            {
                return code;
            }

            return null;
        }
    }
}
