using System;
using System.IO;
using Burn;
using Setup.Wix.Bootstrapper;

/// <summary>
/// Burn's part in the tests: the stand-in engine over the sample chain and a fresh state folder,
/// which creates the program through BootstrapperCore.
/// </summary>
internal static class Host
{
    public const string Upgrade = "PelvazoBI.website.upgrade.msi";
    public const string Product = "PelvazoBI.msi";

    public static BurnEngine NewEngine(params string[] installedPackages)
    {
        var stateFolder = Path.Combine(Path.GetTempPath(), "burn-state-" + Guid.NewGuid());
        Directory.CreateDirectory(stateFolder);
        foreach (var packageId in installedPackages)
        {
            File.WriteAllText(Path.Combine(stateFolder, packageId), string.Empty);
        }

        return new BurnEngine(AppDomain.CurrentDomain.BaseDirectory, stateFolder);
    }

    /// <summary>Creates the program as Burn does, without starting its Run.</summary>
    public static PelvazoBootstrapperApplication Create(BurnEngine engine, params string[] args) =>
        (PelvazoBootstrapperApplication)engine.Create(args);
}
