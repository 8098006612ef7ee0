using System;

namespace Pelvazo.Attributes
{
    /// <summary>
    /// Can be used to mark an assembly as being published by Pelvazo.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false, Inherited = false)]
    public sealed class PublishedByPelvazoAttribute : Attribute
    {
    }
}
