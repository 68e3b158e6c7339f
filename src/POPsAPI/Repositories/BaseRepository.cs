using POPsAPI.Exceptions;

namespace POPsAPI.Repositories
{
   /// <summary>
   /// Repository entry points call OnMethodCalled before they reach the database.
   /// </summary>
   public  class BaseRepository
    {
        /// <summary>
        /// Throws unless Initializer reports both initialized and able to access the database.
        /// </summary>
        internal static void OnMethodCalled()
        {    //This is the critical part where the exception is thrown.

            if (!Initializer.Initialized || !Initializer.CanAccessDatabase)
            {
                throw new NotInitallizedException("API does not iniallized.");
            }
        }

        /// <summary>
        /// Doubles single quotes so the value fits inside a quoted SQL literal; null stays null.
        /// </summary>
        internal static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }
    }
}
