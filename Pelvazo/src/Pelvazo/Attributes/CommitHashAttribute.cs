/*
 * Defines an assembly-level attribute that records one commit hash string, read back through its
 * get-only property.
 */
using System;

namespace Pelvazo.Attributes
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class CommitHashAttribute : Attribute
    {
        public string CommitHash { get; }

        public CommitHashAttribute(string commitHash)
        {
            CommitHash = commitHash;
        }
    }
}
