/*
 * Lets logger setup call IikoSink() in Serilog's WriteTo chain. It registers a sink that forwards
 * each event to the host plugin log, rendering messages with the optional format provider.
 */
using System;
using Serilog.Configuration;

namespace Plugin.Extensions
{
    public static class LoggerSinkConfigurationExtensions
    {
        /// <summary>
        /// Extension method to extend the Serilog configuration.
        /// </summary>
        public static Serilog.LoggerConfiguration IikoSink(
            this LoggerSinkConfiguration loggerConfiguration, IFormatProvider? formatProvider = null
        )
        {
            return loggerConfiguration.Sink(new LogEventSinks.IikoSink(formatProvider));
        }
    }
}
