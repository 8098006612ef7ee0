/*
 * Checks the shipped branding values and the WixErrors table, which maps only the codes it names
 * to text and gives null for any other.
 */
using Pelvazo;
using Setup.Wix.Bootstrapper;
using Xunit;

// The tests share static state (PelvazoBootstrapperApplication.Parameters, the default UI culture).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ResourceTests
{
    [Fact]
    public void BrandingConfigurationLoadsTheShippedValues()
    {
        var configuration = BrandingConfiguration.Load();

        Assert.Equal("Pelvazo Business Intelligence", configuration.ApplicationName);
        Assert.Equal("PelvazoBI", configuration.ProductShortName);
        Assert.Equal("#1F4E79", configuration.DefaultDarkBrandColor);
    }

    [Fact]
    public void WixErrorsTranslateTheirCodesAndNoOther()
    {
        Assert.Equal("There is not enough disk space to complete the installation.", WixErrors.GetErrorMessage(WixErrors.ERROR_DISK_FULL));
        Assert.Equal(
            "Another installation is already in progress. Complete that installation before proceeding with this install.",
            WixErrors.GetErrorMessage(WixErrors.ERROR_INSTALL_ALREADY_RUNNING));
        // 1603 has no entry, so the caller has to fall back on the engine's own message.
        Assert.Null(WixErrors.GetErrorMessage(1603));
        // 1605 is an unknown product, not a full disk.
        Assert.Null(WixErrors.GetErrorMessage(1605));
    }
}
