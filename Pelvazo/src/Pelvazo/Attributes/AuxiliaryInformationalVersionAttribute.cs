using System;

namespace Pelvazo.Attributes
{
    /// <summary>
    /// Only one per assembly and not inherited, as with PublishedByPelvazoAttribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false, Inherited = false)]
    public sealed class AuxiliaryInformationalVersionAttribute : Attribute
    {
        public AuxiliaryInformationalVersionAttribute(string auxiliaryInformationalVersion)
        {
            AuxiliaryInformationalVersion = auxiliaryInformationalVersion;
        }

        /// <summary>
        /// Private setter: set only by the constructor here, so the value stays as passed.
        /// </summary>
        public string AuxiliaryInformationalVersion { get; private set; }
    }
}
