/*
 * Carries a package id, which MainViewModel looks up among its packages to show progress text.
 */
using System;

namespace Setup.Wix.Bootstrapper
{
    public class PackageIdEventArgs : EventArgs
    {
        public PackageIdEventArgs(string packageId)
        {
            PackageId = packageId;
        }

        public string PackageId
        {
            get;
        }
    }
}
