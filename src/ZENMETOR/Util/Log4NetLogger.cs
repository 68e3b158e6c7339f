/*
 * Wraps a named log4net logger that writes to a daily rolling file, configured in code rather than
 * from a config file. The constructor adds the file appender only the first time a logger name is
 * set up, under a static lock, so later instances with the same name reuse it. AppendLog maps the
 * LogType to a log4net level.
 */
using System;
using System.IO;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace ZENMETOR.Util
{
    // log4net 로거: 프로그램 폴더 아래 Log\<이름>_yyyyMMdd.log 에 기록한다.
    public class Log4NetLogger
    {
        /// <summary>
        /// Error, ERROR and any other value log at Error level; only Information and fatal map
        /// elsewhere.
        /// </summary>
        public enum LogType { Information, Error, ERROR, fatal }

        private static readonly object s_lock = new object();
        private readonly ILog m_log;

        public Log4NetLogger(string name)
        {
            m_log = LogManager.GetLogger(typeof(Log4NetLogger).Assembly, name);
            lock (s_lock)
            {
                Logger logger = (Logger)m_log.Logger;
                // Returning here keeps a second appender from writing each line twice to the same
                // file.
                if (logger.Appenders.Count > 0) return;

                PatternLayout layout = new PatternLayout("%date [%thread] %-5level %message%newline%exception");
                layout.ActivateOptions();
                // File is only the prefix and DatePattern adds the date and extension, giving a
                // new file each day; MinimalLock holds the file only while writing.
                RollingFileAppender appender = new RollingFileAppender
                {
                    File = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", name + "_"),
                    AppendToFile = true,
                    StaticLogFileName = false,
                    RollingStyle = RollingFileAppender.RollingMode.Date,
                    DatePattern = "yyyyMMdd'.log'",
                    LockingModel = new FileAppender.MinimalLock(),
                    Layout = layout
                };
                appender.ActivateOptions();
                logger.AddAppender(appender);
                logger.Level = Level.All;
                // Keeps events from also reaching appenders of parent loggers.
                logger.Additivity = false;
                logger.Repository.Configured = true;
            }
        }

        public void AppendLog(string message, LogType type, Exception ex = null)
        {
            switch (type)
            {
                case LogType.Information: m_log.Info(message, ex); break;
                case LogType.fatal: m_log.Fatal(message, ex); break;
                default: m_log.Error(message, ex); break;
            }
        }
    }
}
