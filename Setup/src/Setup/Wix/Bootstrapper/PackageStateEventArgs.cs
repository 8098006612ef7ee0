/*
 * Adds a package state to a package id. MainViewModel maps Absent to install and Present to
 * uninstall.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Setup.Wix.Bootstrapper
{
    public class PackageStateEventArgs : PackageIdEventArgs
    {
        public PackageStateEventArgs(string packageId, PackageState state)
            : base(packageId)
        {
            State = state;
        }

        public PackageState State
        {
            get;
        }
    }
}
