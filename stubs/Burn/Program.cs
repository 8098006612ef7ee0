// Stand-in for Burn, the native Windows engine of WiX v3: not a rebuild of it. It starts the
// bootstrapper application as Burn's managed host does, through the real BootstrapperCore, and
// exits with the code that the application hands to Quit.
using System;
using System.IO;

namespace Burn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            var engine = new BurnEngine(folder, Environment.GetEnvironmentVariable("BURN_STATE") ?? Path.Combine(folder, "state"));
            var exitCode = engine.Run(args);
            // Burn's process ends here, and with it the application's own UI thread.
            Environment.Exit(exitCode);
            return exitCode;
        }
    }
}
