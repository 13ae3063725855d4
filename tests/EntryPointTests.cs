/*
 * Runs the plug-in's EntryPoint against a recording host log and host lookups, and checks what
 * reaches that log and Sentry. The constructor sets the log and five lookup values before each
 * test, and a test may swap the lookups before it creates the plug-in. Start, shutdown order and a
 * failing start are checked through the recorded lines. The last test uses IikoSink alone, with
 * its own logger and no plug-in, and checks how each Serilog level maps to a host log call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Host;
using Plugin.Extensions;
using Resto.Front.Api;
using Sentry;
using Serilog;
using Xunit;

namespace Plugin.Tests
{
    /// <summary>
    /// Each test does the host's part (log and lookups) and goes through the plug-in as the host joins
    /// it. The tests share static state, so they stay in this one class and never run in parallel.
    /// </summary>
    public sealed class EntryPointTests : IDisposable
    {
        private const string StartWarning = "Start project:\"iiko-sailplay\", version:\"10.13.79\", env:\"dev\"";
        private readonly RecordingLog _log = new RecordingLog();

        public EntryPointTests()
        {
            PluginContext.Log = _log;
            PluginContext.Operations = new Lookups("Terminal 1", "Group 1", "Restaurant 1", "D001", "Company 1");
        }

        /// <summary>
        /// xUnit calls this after each test; closing Serilog's static logger keeps one test's
        /// logger from writing into the next test's log.
        /// </summary>
        public void Dispose() => Log.CloseAndFlush();

        [Theory]
        [InlineData("Terminal 1", "Group 1", "Restaurant 1", "D001", "Company 1")]
        [InlineData]
        public void StartWritesTheStartWarningWithOrWithoutHostObjects(params string[] hostArgs)
        {
            // The empty InlineData gives an empty array, so every lookup returns null and the
            // plug-in must still start without an error.
            PluginContext.Operations = new Lookups(hostArgs);
            new EntryPoint();
            Assert.Contains(("WARN", StartWarning, null), _log.Lines);
            Assert.DoesNotContain(_log.Lines, line => line.Level == "ERROR");
        }

        [Fact]
        public void WarningReachesSentryWithHostTagsAndEnrichedProperties()
        {
            new EntryPoint();
            SentryEvent? sent = null;
            // The processor keeps the event and drops it, so nothing is sent.
            SentrySdk.ConfigureScope(scope => scope.AddEventProcessor(e => { sent = e; return null; }));
            Log.Warning("Checked {Count}", 1);

            // The template "Checked {Count}" with 1 renders as "Checked 1".
            Assert.Equal("Checked 1", sent?.Message?.Message);
            var expected = new Dictionary<string, string>
            {
                ["TerminalName"] = "Terminal 1", ["TerminalsGroupName"] = "Group 1", ["RestaurantName"] = "Restaurant 1",
                ["DepartmentCode"] = "D001", ["CompanyName"] = "Company 1",
                ["ProjectName"] = "iiko-sailplay", ["ReleaseVersion"] = "10.13.79",
            };
            Assert.All(expected, tag => Assert.Equal(tag.Value, sent!.Tags[tag.Key]));
            // These ids come from Guid.NewGuid in the lookups, so only their form can be checked,
            // not their value.
            Assert.All(new[] { "TerminalId", "TerminalsGroupId", "DepartmentId" }, id => Assert.True(Guid.TryParse(sent!.Tags[id], out _)));
        }

        [Fact]
        public void DisposeStopsInOrderAndClosesTheLogger()
        {
            var plugin = new EntryPoint();
            // Lines written during start are counted here so that only the shutdown lines are
            // compared.
            var started = _log.Lines.Count;
            plugin.Dispose();

            Assert.Equal(
                new[] { "Core stopped.", "Core subscription disposed.", "View session shut down.", "Plugin stopped." },
                _log.Lines.Skip(started).Select(line => line.Message));
            // Once the plug-in is disposed, a Serilog warning must no longer reach the host log.
            Log.Warning("After stop");
            Assert.DoesNotContain(_log.Lines, line => line.Message == "After stop");
        }

        [Fact]
        public void StartFailureIsLoggedAndDisposeStillStops()
        {
            PluginContext.Operations = new FailingLookups();
            var plugin = new EntryPoint();

            // The constructor returned, so the lookup's exception was logged and not thrown to the
            // host.
            Assert.Contains(_log.Lines, line => line.Level == "ERROR" && line.Message == FailingLookups.Failure);
            plugin.Dispose();
            // Even after a failed start, shutdown still ends with this line.
            Assert.Equal("Plugin stopped.", _log.Lines.Last().Message);
        }

        [Fact]
        public void IikoSinkWritesEachLevelWithItsFormatProvider()
        {
            var exception = new InvalidOperationException("failed");
            // de-DE writes a comma as the decimal separator, so 1.5m renders as "1,5".
            var logger = new LoggerConfiguration().WriteTo.IikoSink(new CultureInfo("de-DE")).CreateLogger();
            logger.Error(exception, "With exception");
            logger.Error("Without exception");
            logger.Information("Amount {Amount}", 1.5m);
            logger.Warning("Warning");
            logger.Fatal(exception, "Fatal");

            // The whole list is compared in order: Fatal also maps to ERROR, and the exception is
            // passed only when the event has one.
            Assert.Equal(
                new (string, string, Exception?)[]
                {
                    ("ERROR", "With exception", exception), ("ERROR", "Without exception", null),
                    ("INFO", "Amount 1,5", null), ("WARN", "Warning", null), ("ERROR", "Fatal", exception),
                },
                _log.Lines);
        }

        private sealed class RecordingLog : ILog
        {
            public List<(string Level, string Message, Exception? Exception)> Lines { get; } = new List<(string, string, Exception?)>();

            public void Info(string message) => Lines.Add(("INFO", message, null));
            public void Warn(string message) => Lines.Add(("WARN", message, null));
            public void Error(string message) => Lines.Add(("ERROR", message, null));
            public void Error(string message, Exception exception) => Lines.Add(("ERROR", message, exception));
        }

        /// <summary>
        /// Every lookup throws the same message, so the test can find it in the log whichever
        /// lookup runs first.
        /// </summary>
        private sealed class FailingLookups : IOperationService
        {
            public const string Failure = "Host lookup failed";

            public ITerminal GetHostTerminal() => throw new InvalidOperationException(Failure);
            public ITerminalsGroup GetHostTerminalsGroup() => throw new InvalidOperationException(Failure);
            public IRestaurant GetHostRestaurant() => throw new InvalidOperationException(Failure);
        }
    }
}
