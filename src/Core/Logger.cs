using System;

namespace DbStudio.Core
{
	/// <summary>
	/// The program's log: a static front over the logging service, which writes with log4net to
	/// the file named by EnvironmentService.LogFileTemplate.
	/// </summary>
	internal static class Logger
	{
		static readonly ILoggingService loggingService = new Log4netLoggingService();

		internal static void Info(object message)
		{
			loggingService.Info(message);
		}

		internal static void Error(object message, Exception exception)
		{
			loggingService.Error(message, exception);
		}
	}
}
