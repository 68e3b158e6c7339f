/*
 * Starts the library once. It checks that the database answers, creates the shared OrdCommon and
 * management server objects, and only then marks itself initialized.
 */
using System;
using System.Reflection;
using POPsAPI.Common;
using POPsAPI.Exceptions;
using ZENMETOR.Util;

namespace POPsAPI
{
    // POPsAPI 의 시작점: POS 프런트엔드나 서비스가 한 번 호출한다.
    public static class Initializer
    {
        public static OrdCommon clsOrdCommon { get; private set; }
        public static POPsManagmentServer PopsManagementServer { get; private set; }
        public static bool Initialized { get; private set; }
        public static bool CanAccessDatabase { get; private set; }
        /// <summary>
        /// Falls back to this library's assembly when there is no entry assembly, as happens when
        /// unmanaged code hosts the process.
        /// </summary>
        public static string ExePath { get { return (Assembly.GetEntryAssembly() ?? typeof(Initializer).Assembly).Location; } }

        public static void Initialize()
        {
            // Once initialization has succeeded, later calls return at once.
            if (Initialized) return;

            // Any answer other than the text "1", including an empty one, counts as no database.
            CanAccessDatabase = clsDBProcess.DBSelect("SELECT 1", true) == "1";
            if (!CanAccessDatabase)
                throw new InitializerException(InitializerException.Type.DbInitializer, "The database does not answer.", null);

            clsOrdCommon = new OrdCommon();
            clsOrdCommon.init();
            PopsManagementServer = new POPsManagmentServer();
            PopsManagementServer.InitAsync();
            // Reached only when every earlier step returned without throwing; after a throw, a
            // later call runs all the steps again.
            Initialized = true;
        }
    }
}
