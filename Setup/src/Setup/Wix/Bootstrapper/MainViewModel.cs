/*
 * View model that binds the setup window to a BootstrapperHandler's events. The constructor
 * indexes packages by Id, subscribes its handlers, and only then calls Initialize, so no early
 * event is missed. The state reported for the last package picks the action: install if absent,
 * uninstall if present. Initialized enables that action, Execute starts it, ExecutePackage and
 * Progress update the text and bar, and Complete or Failed end the run by detaching handlers and
 * disabling actions. Most auto-properties raise no notification on their own, so each method that
 * changes them raises PropertyChanged by hand.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Setup.Wix.Bootstrapper.Localization;
using Setup.Common;
using LaunchAction = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction;
using PackageState = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PackageState;

namespace Setup.Wix.Bootstrapper
{
    public class MainViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Keyed by package Id. OnPackageState treats the last key in enumeration as the package
        /// whose state decides the action.
        /// </summary>
        private readonly IDictionary<string, PackageProperties> _packages;
        private readonly BootstrapperHandler _bootstrapper;
        private readonly Action _close;
        private readonly IApplicationParameters _parameters;
        /// <summary>
        /// Set only in OnPackageState. HasAction, ActionText, IsInstalled, ProgressMessage and the
        /// completion texts all derive from it.
        /// </summary>
        private LaunchAction _launchAction;
        private string _errorMessage;

        public MainViewModel(BootstrapperHandler bootstrapper, IEnumerable<PackageProperties> packages, Action close, IApplicationParameters parameters)
        {
            // ToDictionary throws on a duplicate or null Id.
            _packages = packages.ToDictionary(p => p.Id);
            _bootstrapper = bootstrapper;
            _close = close;
            _parameters = parameters;

            _bootstrapper.PackageState += OnPackageState;
            _bootstrapper.Initialized += OnInitialized;
            _bootstrapper.ExecutePackage += OnExecutePackage;
            _bootstrapper.Progress += OnProgress;
            _bootstrapper.Complete += OnComplete;
            _bootstrapper.Failed += OnFailed;
            _bootstrapper.Stop += OnStop;
            _bootstrapper.RestartRequired += OnRestartRequired;

            // Called after every subscription so the handlers catch events raised during
            // initialization.
            _bootstrapper.Initialize();
        }

        private static void OnRestartRequired(object sender, RestartRequiredEventArgs e)
        {
            // DefaultDesktopOnly shows the box on the default desktop, even without an owner
            // window.
            var result = MessageBox.Show(
                SetupTranslations.Message_RestartRequired,
                SetupTranslations.Label_RestartRequired,
                MessageBoxButton.YesNo,
                MessageBoxImage.Question,
                MessageBoxResult.None,
                MessageBoxOptions.DefaultDesktopOnly
            );

            // Only a Yes answer requests the restart. Closing the box or answering No leaves
            // Restart false.
            e.Restart = result == MessageBoxResult.Yes;
        }

        public string ProductName
        {
            get
            {
                return _parameters.ProductName;
            }
        }

        public string WindowTitle
        {
            get
            {
                // A product named "Acme" gives "Acme Setup". The suffix is not localized.
                return ProductName + " Setup";
            }
        }

        /// <summary>
        /// A plain auto-property: Execute and Complete raise its change notifications, along with
        /// those of the properties derived from it.
        /// </summary>
        public bool IsExecuting
        {
            get;
            set;
        }

        public bool IsNotExecuting
        {
            get
            {
                return !IsExecuting;
            }
        }

        public string? ProgressText
        {
            get;
            set;
        }

        public int ProgressValue
        {
            get;
            set;
        }

        public string? ErrorMessage
        {
            get
            {
                return _errorMessage;
            }

            set
            {
                _errorMessage = value;
                OnPropertyChanged("ErrorMessage");
                // HasErrorMessage is derived from ErrorMessage, so it is notified here too.
                // Otherwise an error view bound to it would not update.
                OnPropertyChanged("HasErrorMessage");
            }
        }

        public bool HasErrorMessage
        {
            get
            {
                return !string.IsNullOrEmpty(ErrorMessage);
            }
        }

        public bool HasAction
        {
            get
            {
                return _launchAction != LaunchAction.Unknown;
            }
        }

        public bool CanExecute
        {
            get;
            set;
        }

        public ICommand ActionCommand
        {
            get
            {
                // Each read builds a new command object around Execute.
                return new DelegateCommand(Execute);
            }
        }

        public string ActionText
        {
            get
            {
                return GetLaunchActionText(_launchAction);
            }
        }

        public bool IsInstalled
        {
            get
            {
                // True when the last package is present, because GetLaunchAction maps Present to
                // Uninstall.
                return _launchAction == LaunchAction.Uninstall;
            }
        }

        public bool CanConfigure
        {
            get
            {
                return IsInstalled && CanExecute;
            }
        }

        public ICommand ConfigureCommand
        {
            get
            {
                return new DelegateCommand(Configure);
            }
        }

        public bool CanClose
        {
            get
            {
                return IsNotExecuting;
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                return new DelegateCommand(CancelAndClose);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OnPackageState(object sender, PackageStateEventArgs e)
        {
            // Only the last package's state counts. With packages [a, b], a state for a is
            // ignored, and b reported Absent sets Install.
            if (_packages.Keys.LastOrDefault() == e.PackageId)
            {
                _launchAction = GetLaunchAction(e.State);
            }
        }

        private static LaunchAction GetLaunchAction(PackageState state)
        {
            // Any other state, such as Cached, gives Unknown. HasAction then becomes false, and
            // ActionText shows the enum name.
            return state == PackageState.Absent
                       ? LaunchAction.Install
                       : state == PackageState.Present
                           ? LaunchAction.Uninstall
                           : LaunchAction.Unknown;
        }

        private static string? GetLaunchActionText(LaunchAction launchAction)
        {
            switch (launchAction)
            {
                case LaunchAction.Uninstall: return SetupTranslations.Label_Uninstall;
                case LaunchAction.Install: return SetupTranslations.Label_Install;
                // The fallback returns the raw enum name, for example "Unknown", which is not
                // translated.
                default: return launchAction.ToString();
            }
        }

        /// <summary>
        /// By now OnPackageState has set _launchAction, so the action-related properties are
        /// re-announced once and the action becomes available.
        /// </summary>
        private void OnInitialized(object sender, EventArgs e)
        {
            CanExecute = true;

            OnPropertyChanged("ActionText");
            OnPropertyChanged(nameof(HasAction));
            OnPropertyChanged(nameof(IsInstalled));
            OnPropertyChanged("CanExecute");
            OnPropertyChanged(nameof(CanConfigure));
            OnPropertyChanged("CanClose");
        }

        private void OnExecutePackage(object sender, PackageIdEventArgs e)
        {
            // Ids not in the dictionary are ignored. The ContainsKey check comes before the
            // indexer, which would otherwise throw.
            if (_packages.ContainsKey(e.PackageId) && ShouldDisplayPackage(_packages[e.PackageId]))
            {
                ProgressText = ProgressMessage(_packages[e.PackageId].Name);
                OnPropertyChanged("ProgressText");
            }
        }

        private bool ShouldDisplayPackage(PackageProperties packageProperties)
        {
            // With ProductFileName "acme", the package with Id "acme.website.upgrade.msi" is
            // hidden, and the previous progress text stays on screen while it runs.
            return packageProperties.Id != _parameters.ProductFileName + ".website.upgrade.msi";
        }

        private string ProgressMessage(string name)
        {
            switch (_launchAction)
            {
                case LaunchAction.Uninstall: return string.Format(SetupTranslations.Label_Uninstalling, name);
                case LaunchAction.Install: return string.Format(SetupTranslations.Label_Installing, name);
                // With no known action, the progress text becomes empty.
                default: return string.Empty;
            }
        }

        private string? CompletionMessage
        {
            get
            {
                switch (_launchAction)
                {
                    case LaunchAction.Uninstall: return SetupTranslations.Label_UninstallationComplete;
                    case LaunchAction.Install: return SetupTranslations.Label_InstallationComplete;
                    default: return string.Empty;
                }
            }
        }

        private string FailureMessage
        {
            get
            {
                switch (_launchAction)
                {
                    case LaunchAction.Uninstall: return SetupTranslations.Label_UninstallationFailed;
                    case LaunchAction.Install: return SetupTranslations.Label_InstallationFailed;
                    default: return string.Empty;
                }
            }
        }

        private void OnProgress(object sender, OverallProgressEventArgs e)
        {
            ProgressValue = e.Progress;
            OnPropertyChanged("ProgressValue");
        }

        private void OnComplete(object sender, EventArgs e)
        {
            Complete(CompletionMessage);
        }

        private void OnFailed(object sender, EventArgs e)
        {
            // Assumes the handler raises Failed with ErrorEventArgs. Any other argument type makes
            // this cast throw InvalidCastException.
            var args = (ErrorEventArgs)e;

            // A custom translated message wins. Codes WixErrors doesn't map fall back to the
            // engine's own message.
            ErrorMessage = WixErrors.GetErrorMessage(args.ErrorCode) ?? args.ErrorMessage;

            Complete(FailureMessage);
        }

        /// <summary>
        /// Shared end of a run, reached from both success and failure. Any ErrorMessage set before
        /// it stays visible.
        /// </summary>
        private void Complete(string? message)
        {
            ProgressText = message;
            OnPropertyChanged("ProgressText");

            // Stop stays subscribed so OnStop can still close the window after the run ends. Close
            // removes it.
            _bootstrapper.Initialized -= OnInitialized;
            _bootstrapper.PackageState -= OnPackageState;
            _bootstrapper.ExecutePackage -= OnExecutePackage;
            _bootstrapper.Progress -= OnProgress;
            _bootstrapper.Complete -= OnComplete;
            _bootstrapper.Failed -= OnFailed;
            _bootstrapper.RestartRequired -= OnRestartRequired;

            // After completion neither the action nor Configure can be started again, but Close
            // becomes allowed.
            CanExecute = false;
            IsExecuting = false;

            OnPropertyChanged("IsExecuting");
            OnPropertyChanged(nameof(IsNotExecuting));
            OnPropertyChanged(nameof(CanExecute));
            OnPropertyChanged(nameof(CanConfigure));
            OnPropertyChanged(nameof(CanClose));
        }

        private void OnStop(object sender, EventArgs eventArgs)
        {
            Close();
        }

        private void Close()
        {
            // Unlike Complete, this also removes the Stop handler, so every subscription made in
            // the constructor is released before the window-closing delegate runs.
            _bootstrapper.Initialized -= OnInitialized;
            _bootstrapper.PackageState -= OnPackageState;
            _bootstrapper.ExecutePackage -= OnExecutePackage;
            _bootstrapper.Progress -= OnProgress;
            _bootstrapper.Complete -= OnComplete;
            _bootstrapper.Failed -= OnFailed;
            _bootstrapper.Stop -= OnStop;
            _bootstrapper.RestartRequired -= OnRestartRequired;

            _close();
        }

        /// <summary>
        /// Disables the action and Close before calling the engine, so the button cannot start a
        /// second run while one executes.
        /// </summary>
        private void Execute()
        {
            CanExecute = false;
            IsExecuting = true;
            // Clearing to an empty string makes HasErrorMessage false, hiding any error from a
            // previous attempt.
            ErrorMessage = "";

            OnPropertyChanged("IsExecuting");
            OnPropertyChanged(nameof(IsNotExecuting));
            OnPropertyChanged(nameof(CanExecute));
            OnPropertyChanged(nameof(CanConfigure));
            OnPropertyChanged(nameof(CanClose));

            // The first progress line names the product. OnExecutePackage then replaces it with
            // each displayed package's name.
            ProgressText = ProgressMessage(_parameters.ProductName);

            OnPropertyChanged("ProgressText");

            _bootstrapper.Execute(_launchAction);
        }

        private void Configure()
        {
            // Cancel comes first, then the engine is asked to launch its approved executable.
            _bootstrapper.Cancel();
            _bootstrapper.LaunchApprovedExe();
        }

        private void CancelAndClose()
        {
            // The window closes right after Cancel, without waiting for any Complete or Failed
            // event.
            _bootstrapper.Cancel();
            Close();
        }
    }
}
