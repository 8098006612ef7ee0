/*
 * Tests BootstrapperHandler against the stub engine. Each test builds an engine over a fresh state
 * folder, creates the application through Host and wraps it in a handler. It then alternates a
 * handler call with ProcessRequests, which runs the queued engine work and its callbacks on the
 * test thread until the queue is empty. Outcomes are read from the engine's marker files, its
 * recorded exit code and the handler's events.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Burn;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Setup.Wix.Bootstrapper;
using Xunit;
using ErrorEventArgs = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs;

public class BootstrapperHandlerTests
{
    /// <summary>
    /// Pumping right after Initialize makes the requests it queued run, and their callbacks reach
    /// the handler, before a test subscribes or plans. Callbacks that post further requests are
    /// drained in the same pump, because TryTake keeps taking until nothing waits.
    /// </summary>
    private static BootstrapperHandler Detect(BurnEngine engine, params string[] args)
    {
        var handler = new BootstrapperHandler(Host.Create(engine, args));
        handler.Initialize();
        engine.ProcessRequests();
        return handler;
    }

    private static void Run(BurnEngine engine, BootstrapperHandler handler, LaunchAction action)
    {
        handler.Execute(action);
        engine.ProcessRequests();
    }

    private static void Quit(BurnEngine engine, BootstrapperHandler handler)
    {
        handler.Quit();
        engine.ProcessRequests();
    }

    [Theory]
    [InlineData(unchecked((int)0x80070652), "Another installation is already in progress. Complete that installation before proceeding with this install.")]
    [InlineData(unchecked((int)0x80070643), "Error code 80070643")]
    public void AFailingPackageRaisesFailedAndQuitsWithFailure(int status, string message)
    {
        var engine = Host.NewEngine();
        engine.FailingPackages[Host.Product] = status;
        var handler = Detect(engine);
        var failures = new List<ErrorEventArgs>();
        handler.Failed += (_, e) => failures.Add((ErrorEventArgs)e);

        Run(engine, handler, LaunchAction.Install);
        Quit(engine, handler);

        // Every Failed raised must carry the package's code, but only the last one's message is
        // compared. The second row's code has no mapped text, and the expected text is built from
        // its hexadecimal digits rather than the engine's OnError message.
        Assert.All(failures, failure => Assert.Equal(status, failure.ErrorCode));
        Assert.Equal(message, failures.Last().ErrorMessage);
        // ExecutePackage in the stub returns before writing the marker when the status is
        // negative.
        Assert.False(engine.IsInstalled(Host.Product));
        Assert.Equal(1603, engine.ExitCode);
    }

    [Fact]
    public void AFailedPlanCompletesWithoutApplyAndQuitsWithNotExecuted()
    {
        var engine = Host.NewEngine();
        var handler = Detect(engine);
        var completed = false;
        handler.Complete += (_, _) => completed = true;

        // Layout makes the stub's Plan report E_NOTIMPL, so Apply is never requested and Complete
        // must come from the failed plan alone.
        Run(engine, handler, LaunchAction.Layout);
        Quit(engine, handler);

        Assert.True(completed);
        Assert.False(engine.IsInstalled(Host.Product));
        Assert.Equal(1626, engine.ExitCode);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ARequiredRestartIsOfferedAndOnlyAnAcceptedOneQuitsWith3010(bool accept)
    {
        var engine = Host.NewEngine();
        engine.RestartPackages.Add(Host.Product);
        var handler = Detect(engine, "/quiet");
        var offered = false;
        handler.RestartRequired += (_, e) =>
        {
            offered = true;
            e.Restart = accept;
        };
        // Quitting from Complete queues Quit while Run's pump is still draining, so that same pump
        // records the exit code and no separate Quit call is needed.
        handler.Complete += (_, _) => handler.Quit();

        Run(engine, handler, LaunchAction.Install);

        Assert.True(offered);
        // The stub reports RestartRequired with a successful status for this package, so the offer
        // always comes; only accepting it should turn the exit code into 3010.
        Assert.Equal(accept, engine.ExitCode == 3010);
    }

    [Theory]
    [InlineData(LaunchAction.Install, "PelvazoBI", true)]
    [InlineData(LaunchAction.Uninstall, "PelvazoBI", false)]
    [InlineData(LaunchAction.Install, null, false)]
    [InlineData(LaunchAction.Install, "NotApproved", false)]
    public void TheLaunchTargetIsStartedAfterASuccessfulInstallOnly(LaunchAction action, string launchTarget, bool stops)
    {
        // Uninstall starts with both markers present, so both packages have something to remove.
        var engine = action == LaunchAction.Install ? Host.NewEngine() : Host.NewEngine(Host.Upgrade, Host.Product);
        // Only the id PelvazoBI is approved; NotApproved gets E_NOTFOUND from the stub if it is
        // launched at all. /bin/true exits at once, so the launch only needs a system that has it.
        engine.ApprovedExes["PelvazoBI"] = "/bin/true";
        // The stub's Create turns each name=value argument into an engine variable, which is how
        // the launch target reaches the application.
        var handler = Detect(engine, launchTarget == null ? new string[0] : new[] { "LaunchTargetElevatedId=" + launchTarget });
        var stopped = false;
        handler.Stop += (_, _) => stopped = true;

        Run(engine, handler, action);

        Assert.Equal(action == LaunchAction.Install, engine.IsInstalled(Host.Product));
        Assert.Equal(stops, stopped);
    }

    [Theory]
    [InlineData(false, "https://downloads.invalid/PelvazoBI.msi", true)]
    [InlineData(false, null, false)]
    [InlineData(true, "https://downloads.invalid/PelvazoBI.msi", false)]
    public void ResolveSourceAsksForADownloadOnlyWhenTheLocalSourceIsMissingAndADownloadSourceExists(bool localExists, string downloadSource, bool download)
    {
        var engine = Host.NewEngine();
        // GetTempFileName creates an empty file, so the local source exists unless it is deleted
        // here.
        var localSource = Path.GetTempFileName();
        if (!localExists)
        {
            File.Delete(localSource);
        }

        engine.UnresolvedPayloads[Host.Product] = (localSource, downloadSource);
        var handler = Detect(engine);
        var application = (BootstrapperApplication)engine.Application;
        var answer = Result.None;
        // Subscribed once apply begins, so it reads the handler's answer.
        application.ApplyBegin += (_, _) => application.ResolveSource += (_, e) => answer = e.Result;

        Run(engine, handler, LaunchAction.Install);

        // The stub goes on only for a Download answer with a non-empty download source; in the
        // other two rows the package fails with E_FILENOTFOUND and no marker is written.
        Assert.Equal(download, answer == Result.Download);
        Assert.Equal(download, engine.IsInstalled(Host.Product));
    }

    [Fact]
    public void OnlyExecutedPackagesRaiseExecutePackage()
    {
        var engine = Host.NewEngine(Host.Upgrade);
        var handler = Detect(engine);
        var executed = new List<string>();
        handler.ExecutePackage += (_, e) => executed.Add(e.PackageId);

        Run(engine, handler, LaunchAction.Install);

        // The upgrade marker already exists, so the stub still raises the package's execute begin
        // but with execute false; only the product should reach ExecutePackage.
        Assert.Equal(new[] { Host.Product }, executed);
    }
}
