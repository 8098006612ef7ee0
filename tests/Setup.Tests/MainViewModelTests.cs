/*
 * Tests MainViewModel built as the window builds it, over a handler, the application's package
 * properties and its parameters, with the stub engine's queued requests pumped by hand. Property
 * changes to the progress text and value are recorded in order, so a test can compare the whole
 * sequence after one pump. The close callback sets a flag and then calls _closeWindow, which quits
 * through the handler, so a test can tell whether the view model asked to close and still see the
 * exit code.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Burn;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Setup.Wix.Bootstrapper;
using Xunit;

public class MainViewModelTests
{
    private const string LaunchTarget = "LaunchTargetElevatedId=PelvazoBI";
    /// <summary>
    /// xUnit creates a new instance of the class for each test, so these lists and flags start
    /// empty in every test.
    /// </summary>
    private readonly List<string> _progressTexts = new List<string>();
    private readonly List<int> _progressValues = new List<int>();
    private Action _closeWindow;
    private bool _closed;

    /// <summary>
    /// Creates the view model as MainView does, with the program's packages and parameters; closing
    /// does what MainView's Closed does with the handler.
    /// </summary>
    private MainViewModel Open(BurnEngine engine, bool detect = true, params string[] args)
    {
        var application = Host.Create(engine, args);
        var handler = new BootstrapperHandler(application);
        // GetPackagesProperties is an instance method and ReadApplicationParameters a static one,
        // which is why the second is invoked with a null target.
        var packages = (IEnumerable<PackageProperties>)Invoke(application, "GetPackagesProperties");
        var parameters = (IApplicationParameters)Invoke(null, "ReadApplicationParameters");
        _closeWindow = handler.Quit;
        var viewModel = new MainViewModel(handler, packages, () =>
        {
            _closed = true;
            _closeWindow();
        }, parameters);
        viewModel.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(MainViewModel.ProgressText)) _progressTexts.Add(viewModel.ProgressText);
            if (e.PropertyName == nameof(MainViewModel.ProgressValue)) _progressValues.Add(viewModel.ProgressValue);
        };
        if (detect)
        {
            engine.ProcessRequests();
        }

        return viewModel;
    }

    /// <summary>
    /// The flags take both instance and static non-public methods. A renamed method makes GetMethod
    /// return null and the Invoke throw.
    /// </summary>
    private static object Invoke(object target, string method) =>
        typeof(PelvazoBootstrapperApplication)
            .GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
            .Invoke(target, null);

    [Fact]
    public void InstallShowsTheProductThenEachExecutedPackageAndLaunchesTheProgram()
    {
        var engine = Host.NewEngine();
        engine.ApprovedExes["PelvazoBI"] = "/bin/true";
        var viewModel = Open(engine, args: LaunchTarget);

        Assert.Equal("Pelvazo Business Intelligence Setup", viewModel.WindowTitle);
        Assert.Equal("Pelvazo Business Intelligence", viewModel.ProductName);
        Assert.Equal("Install", viewModel.ActionText);
        Assert.True(viewModel.HasAction);
        Assert.False(viewModel.IsInstalled);

        // Plan and Apply are only queued at this point, so the view model is already executing and
        // not closable before the pump.
        viewModel.ActionCommand.Execute(null);
        Assert.True(viewModel.IsExecuting);
        Assert.False(viewModel.CanClose);
        engine.ProcessRequests();

        Assert.Equal(
            new[] { "Installing Pelvazo Business Intelligence...", "Installing Pelvazo Business Intelligence Server...", "Installation complete" },
            _progressTexts);
        // The stub reports done × 100 / package count after each executed package. Neither package
        // is installed, so both run: 1 × 100 / 2 = 50, then 2 × 100 / 2 = 100.
        Assert.Equal(new[] { 50, 100 }, _progressValues);
        Assert.True(viewModel.CanClose);
        Assert.True(engine.IsInstalled(Host.Upgrade));
        Assert.True(engine.IsInstalled(Host.Product));
        // _closed is only set through the close callback, so this shows the view model closed the
        // window after the launch. The exit code then comes from the Quit that callback queued.
        Assert.True(_closed);
        Assert.Equal(0, engine.ExitCode);
    }

    [Fact]
    public void UninstallOffersConfigureAndEndsWithTheUninstallationTextWithoutLaunching()
    {
        var engine = Host.NewEngine(Host.Upgrade, Host.Product);
        engine.ApprovedExes["PelvazoBI"] = "/bin/true";
        var viewModel = Open(engine, args: LaunchTarget);

        Assert.Equal("Uninstall", viewModel.ActionText);
        Assert.True(viewModel.IsInstalled);
        Assert.True(viewModel.CanConfigure);

        viewModel.ActionCommand.Execute(null);
        engine.ProcessRequests();

        Assert.Equal(
            new[] { "Uninstalling Pelvazo Business Intelligence...", "Uninstalling Pelvazo Business Intelligence Server...", "Uninstallation complete" },
            _progressTexts);
        Assert.False(engine.IsInstalled(Host.Upgrade));
        Assert.False(engine.IsInstalled(Host.Product));
        // Without a launch after uninstalling, the view model does not close the window.
        Assert.False(_closed);
    }

    [Theory]
    [InlineData(unchecked((int)0x80070652), "Another installation is already in progress. Complete that installation before proceeding with this install.")]
    [InlineData(WixErrors.ERROR_DISK_FULL, "There is not enough disk space to complete the installation.")]
    [InlineData(unchecked((int)0x80070643), null)]
    public void AFailingPackageShowsTheErrorAndTheFailureText(int status, string message)
    {
        var engine = Host.NewEngine();
        engine.FailingPackages[Host.Product] = status;
        var viewModel = Open(engine);
        var engineMessage = string.Empty;
        ((BootstrapperApplication)engine.Application).Error += (_, e) => engineMessage = e.ErrorMessage;

        viewModel.ActionCommand.Execute(null);
        engine.ProcessRequests();

        // A code that WixErrors maps gets its text, any other the engine's message.
        Assert.Equal(message ?? engineMessage, viewModel.ErrorMessage);
        Assert.True(viewModel.HasErrorMessage);
        Assert.Equal("Installation failed", viewModel.ProgressText);
        Assert.True(viewModel.CanClose);

        // The window closed: MainView quits with the recorded result.
        _closeWindow();
        engine.ProcessRequests();
        // The pump runs the Quit that handler.Quit queued, which records 1603 for the failed
        // install; _closed stays false since the callback was bypassed.
        Assert.Equal(1603, engine.ExitCode);
    }

    [Fact]
    public void ConfigureLaunchesTheApprovedExeAndClosesOnceItStarted()
    {
        var engine = Host.NewEngine(Host.Upgrade, Host.Product);
        engine.ApprovedExes["PelvazoBI"] = "/bin/true";
        var viewModel = Open(engine, args: LaunchTarget);

        viewModel.ConfigureCommand.Execute(null);
        // LaunchApprovedExe is only queued until the pump, so nothing has closed yet.
        Assert.False(_closed);
        engine.ProcessRequests();

        Assert.True(_closed);
        Assert.Equal(1602, engine.ExitCode);
        // Configure launches and closes without executing anything, so the product's marker
        // remains.
        Assert.True(engine.IsInstalled(Host.Product));
    }

    [Fact]
    public void CloseBeforeRunningClosesAndQuitsWithUserExit()
    {
        var engine = Host.NewEngine();
        var viewModel = Open(engine);

        viewModel.CloseCommand.Execute(null);
        engine.ProcessRequests();

        Assert.True(_closed);
        Assert.Equal(1602, engine.ExitCode);
        Assert.False(engine.IsInstalled(Host.Product));
    }

    [Fact]
    public void AStateOtherThanAbsentOrPresentLeavesNoAction()
    {
        var engine = Host.NewEngine();
        // Detection is left unpumped so the engine's callbacks can be called directly with a state
        // the stub itself never reports.
        var viewModel = Open(engine, detect: false);
        var application = engine.Application;

        // The engine's part: the last package is detected as obsolete.
        application.OnDetectPackageComplete(Host.Product, 0, PackageState.Obsolete);
        application.OnDetectComplete(0);

        Assert.False(viewModel.HasAction);
        Assert.False(viewModel.IsInstalled);
    }
}
