// Stand-in for the Serilog-to-Sentry adapter (Sentry.Serilog), which no registry serves: it starts the
// served Sentry SDK with the caller's options and forwards Serilog events to it.
using System;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Sentry.Serilog
{
    public class SentrySerilogOptions : SentryOptions
    {
        public LogEventLevel MinimumBreadcrumbLevel { get; set; }
        public LogEventLevel MinimumEventLevel { get; set; }
    }

    public static class SentrySinkExtensions
    {
        public static LoggerConfiguration Sentry(this LoggerSinkConfiguration writeTo, Action<SentrySerilogOptions> configure)
        {
            var options = new SentrySerilogOptions();
            configure(options);
            return writeTo.Sink(new SentrySink(options, SentrySdk.Init(options)));
        }
    }

    /// <summary>
    /// Sends events at or above MinimumEventLevel as Sentry events, with the log event's properties as
    /// tags, and keeps those at or above MinimumBreadcrumbLevel as breadcrumbs. Disposing it flushes and
    /// closes the SDK.
    /// </summary>
    internal sealed class SentrySink : ILogEventSink, IDisposable
    {
        private readonly SentrySerilogOptions _options;
        private readonly IDisposable _sdk;

        public SentrySink(SentrySerilogOptions options, IDisposable sdk)
        {
            _options = options;
            _sdk = sdk;
        }

        public void Emit(LogEvent logEvent)
        {
            var message = logEvent.RenderMessage();
            // Serilog's levels run Verbose..Fatal, Sentry's Debug..Fatal: Verbose falls in with Debug.
            var level = Math.Max(0, (int)logEvent.Level - 1);
            if (logEvent.Level >= _options.MinimumEventLevel)
            {
                var sentryEvent = new SentryEvent(logEvent.Exception) { Message = message, Level = (SentryLevel)level };
                foreach (var property in logEvent.Properties)
                {
                    sentryEvent.SetTag(property.Key, (property.Value as ScalarValue)?.Value?.ToString() ?? property.Value.ToString());
                }
                SentrySdk.CaptureEvent(sentryEvent);
            }
            if (logEvent.Level >= _options.MinimumBreadcrumbLevel)
            {
                SentrySdk.AddBreadcrumb(message, level: (BreadcrumbLevel)(level - 1));
            }
        }

        public void Dispose() => _sdk.Dispose();
    }
}
