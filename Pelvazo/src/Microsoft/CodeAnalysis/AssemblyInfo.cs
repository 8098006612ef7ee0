using System;
using System.Reflection;
using Pelvazo.Attributes;

namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}

namespace System.Runtime.CompilerServices
{
    [
        AttributeUsage(
            AttributeTargets.Module,
            AllowMultiple = false,
            Inherited = false
        )]
    internal sealed partial class RefSafetyRulesAttribute : Attribute
    {
        public readonly int Version;

        public RefSafetyRulesAttribute(int version) { this.Version = version; }
    }
}
