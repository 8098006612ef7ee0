/*
 * Plain settable holder for the product name, product file name and primary button color hex.
 */
namespace Setup.Wix.Bootstrapper
{
    public class ApplicationParameters : IApplicationParameters
    {
        public string ProductName { get; set; }
        public string ProductFileName { get; set; }
        public string FlatButtonPrimaryColorHex { get; set; }
    }
}
