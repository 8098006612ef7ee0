/*
 * Exposes the primary button color parsed from the application parameters' hex string, plus two
 * darker shades that are recomputed through HsvColor on each access.
 */
using System.Windows.Media;

namespace Setup.Wix.Bootstrapper
{
    public static class BrandingTheme
    {
        public static Color FlatButtonPrimaryColorSixPercentDarker => HsvColor.FromRgb(FlatButtonPrimaryColor).Darken(6).ToRgb();

        /// <summary>
        /// For #FF0000 this gives value 0.91, so red 232.
        /// </summary>
        public static Color FlatButtonPrimaryColorNinePercentDarker => HsvColor.FromRgb(FlatButtonPrimaryColor).Darken(9).ToRgb();

        /// <summary>
        /// Static readonly fields run in declaration order, so this field must stay above the hex
        /// and the parsed color.
        /// </summary>
        private static readonly IApplicationParameters ApplicationParameters = PelvazoBootstrapperApplication.Parameters;

        public static readonly string FlatButtonPrimaryColorHex = ApplicationParameters.FlatButtonPrimaryColorHex;

        public static readonly Color FlatButtonPrimaryColor = (Color)ColorConverter.ConvertFromString(FlatButtonPrimaryColorHex);
    }
}
