/*
 * Immutable package id and display name read from bootstrapper data XML. Either may be null.
 */
namespace Setup.Wix.Bootstrapper
{
    public class PackageProperties
    {
        public PackageProperties(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id
        {
            get;
        }

        public string Name
        {
            get;
        }
    }
}
