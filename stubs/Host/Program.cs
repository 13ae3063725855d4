// Stand-in for the point-of-sale host program, which is not rebuilt: it does the host's part of
// loading the plug-in and no more. It sets the host log and lookups, creates the plug-in, waits for one
// line on standard input (or its end) and disposes the plug-in, as the host does when it unloads it.
// Arguments: terminal name, terminals group name, restaurant name, department code, company name; an
// argument left out makes its lookup return null.
using System;
using Resto.Front.Api;

namespace Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            PluginContext.Log = new ConsoleLog();
            PluginContext.Operations = new Lookups(args);
            var plugin = new Plugin.EntryPoint();
            Console.ReadLine();
            plugin.Dispose();
        }
    }

    internal sealed class ConsoleLog : ILog
    {
        public void Info(string message) => Console.WriteLine("INFO  " + message);
        public void Warn(string message) => Console.WriteLine("WARN  " + message);
        public void Error(string message) => Console.WriteLine("ERROR " + message);
        public void Error(string message, Exception exception) => Error(message + " (" + exception.Message + ")");
    }

    public sealed class Lookups : IOperationService
    {
        private readonly string[] _args;

        public Lookups(params string[] args)
        {
            _args = args;
        }

        private string? Arg(int index) => index < _args.Length ? _args[index] : null;

        public ITerminal? GetHostTerminal() => Arg(0) == null ? null : new Named(Arg(0));
        public ITerminalsGroup? GetHostTerminalsGroup() => Arg(1) == null ? null : new Named(Arg(1));
        public IRestaurant? GetHostRestaurant() => Arg(2) == null ? null : new Restaurant(Arg(2), Arg(3), Arg(4));
    }

    internal sealed class Named : ITerminal, ITerminalsGroup
    {
        public Named(string name)
        {
            Name = name;
        }

        public Guid Id { get; } = Guid.NewGuid();
        public string Name { get; }
    }

    internal sealed class Restaurant : IRestaurant
    {
        public Restaurant(string name, string departmentCode, string companyName)
        {
            Name = name;
            DepartmentCode = departmentCode;
            CompanyName = companyName;
        }

        public string Name { get; }
        public string DepartmentCode { get; }
        public string CompanyName { get; }
        public Guid DepartmentId { get; } = Guid.NewGuid();
    }
}
