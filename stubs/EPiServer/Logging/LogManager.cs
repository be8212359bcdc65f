// Stand-in for EPiServer.Logging: ILogger and LogManager over Microsoft.Extensions.Logging.
using System;
using MsLogging = Microsoft.Extensions.Logging;

namespace EPiServer.Logging
{
    public interface ILogger
    {
        void Log(MsLogging.LogLevel level, string message, Exception exception);
    }

    public static class LoggerExtensions
    {
        public static void Debug(this ILogger l, string message) => l.Log(MsLogging.LogLevel.Debug, message, null);
        public static void Information(this ILogger l, string message) => l.Log(MsLogging.LogLevel.Information, message, null);
        public static void Warning(this ILogger l, string message) => l.Log(MsLogging.LogLevel.Warning, message, null);
        public static void Error(this ILogger l, string message) => l.Log(MsLogging.LogLevel.Error, message, null);
        public static void Error(this ILogger l, string message, Exception exception) => l.Log(MsLogging.LogLevel.Error, message, exception);
    }

    public static class LogManager
    {
        private static MsLogging.ILoggerFactory _factory;
        internal static void SetFactory(MsLogging.ILoggerFactory factory) { _factory = factory; }

        public static ILogger GetLogger(Type type) => new Logger(type);

        private class Logger : ILogger
        {
            private readonly Type _type;
            public Logger(Type type) { _type = type; }

            public void Log(MsLogging.LogLevel level, string message, Exception exception)
            {
                var factory = _factory;
                if (factory == null) return;
                MsLogging.LoggerExtensions.Log(factory.CreateLogger(_type.FullName), level, exception, message);
            }
        }
    }
}
