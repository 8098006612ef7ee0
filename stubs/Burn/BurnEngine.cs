// Stand-in for Burn, the native Windows engine of WiX v3: not a rebuild of it. It answers the
// requests that the bootstrapper application makes, over a chain read from
// BootstrapperApplicationData.xml, keeping each installed package as a marker file in a state
// folder. Requests are queued and their callbacks come later on the engine's thread, as in Burn.
// What the application does not call throws NotImplementedException.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Burn
{
    public class BurnEngine : IBootstrapperEngine
    {
        private const int S_OK = 0;
        private const int E_NOTIMPL = unchecked((int)0x80004001);
        private const int E_FILENOTFOUND = unchecked((int)0x80070002);
        private const int E_MOREDATA = unchecked((int)0x800700EA);
        private const int E_NOTFOUND = unchecked((int)0x80070490);

        private readonly BlockingCollection<Action> _requests = new BlockingCollection<Action>();
        private readonly string _stateFolder;
        private LaunchAction _plannedAction;

        public BurnEngine(string dataFolder, string stateFolder)
        {
            var ns = XNamespace.Get("http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData");
            Chain = XDocument.Load(Path.Combine(dataFolder, "BootstrapperApplicationData.xml"))
                             .Descendants(ns + "WixPackageProperties")
                             .Select(package => package.Attribute("Package").Value)
                             .ToList();
            _stateFolder = stateFolder;
        }

        public IList<string> Chain { get; }
        public IDictionary<string, string> Variables { get; } = new ConcurrentDictionary<string, string>();

        /// <summary>Packages that fail with the given HRESULT.</summary>
        public IDictionary<string, int> FailingPackages { get; } = new Dictionary<string, int>();
        /// <summary>Packages that need a restart once executed.</summary>
        public ISet<string> RestartPackages { get; } = new HashSet<string>();
        /// <summary>
        /// Packages whose payload was not found: the local source looked at and the download source
        /// (or null). Such a package goes on only where the application answers Download and a
        /// download source is set.
        /// </summary>
        public IDictionary<string, (string LocalSource, string DownloadSource)> UnresolvedPayloads { get; } =
            new Dictionary<string, (string LocalSource, string DownloadSource)>();
        /// <summary>Programs that LaunchApprovedExe may start, by id.</summary>
        public IDictionary<string, string> ApprovedExes { get; } = new Dictionary<string, string>();

        public IBootstrapperApplication Application { get; private set; }
        public int? ExitCode { get; private set; }

        /// <summary>
        /// Reads the command line as Burn does and creates the application through BootstrapperCore,
        /// which finds it through BootstrapperCore.config and the assembly's attribute.
        /// </summary>
        public IBootstrapperApplication Create(params string[] args)
        {
            object command = new Command();
            SetField(command, "action", Has(args, "/uninstall") ? LaunchAction.Uninstall : LaunchAction.Install);
            SetField(command, "display", Has(args, "/quiet") ? Display.None : Has(args, "/passive") ? Display.Passive : Display.Full);
            SetField(command, "wzCommandLine", string.Join(" ", args));
            foreach (var variable in args.Where(arg => !arg.StartsWith("/") && arg.Contains("=")).Select(arg => arg.Split(new[] { '=' }, 2)))
            {
                Variables[variable[0]] = variable[1];
            }

            var boxedCommand = (Command)command;
            Application = new BootstrapperApplicationFactory().Create(this, ref boxedCommand);
            return Application;
        }

        public int Run(params string[] args)
        {
            Create(args);
            Application.OnStartup();
            ProcessRequests(untilQuit: true);
            Application.OnShutdown();
            return ExitCode.Value;
        }

        /// <summary>
        /// Runs the application's requests on this thread until Quit, or, when not untilQuit, until
        /// none is waiting.
        /// </summary>
        public void ProcessRequests(bool untilQuit = false)
        {
            while (ExitCode == null)
            {
                Action request;
                if (untilQuit)
                {
                    request = _requests.Take();
                }
                else if (!_requests.TryTake(out request))
                {
                    return;
                }

                request();
            }
        }

        public bool IsInstalled(string packageId) => File.Exists(Path.Combine(_stateFolder, packageId));

        /// <summary>
        /// Burn writes these messages to its log file; this stub only prints them to the console.
        /// </summary>
        public void Log(LogLevel level, string message) => Console.WriteLine($"[{level}] {message}");

        public int GetVariableString(string name, IntPtr value, ref int valueLength)
        {
            if (!Variables.TryGetValue(name, out var text))
            {
                return E_NOTFOUND;
            }

            var fits = value != IntPtr.Zero && valueLength > text.Length;
            if (fits)
            {
                Marshal.Copy((text + '\0').ToCharArray(), 0, value, text.Length + 1);
            }

            valueLength = text.Length;
            return fits ? S_OK : E_MOREDATA;
        }

        public void SetVariableString(string name, IntPtr value) => Variables[name] = Marshal.PtrToStringUni(value);

        public void Detect(IntPtr hwndParent) => Post(() =>
        {
            // Burn passes whether the bundle is installed and raises DetectPackageBegin before
            // each package; this stub always passes false and raises no package begin.
            Application.OnDetectBegin(false, Chain.Count);
            foreach (var packageId in Chain)
            {
                // Burn detects a package's state from the machine, such as the MSI product's
                // registration; here it is only whether the marker file exists.
                var state = IsInstalled(packageId) ? PackageState.Present : PackageState.Absent;
                Log(LogLevel.Standard, $"Detected package: {packageId}, state: {state}");
                Application.OnDetectPackageComplete(packageId, S_OK, state);
            }

            Application.OnDetectComplete(S_OK);
        });

        public void Plan(LaunchAction action) => Post(() =>
        {
            _plannedAction = action;
            // Burn also plans Layout, Modify and Repair and raises PlanBegin and per-package plan
            // callbacks. This stub raises only PlanComplete, with E_NOTIMPL for any action but
            // Install and Uninstall.
            var status = action == LaunchAction.Install || action == LaunchAction.Uninstall ? S_OK : E_NOTIMPL;
            Log(LogLevel.Standard, $"Plan {action}: 0x{status:X8}");
            Application.OnPlanComplete(status);
        });

        public void Apply(IntPtr hwndParent) => Post(() =>
        {
            Application.OnApplyBegin();
            var install = _plannedAction == LaunchAction.Install;
            var packages = install ? Chain : Chain.Reverse().ToList();
            var status = S_OK;
            var restart = ApplyRestart.None;
            var done = 0;
            foreach (var packageId in packages)
            {
                var execute = IsInstalled(packageId) != install;
                Application.OnExecutePackageBegin(packageId, execute);
                var packageRestart = ApplyRestart.None;
                if (execute)
                {
                    status = ExecutePackage(packageId, install);
                    packageRestart = status >= 0 && RestartPackages.Contains(packageId) ? ApplyRestart.RestartRequired : ApplyRestart.None;
                }

                Application.OnExecutePackageComplete(packageId, status, packageRestart, 0);
                // After a failed package Burn rolls back the packages already executed; this stub
                // stops and leaves their markers as they are.
                if (status < 0)
                {
                    break;
                }

                if (packageRestart == ApplyRestart.RestartRequired)
                {
                    restart = packageRestart;
                }

                var percentage = ++done * 100 / packages.Count;
                Application.OnProgress(percentage, percentage);
            }

            var result = Application.OnApplyComplete(status, restart);
            Log(LogLevel.Standard, $"Apply complete: 0x{status:X8}, restart: {restart}, answer: {result}");
        });

        public void LaunchApprovedExe(IntPtr hwndParent, string approvedExeForElevationId, string arguments, int waitForInputIdleTimeout) => Post(() =>
        {
            Application.OnLaunchApprovedExeBegin();
            if (!ApprovedExes.TryGetValue(approvedExeForElevationId, out var path))
            {
                Log(LogLevel.Error, $"Unknown approved exe: {approvedExeForElevationId}");
                Application.OnLaunchApprovedExeComplete(E_NOTFOUND, 0);
                return;
            }

            // Burn reads an approved exe's path from the registry key the bundle declares, starts
            // it elevated and waits for input idle up to waitForInputIdleTimeout. This stub takes
            // the path from ApprovedExes, ignores the timeout and does not elevate.
            using var process = Process.Start(path, arguments ?? string.Empty);
            Log(LogLevel.Standard, $"Launched {path}: process {process.Id}");
            Application.OnLaunchApprovedExeComplete(S_OK, process.Id);
        });

        public void Quit(int exitCode) => Post(() =>
        {
            Log(LogLevel.Standard, $"Quit: {exitCode}");
            ExitCode = exitCode;
        });

        private int ExecutePackage(string packageId, bool install)
        {
            var status = S_OK;
            if (install && UnresolvedPayloads.TryGetValue(packageId, out var payload))
            {
                var answer = Application.OnResolveSource(packageId, packageId, payload.LocalSource, payload.DownloadSource);
                status = answer == Result.Download && !string.IsNullOrEmpty(payload.DownloadSource) ? S_OK : E_FILENOTFOUND;
            }

            if (status == S_OK && FailingPackages.TryGetValue(packageId, out var failure))
            {
                status = failure;
            }

            if (status < 0)
            {
                Application.OnError(ErrorType.WindowsInstaller, packageId, status, $"Package {packageId} failed with 0x{status:X8}.", 0, 0, new string[0], 0);
                return status;
            }

            var marker = Path.Combine(_stateFolder, packageId);
            Directory.CreateDirectory(_stateFolder);
            if (install)
            {
                File.WriteAllText(marker, string.Empty);
            }
            else
            {
                File.Delete(marker);
            }

            Log(LogLevel.Standard, $"{(install ? "Installed" : "Uninstalled")} package: {packageId}");
            return S_OK;
        }

        private void Post(Action request) => _requests.Add(request);

        private static bool Has(string[] args, string option) => args.Contains(option, StringComparer.OrdinalIgnoreCase);

        private static void SetField(object command, string name, object value) =>
            typeof(Command).GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(command, value);

        public void GetPackageCount(out int packageCount) => throw new NotImplementedException();
        public int GetVariableNumeric(string name, out long value) => throw new NotImplementedException();
        public int GetVariableVersion(string name, out long value) => throw new NotImplementedException();
        public int FormatString(string format, StringBuilder formattedString, ref int formattedStringLength) => throw new NotImplementedException();
        public int EscapeString(string stringIn, StringBuilder stringOut, ref int stringOutLength) => throw new NotImplementedException();
        public void EvaluateCondition(string condition, out bool value) => throw new NotImplementedException();
        public void SendEmbeddedError(int errorCode, string message, int uiHint, out int result) => throw new NotImplementedException();
        public void SendEmbeddedProgress(int progressPercentage, int overallPercentage, out int result) => throw new NotImplementedException();
        public void SetUpdate(string localSource, string downloadSource, long size, UpdateHashType hashType, byte[] hash, int hashSize) => throw new NotImplementedException();
        public void SetLocalSource(string packageOrContainerId, string payloadId, string path) => throw new NotImplementedException();
        public void SetDownloadSource(string packageOrContainerId, string payloadId, string url, string user, string password) => throw new NotImplementedException();
        public void SetVariableNumeric(string name, long value) => throw new NotImplementedException();
        public void SetVariableVersion(string name, long value) => throw new NotImplementedException();
        public void CloseSplashScreen() => throw new NotImplementedException();
        public int Elevate(IntPtr hwndParent) => throw new NotImplementedException();
    }
}
