/*
 * Configures log4net once, in the constructor, to append to a file for the current day, then
 * passes each ILoggingService call to the matching log4net method; the level flags let callers
 * skip building messages that would be dropped.
 */
using System;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;

namespace DbStudio.Core
{
	/// <summary>
	/// ILoggingService written with log4net: one log file per day, named by
	/// EnvironmentService.LogFileTemplate.
	/// </summary>
	internal class Log4netLoggingService : ILoggingService
	{
		readonly ILog log;

		public Log4netLoggingService()
		{
			// Each entry holds the date, the thread, the level padded to five characters and the
			// message, then any exception's text.
			PatternLayout layout = new PatternLayout("%date [%thread] %-5level - %message%newline%exception");
			layout.ActivateOptions();
			FileAppender appender = new FileAppender();
			// The template's first placeholder gets the day as an eight-digit year-month-day
			// stamp, fixed when the service is built, so a run that passes midnight keeps writing
			// to the first day's file.
			appender.File = string.Format(EnvironmentService.LogFileTemplate, DateTime.Now.ToString("yyyyMMdd"));
			appender.AppendToFile = true;
			// MinimalLock holds the file only while writing, so several running copies can append
			// to the same file.
			appender.LockingModel = new FileAppender.MinimalLock();
			appender.Layout = layout;
			appender.ActivateOptions();
			// Attaches the appender to the root of this assembly's repository, so every logger in
			// it writes to the file.
			BasicConfigurator.Configure(LogManager.GetRepository(typeof(Log4netLoggingService).Assembly), appender);
			log = LogManager.GetLogger(typeof(Log4netLoggingService));
		}

		public void Debug(object message) { log.Debug(message); }
		public void DebugFormatted(string format, params object[] args) { log.DebugFormat(format, args); }
		public void Info(object message) { log.Info(message); }
		public void InfoFormatted(string format, params object[] args) { log.InfoFormat(format, args); }
		public void Warn(object message) { log.Warn(message); }
		public void Warn(object message, Exception exception) { log.Warn(message, exception); }
		public void WarnFormatted(string format, params object[] args) { log.WarnFormat(format, args); }
		public void Error(object message) { log.Error(message); }
		public void Error(object message, Exception exception) { log.Error(message, exception); }
		public void ErrorFormatted(string format, params object[] args) { log.ErrorFormat(format, args); }
		public void Fatal(object message) { log.Fatal(message); }
		public void Fatal(object message, Exception exception) { log.Fatal(message, exception); }
		public void FatalFormatted(string format, params object[] args) { log.FatalFormat(format, args); }

		public bool IsDebugEnabled { get { return log.IsDebugEnabled; } }
		public bool IsInfoEnabled { get { return log.IsInfoEnabled; } }
		public bool IsWarnEnabled { get { return log.IsWarnEnabled; } }
		public bool IsErrorEnabled { get { return log.IsErrorEnabled; } }
		public bool IsFatalEnabled { get { return log.IsFatalEnabled; } }
	}
}
