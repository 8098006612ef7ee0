/*
 * Managed bootstrapper entry point. Run refuses operating systems older than 6.2 and passes the UI
 * culture to the engine as variables. It loads branding values into the static Parameters, then
 * either runs a silent uninstall or shows the main window. Dispatcher.Run then pumps messages
 * until something shuts the dispatcher down. The package list comes from
 * BootstrapperApplicationData.xml beside the assembly, in document order, which decides the
 * package MainViewModel treats as last.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Setup.Wix.Bootstrapper.Localization;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;
using Setup.Common;
using Pelvazo;

namespace Setup.Wix.Bootstrapper
{
    public class PelvazoBootstrapperApplication : BootstrapperApplication
    {
        protected override void Run()
        {
            // For example, version 6.1 is refused: the message box shows and the process exits
            // with -1.
            if (!IsOperatingSystemVersionSupported())
            {
                RefuseUnsupportedOperatingSystem();
            }

            Engine.Log(LogLevel.Verbose, "Opening PelvazoBootstrapperApplication");

            var currentUICulture = CultureInfo.CurrentUICulture;
            // Stored as the decimal LCID, for example "1033" for en-US.
            Engine.StringVariables["BootstrapperInstallLanguage"] = currentUICulture.LCID.ToString();
            // Empty for cultures not in the supported list. A supported culture with LCID 1031
            // gives ":1031.mst".
            Engine.StringVariables["BootstrapperLanguageTransformName"] = LanguageTransformName(currentUICulture);

            // Must be set before CreateView, which hands Parameters to MainView.
            Parameters = ReadApplicationParameters();

            var bootstrapper = new BootstrapperHandler(this);

            // The UI-less uninstall path: Initialized starts the uninstall directly, and Complete
            // quits the engine and shuts down the dispatcher, which ends Dispatcher.Run below.
            if (Command.Display != Display.Full && Command.Action == LaunchAction.Uninstall)
            {
                bootstrapper.Initialized += (_, _) => bootstrapper.Execute(LaunchAction.Uninstall);
                bootstrapper.Complete += (_, _) =>
                {
                    bootstrapper.Quit();
                    Dispatcher.CurrentDispatcher.InvokeShutdown();
                };
                bootstrapper.Initialize();
            }
            else
            {
                ShowView(bootstrapper);
            }

            // Blocks until the current dispatcher is shut down.
            Dispatcher.Run();
        }

        // The message box and the window stand in methods of their own, so that Run itself uses no
        // WPF type: a runtime without WPF (Mono) can still run the silent uninstall.
        private static void RefuseUnsupportedOperatingSystem()
        {
            MessageBox.Show(
                SetupTranslations.Message_UnsupportedOperatingSystem,
                SetupTranslations.Label_UnsupportedOperatingSystem,
                MessageBoxButton.OK, MessageBoxImage.Error);
            Environment.Exit(-1);
        }

        private void ShowView(BootstrapperHandler bootstrapper)
        {
            var mainWindow = CreateView(bootstrapper);
            mainWindow.Show();
        }

        private static bool IsOperatingSystemVersionSupported()
        {
            return Environment.OSVersion.Version >= new Version("6.2");
        }

        private static string LanguageTransformName(CultureInfo uiCulture)
        {
            return
                !Setup.Common.Localization.SupportedForeignCultureNames.Contains(uiCulture.Name) ?
                string.Empty :
                string.Format(@":{0}.mst", uiCulture.LCID);
        }

        private static IApplicationParameters ReadApplicationParameters()
        {
            var configuration = BrandingConfiguration.Load();
            return new ApplicationParameters
            {
                ProductName = configuration.ApplicationName,
                ProductFileName = configuration.ProductShortName,
                FlatButtonPrimaryColorHex = configuration.DefaultDarkBrandColor
            };
        }

        /// <summary>
        /// Static so other classes can read it. It is null until Run has read the branding
        /// configuration.
        /// </summary>
        public static IApplicationParameters Parameters { get; private set; }

        private MainView CreateView(BootstrapperHandler bootstrapper)
        {
            return new MainView(bootstrapper, GetPackagesProperties(), Parameters);
        }

        private IEnumerable<PackageProperties> GetPackagesProperties()
        {
            var ns = XNamespace.Get("http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData");

            // Each WixPackageProperties element in the bootstrapper data namespace becomes one
            // PackageProperties. ToList materializes them once, in document order.
            return XDocument.Load(Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), "BootstrapperApplicationData.xml"))
                            .Descendants(ns + "WixPackageProperties")
                            .Select(CreatePackageProperties)
                            .ToList();
        }

        private PackageProperties CreatePackageProperties(XElement packageElement)
        {
            // A missing attribute yields null. A null Package value later makes MainViewModel's
            // ToDictionary throw.
            var id = packageElement.Attribute("Package")?.Value;
            var displayName = packageElement.Attribute("DisplayName")?.Value;

            return new PackageProperties(id, displayName);
        }
    }
}
