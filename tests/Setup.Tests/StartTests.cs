/*
 * Runs a whole silent uninstall through the stub's Run under two UI cultures. It checks that the
 * markers are gone, that the language variables follow the culture, and that the static parameters
 * hold the branded values.
 */
using System.Globalization;
using Setup.Wix.Bootstrapper;
using Xunit;

public class StartTests
{
    [Theory]
    [InlineData("de-DE", ":1031.mst")]
    [InlineData("en-US", "")]
    public void SilentUninstallThroughRunRemovesThePackages(string uiCulture, string transformName)
    {
        var engine = Host.NewEngine(Host.Upgrade, Host.Product);

        CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo(uiCulture);
        try
        {
            // The stub parses /uninstall and /quiet into its command and pumps until Quit, so 0 is
            // the code the application quits with.
            Assert.Equal(0, engine.Run("/uninstall", "/quiet"));
        }
        finally
        {
            // The default UI culture is process-wide static state, so it is reset even when Run
            // throws, to keep it from leaking into other tests.
            CultureInfo.DefaultThreadCurrentUICulture = null;
        }

        Assert.False(engine.IsInstalled(Host.Upgrade));
        Assert.False(engine.IsInstalled(Host.Product));
        Assert.Equal(new CultureInfo(uiCulture).LCID.ToString(), engine.Variables["BootstrapperInstallLanguage"]);
        Assert.Equal(transformName, engine.Variables["BootstrapperLanguageTransformName"]);
        var parameters = PelvazoBootstrapperApplication.Parameters;
        Assert.Equal("Pelvazo Business Intelligence", parameters.ProductName);
        Assert.Equal("PelvazoBI", parameters.ProductFileName);
        Assert.Equal("#1F4E79", parameters.FlatButtonPrimaryColorHex);
    }
}
