/*
 * Defines a logging contract with five severity levels. Each level has a plain-message and a
 * formatted-message method, and Warn, Error and Fatal also take an exception.
 */
using System;

namespace DbStudio.Core
{
    internal interface ILoggingService
    {
        void Debug(object message);
        void DebugFormatted(string format, params object[] args);

        void Info(object message);
        void InfoFormatted(string format, params object[] args);

        void Warn(object message);
        void Warn(object message, Exception exception);
        void WarnFormatted(string format, params object[] args);

        void Error(object message);
        void Error(object message, Exception exception);
        void ErrorFormatted(string format, params object[] args);

        void Fatal(object message);
        void Fatal(object message, Exception exception);
        void FatalFormatted(string format, params object[] args);

        /// <summary>
        /// Callers can check these flags to skip building costly messages when a level is switched
        /// off.
        /// </summary>
        bool IsDebugEnabled { get; }
        bool IsInfoEnabled { get; }
        bool IsWarnEnabled { get; }
        bool IsErrorEnabled { get; }
        bool IsFatalEnabled { get; }
    }
}
