/*
 * Wraps the WiX bootstrapper engine in a detect, plan, apply sequence and turns its callbacks into
 * simpler events for the UI. Initialize attaches handlers and starts detection, which reports each
 * package's state until Initialized fires. Execute then plans the chosen action, and a successful
 * plan starts apply, which reports progress and executing packages until ApplyComplete. Engine
 * handlers are attached just before each phase and detached when it finishes. One _result field
 * collects the outcome from errors, cancel and apply, and Quit hands it to the engine as the exit
 * code.
 */
using System;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using ActionResult = Microsoft.Deployment.WindowsInstaller.ActionResult;
using ErrorEventArgs = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs;

namespace Setup.Wix.Bootstrapper
{
    public class BootstrapperHandler
    {
        /// <summary>
        /// Engine string variable naming the executable to launch after a successful install;
        /// without it, LaunchApprovedExe does nothing.
        /// </summary>
        private const string LaunchTargetKey = "LaunchTargetElevatedId";

        private readonly BootstrapperApplication _bootstrapper;
        private LaunchAction _action;
        /// <summary>
        /// Stays NotExecuted until a phase reports an outcome, and its integer value becomes the
        /// engine exit code in Quit.
        /// </summary>
        private ActionResult _result = ActionResult.NotExecuted;

        public BootstrapperHandler(BootstrapperApplication bootstrapper)
        {
            _bootstrapper = bootstrapper;
        }

        public event EventHandler Stop;
        public event EventHandler Failed;
        public event EventHandler Complete;
        public event EventHandler Initialized;

        public event EventHandler<PackageStateEventArgs> PackageState;
        public event EventHandler<PackageIdEventArgs> ExecutePackage;
        public event EventHandler<OverallProgressEventArgs> Progress;
        public event EventHandler<RestartRequiredEventArgs> RestartRequired;

        public void Initialize()
        {
            _bootstrapper.Error += OnError;
            _bootstrapper.DetectPackageComplete += OnDetectPackageComplete;
            _bootstrapper.DetectComplete += OnDetectComplete;
            _bootstrapper.ExecutePackageComplete += OnExecutePackageComplete;
            // Handlers are attached before Detect so the first package callbacks reach them;
            // OnDetectComplete detaches the detect-only ones.
            _bootstrapper.Engine.Detect();
        }

        private void OnExecutePackageComplete(object sender, ExecutePackageCompleteEventArgs e)
        {
            // The already-running code is matched by exact value and gets a message from
            // WixErrors. Any other negative status is shown as hex, so -2147024891 becomes Error
            // code 80070005. Non-negative statuses raise nothing.
            switch (e.Status)
            {
                case WixErrors.ERROR_INSTALL_ALREADY_RUNNING:
                    _result = ActionResult.Failure;
                    Failed?.Invoke(this, new ErrorEventArgs(ErrorType.ExePackage, e.PackageId, e.Status, WixErrors.GetErrorMessage(e.Status), 0, new string[] { }, 0));
                    break;

                case < 0:
                    _result = ActionResult.Failure;
                    Failed?.Invoke(this, new ErrorEventArgs(ErrorType.ExePackage, e.PackageId, e.Status, $"Error code {e.Status:X}", 0, new string[] { }, 0));
                    break;
            }
        }

        private void OnError(object sender, ErrorEventArgs e)
        {
            _result = ActionResult.Failure;
            Failed?.Invoke(this, e);
        }

        public void Execute(LaunchAction action)
        {
            _action = action;
            // Attached on each call and removed in OnPlanComplete, so repeated Execute calls do
            // not stack handlers.
            _bootstrapper.PlanComplete += OnPlanComplete;
            _bootstrapper.Engine.Plan(action);
        }

        public void LaunchApprovedExe()
        {
            if (_bootstrapper.Engine.StringVariables.Contains(LaunchTargetKey))
            {
                _bootstrapper.LaunchApprovedExeComplete += OnLaunchApprovedExe;
                _bootstrapper.Engine.LaunchApprovedExe(IntPtr.Zero, _bootstrapper.Engine.StringVariables[LaunchTargetKey], null);
            }
        }

        /// <summary>
        /// Only records UserExit for the exit code and does not stop the engine; a later successful
        /// or failed apply overwrites it.
        /// </summary>
        public void Cancel()
        {
            _result = ActionResult.UserExit;
        }

        public void Quit()
        {
            _bootstrapper.Engine.Quit((int)_result);
        }

        private void OnDetectPackageComplete(object sender, DetectPackageCompleteEventArgs e)
        {
            PackageState?.Invoke(this, new PackageStateEventArgs(e.PackageId, e.State));
        }

        private void OnDetectComplete(object sender, DetectCompleteEventArgs detectCompleteEventArgs)
        {
            _bootstrapper.DetectPackageComplete -= OnDetectPackageComplete;
            _bootstrapper.DetectComplete -= OnDetectComplete;
            Initialized?.Invoke(this, EventArgs.Empty);
        }

        private void OnPlanComplete(object sender, PlanCompleteEventArgs e)
        {
            _bootstrapper.PlanComplete -= OnPlanComplete;
            // A failed plan skips Apply but still raises Complete, so listeners see a completion
            // either way.
            if (e.Status >= 0)
            {
                _bootstrapper.ResolveSource += OnResolveSource;
                _bootstrapper.Progress += OnProgress;
                _bootstrapper.ExecutePackageBegin += OnExecutePackage;
                _bootstrapper.ApplyComplete += OnApplyComplete;

                _bootstrapper.Engine.Apply(IntPtr.Zero);
            }
            else
            {
                _result = ActionResult.NotExecuted;
                Complete?.Invoke(this, EventArgs.Empty);
            }
        }

        private void OnResolveSource(object sender, ResolveSourceEventArgs e)
        {
            // Asks the engine to download only when the local payload is missing and a download
            // source exists; otherwise the engine's own result stands.
            if (!File.Exists(e.LocalSource) && !string.IsNullOrEmpty(e.DownloadSource))
            {
                e.Result = Result.Download;
            }
        }

        private void OnProgress(object sender, ProgressEventArgs e)
        {
            Progress?.Invoke(this, new OverallProgressEventArgs(e.OverallPercentage));
        }

        private void OnExecutePackage(object sender, ExecutePackageBeginEventArgs e)
        {
            if (e.ShouldExecute)
            {
                ExecutePackage?.Invoke(this, new PackageIdEventArgs(e.PackageId));
            }
        }

        private void OnApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            // Detaches the handlers added in OnPlanComplete, plus Error.
            _bootstrapper.ResolveSource -= OnResolveSource;
            _bootstrapper.Progress -= OnProgress;
            _bootstrapper.ExecutePackageBegin -= OnExecutePackage;
            _bootstrapper.ApplyComplete -= OnApplyComplete;
            _bootstrapper.Error -= OnError;

            // Listeners get Restart preset to true and may set it to false to decline. Only if it
            // stays true does the engine quit with the reboot-required code, and this branch
            // leaves _result unchanged.
            if (e.Restart == ApplyRestart.RestartRequired)
            {
                var restartRequiredEventArgs = new RestartRequiredEventArgs { Restart = true };
                RestartRequired?.Invoke(this, restartRequiredEventArgs);
                if (restartRequiredEventArgs.Restart)
                {
                    e.Result = Result.Restart;
                    _bootstrapper.Engine.Quit(WixErrors.ERROR_SUCCESS_REBOOT_REQUIRED);
                }
            }
            else if (e.Status >= 0)
            {
                _result = ActionResult.Success;
                // The launch is tried only after a successful Install action.
                if (_action == LaunchAction.Install)
                {
                    LaunchApprovedExe();
                }
            }
            else
            {
                _result = ActionResult.Failure;
            }

            // Raised in all three branches, including after the restart quit.
            Complete?.Invoke(this, EventArgs.Empty);
        }

        private void OnLaunchApprovedExe(object sender, LaunchApprovedExeCompleteArgs e)
        {
            _bootstrapper.LaunchApprovedExeComplete -= OnLaunchApprovedExe;

            // Stop is raised only when the launch succeeded.
            if (e.Status >= 0)
            {
                Stop?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
