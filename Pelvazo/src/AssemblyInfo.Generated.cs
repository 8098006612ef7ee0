/// <summary>
/// Holds assembly metadata as compile-time constants; the informational version is the numeric
/// version followed by a plus sign and the short commit identifier.
/// </summary>
public class AssemblyInfo
{
    public const string Company = "Pelvazo Technology Pty Ltd";
    public const string Product = "Pelvazo Business Intelligence";
    public const string Copyright = "Copyright © Pelvazo Technology Pty. Ltd. 2016";
    public const string Trademark = "Pelvazo Business Intelligence";
    public const string Version = "2026.7.313";
    public const string InformationalVersion = "2026.7.313+8fd2cd33469";
}
