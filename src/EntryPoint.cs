/*
 * Starts and stops the plugin on the front host. The constructor first builds a Serilog logger
 * that writes to Sentry and to the host log. It then initializes the view session and starts
 * SailPlay.Main, passing it the subscriptions stack. Dispose reverses this: it stops
 * SailPlay.Main, pops and disposes every stacked entry, shuts down the view session and flushes
 * Serilog. Exceptions from startup and from each guarded shutdown step are written to the host log
 * instead of propagating.
 */
using System;
using System.Linq;
using Awesome.Iiko.ViewSession;
using Plugin.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Sentry;
using Sentry.Serilog;
using Serilog;

namespace Plugin
{
    [PluginLicenseModuleId(Consts.PluginLicenseModuleId)]
    public sealed class EntryPoint : IFrontPlugin
    {
        /// <summary>
        /// Entries are released in Dispose in last-in, first-out order, so the most recently added
        /// is disposed first.
        /// </summary>
        private readonly System.Collections.Generic.Stack<IDisposable> subscriptions;

        public EntryPoint()
        {
            try
            {
                // Assigned before anything that can throw, so Dispose still has a stack to drain
                // if a later startup step fails.
                subscriptions = new System.Collections.Generic.Stack<IDisposable>();
                // Runs before the other steps so Serilog.Log.Logger is configured for them and for
                // the Warning below; until then Serilog writes to its default silent logger.
                InitializeComponents();
                ViewSession.Initialize();
                SailPlay.Main.Run(subscriptions, Consts.ProjectName, Consts.ReleaseType, Consts.ReleaseVersion);
                // Logged at Warning so it meets the MinimumEventLevel set below and reaches Sentry
                // as an event, not only as a breadcrumb.
                Serilog.Log.Warning(
                    "Start project:{ProjectName}, version:{ReleaseVersion}, env:{ReleaseType}",
                    Consts.ProjectName, Consts.ReleaseVersion, Consts.ReleaseType
                );
            }
            catch (Exception e)
            {
                // The constructor does not rethrow, so the host still gets a plugin instance when
                // startup stops partway, and Dispose later runs every shutdown step anyway.
                PluginContext.Log.Error(e.Message, e);
            }
        }
        /// <summary>
        /// Инициализация необходимых компонентов
        /// </summary>
        private void InitializeComponents()
        {
            InitializeLogger();
            SailPlay.PluginContext.Initialize();
        }

        /// <summary>
        /// Инициализировать логгер
        /// </summary>
        private static void InitializeLogger()
        {
            // Конфигурация Serilog для логгирования ошибок
            Serilog.Log.Logger = new LoggerConfiguration()
                // Добавляем теги: окружение, версию арма, проект (для sentry)
                .Enrich
                .WithProperty("ProjectName", Consts.ProjectName)
                .Enrich
                .WithProperty("SourceName", Consts.SourceName)
                .Enrich
                .WithProperty("ReleaseVersion", Consts.ReleaseVersion)
                .Enrich
                .WithProperty("ReleaseType", Consts.ReleaseType)
                .WriteTo
                // Добавляем Sentry
                .Sentry(options =>
                {
                    // Обязательная конфигурация
                    options.Dsn = Consts.SentryDsn;

                    // Другие параметры, например:
                    // Настройка аналитических данных. Получение информации о пользователе, IP-адресе.
                    options.SendDefaultPii = true;

                    // Отправка полной информации о стеке вызова, даже первых строчек.
                    options.StackTraceMode = StackTraceMode.Enhanced;

                    options.MaxBreadcrumbs = 200;
                    options.Environment = Consts.ReleaseType;
                    options.Release = Consts.ReleaseVersion;

                    // Отправка хлебных крошек СРАЗУ!
                    options.MinimumBreadcrumbLevel =
                        Serilog.Events.LogEventLevel.Information;

                    // Отправка событий (эвентов) также сразу
                    options.MinimumEventLevel = Serilog.Events.LogEventLevel.Warning;

                    // Добавляем теги в Sentry из Iiko плагина
                    AddIikoTags(options);
                })
                .WriteTo
                .IikoSink()
                .CreateLogger();
        }

        /// <summary>
        /// Добавление тегов из Resto.Front.Api
        /// </summary>
        /// <param name="options"></param>
        private static void AddIikoTags(SentrySerilogOptions options)
        {
            // Tags are read from the host once, when the logger is built. A missing terminal,
            // group or restaurant adds a null tag value rather than failing. Add throws on a
            // duplicate key, so this must run once per options object.
            var terminal = PluginContext.Operations.GetHostTerminal();
            options.DefaultTags.Add("TerminalId", terminal?.Id.ToString());
            options.DefaultTags.Add("TerminalName", terminal?.Name);
            var terminalsGroup = PluginContext.Operations.GetHostTerminalsGroup();
            options.DefaultTags.Add("TerminalsGroupId", terminalsGroup?.Id.ToString());
            options.DefaultTags.Add("TerminalsGroupName", terminalsGroup?.Name);
            var restaurant = PluginContext.Operations.GetHostRestaurant();
            options.DefaultTags.Add("RestaurantName", restaurant?.Name);
            options.DefaultTags.Add("DepartmentCode", restaurant?.DepartmentCode);
            options.DefaultTags.Add("CompanyName", restaurant?.CompanyName);
            options.DefaultTags.Add("DepartmentId", restaurant?.DepartmentId.ToString());
        }

        public void Dispose()
        {
            try
            {
                // InvalidComObjectException means the host object behind the call is already
                // released, so it is ignored here and when disposing subscriptions.
                SailPlay.Main.Stop();
            }
            catch (System.Runtime.InteropServices.InvalidComObjectException)
            {
                // Ignore exception, just disposed COM object
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // Each Pop has its own try, so one failing subscription does not stop the rest. The
            // entry is removed before its Dispose runs, so a throwing entry cannot loop forever.
            while (subscriptions.Any())
            {
                try
                {
                    subscriptions.Pop().Dispose();
                }
                catch (System.Runtime.InteropServices.InvalidComObjectException)
                {
                    // Ignore exception, just disposed COM object
                }
                catch (Exception e)
                {
                    PluginContext.Log.Error(e.Message, e);
                }
            }

            try
            {
                ViewSession.Shutdown();
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }
            // Flushes the sinks, including events Sentry still holds, before unload; later Serilog
            // calls go to the silent default logger.
            Serilog.Log.CloseAndFlush();
            // Written through the host log directly because Serilog is already closed.
            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
