/*
 * Product naming and button color the setup UI reads, filled from branding configuration.
 */
namespace Setup.Wix.Bootstrapper
{
    public interface IApplicationParameters
    {
        string ProductName { get; }
        
        string ProductFileName { get; }
        
        string FlatButtonPrimaryColorHex { get; set; }
    }
}
