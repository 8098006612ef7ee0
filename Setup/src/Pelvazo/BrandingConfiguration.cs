/*
 * Reads branding settings from a JSON resource embedded in this assembly and deserializes them
 * into one object of string and boolean properties. Load builds the resource name from a root
 * namespace, which defaults to the assembly's simple name, and throws if no such resource exists.
 * The setup bootstrapper calls Load to get its product name, short name and button color.
 * Properties absent from the JSON keep their initial values: empty strings, and false for the
 * flag.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace Pelvazo;

public class BrandingConfiguration
{
    public static BrandingConfiguration Load(string? rootNamespace = null)
    {
        var assembly = typeof(BrandingConfiguration).Assembly;
        // With no argument and an assembly named "Acme", the name built below is
        // "Acme.BrandingConfiguration.json", so the resource must have been embedded under exactly
        // that name.
        rootNamespace ??= assembly.GetName().Name;
        var resourceName = rootNamespace + ".BrandingConfiguration.json";

        using var stream = assembly.GetManifestResourceStream(resourceName) 
            ?? throw new Exception("Missing embedded resource: " + resourceName);

        using var reader = new StreamReader(stream);
        var content = reader.ReadToEnd();

        return JsonConvert.DeserializeObject<BrandingConfiguration>(content)!;
    }

    public bool UsePelvazoBrandedDataSources { get; set; }
    public string ApplicationName { get; set; } = string.Empty;
    public string ProductShortName { get; set; } = string.Empty;
    public string AdminToolName { get; set; } = string.Empty;
    public string AdminToolTitle { get; set; } = string.Empty;
    public string DefaultWebsiteName { get; set; } = string.Empty;
    public string BrandId { get; set; } = string.Empty;
    public string DefaultDarkBrandColor { get; set; } = string.Empty;
    public string DefaultLightHighlightColor { get; set; } = string.Empty;
    public string DefaultDarkHighlightColor { get; set; } = string.Empty;
    public string HeaderBackgroundColorHex { get; set; } = string.Empty;
    public string HelpBaseUrl { get; set; } = string.Empty;
    public string KnowledgeBaseUrl { get; set; } = string.Empty;
    public string DataGatewayPackageId { get; set; } = string.Empty;
    public string DefaultImagePackage { get; set; } = string.Empty;
    public string EmailTemplate { get; set; } = string.Empty;
}
