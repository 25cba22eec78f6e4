// Stands in for starting a program on a machine that has its database servers:
//   mono StandInLauncher.exe <path/to/Program.exe> [args]
//     runs the program in an AppDomain whose base folder is the program's folder and whose config
//     file is the program's own .config, with the SQLite stand-in registered in it first;
//   mono StandInLauncher.exe --script <DatabaseName> <file.sql> [path/to/Program.exe]
//     runs a script into a database (created when missing) like sqlcmd -i (with Program.exe: into
//     the database folder that program uses, i.e. with its folder and config). Exit code 1 when a
//     batch failed.
using System;
using System.IO;

namespace DataRabbit.Stubs.Launcher
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length >= 3 && args[0] == "--script")
            {
                string script = Path.GetFullPath(args[2]);
                if (args.Length == 3) return ScriptLoader.RunFile(args[1], script) == 0 ? 0 : 1;
                AppDomain scriptDomain = DomainFor(args[3]);
                return Inside(scriptDomain).RunScript(args[1], script) == 0 ? 0 : 1;
            }
            if (args.Length == 0 || args[0].StartsWith("--"))
            {
                Console.Error.WriteLine("usage: StandInLauncher.exe <Program.exe> [args]\n       StandInLauncher.exe --script <DatabaseName> <file.sql> [Program.exe]");
                return 2;
            }
            AppDomain domain = DomainFor(args[0]);
            Inside(domain).Register();
            string[] rest = new string[args.Length - 1];
            Array.Copy(args, 1, rest, 0, rest.Length);
            return domain.ExecuteAssembly(Path.GetFullPath(args[0]), rest);
        }

        private static AppDomain DomainFor(string exe)
        {
            exe = Path.GetFullPath(exe);
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = Path.GetDirectoryName(exe);
            setup.ConfigurationFile = exe + ".config";
            return AppDomain.CreateDomain(Path.GetFileNameWithoutExtension(exe), null, setup);
        }

        // The stubs assembly is loaded into the domain from the launcher's folder; the DataRabbit it
        // binds to is the program's own (from the program's folder) when the program has one.
        private static Agent Inside(AppDomain domain)
        {
            return (Agent)domain.CreateInstanceFromAndUnwrap(typeof(Agent).Assembly.Location, typeof(Agent).FullName);
        }
    }

    public sealed class Agent : MarshalByRefObject
    {
        public void Register() { StandIn.Register(); }
        public int RunScript(string databaseName, string file) { return ScriptLoader.RunFile(databaseName, file); }
    }
}
