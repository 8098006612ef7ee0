/*
 * Supplies setup with a fixed list of culture names.
 */
namespace Setup.Common
{
    public static class Localization
    {
        /// <summary>
        /// Each read builds a new array, so callers may alter it without affecting later reads.
        /// </summary>
        public static string[] SupportedForeignCultureNames => new string[]
        {
            "es-ES",
            "fr-FR",
            "nl-NL",
            "da-DK",
            "de-DE",
            "tr-TR",
            "pt-PT",
        };
    }
}
