/*
 * Exposes the build's Git state as compile-time constants, with nested classes for the base
 * version and the semantic version parts. Every value except one boolean is a string. Because they
 * are constants, consumers read them without reflection, and the values are copied into the
 * calling code when it is compiled.
 */
using System;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Provides compile-time access to various project-inherent properties without requiring
/// hardcoding or adding new assembly metadata atts.
/// </summary>
/// <remarks>
/// These properties are available in runtime, but might require reflection to access.
/// </remarks>
internal class ThisAssembly
{
    /// <summary>Access to Git-related constants.</summary>
    [SuppressMessage("Design", "CA1034:Nested types should not be visible", Justification = "Design-time aid")]
    public class Git
    {
        public const bool IsDirty = true;
#pragma warning disable CA1707 // Identifiers should not contain underscores
        /// <summary>
        /// String form of IsDirty, for consumers that need the flag as text.
        /// </summary>
        public const string IsDirtyString = "true";
#pragma warning restore CA1707 // Identifiers should not contain underscores

        public const string Branch = "releases/2026.07";
        public const string FullBranch = "$GitFullBranch$";
        /// <summary>
        /// The branch name with slashes and dots turned into dashes, so releases/2026.07 becomes
        /// releases-2026-07, which is usable in file or package names.
        /// </summary>
        public const string BranchEscaped = "releases-2026-07";
        public const string Commit = "8fd2cd33469";
        public const string Sha = "8fd2cd334694aa752fb8c27ab48d0d1e44516f7d";
        /// <summary>
        /// Equals SemVer.Patch below.
        /// </summary>
        public const string Commits = "313";
        /// <summary>
        /// In git describe form: the base tag, a commit count, then g followed by the short commit.
        /// </summary>
        public const string Tag = "v2026.7-314-g8fd2cd33469";
        public const string BaseTag = "v2026.7";

        /// <summary>Git base version.</summary>
        [SuppressMessage("Design", "CA1034:Nested types should not be visible", Justification = "Design-time aid")]
        [SuppressMessage("Naming", "CA1724:Type names should not match namespaces", Justification = "Deliberately placed in the same file for completeness")]
        public class BaseVersion
        {
            /// <summary>
            /// These match BaseTag v2026.7 split on dots; Patch is 0 because the tag has no third
            /// part.
            /// </summary>
            public const string Major = "2026";
            public const string Minor = "7";
            public const string Patch = "0";
        }
        /// <summary>Git SemVer.</summary>
        [SuppressMessage("Design", "CA1034:Nested types should not be visible", Justification = "Design-time aid")]
        [SuppressMessage("Naming", "CA1724:Type names should not match namespaces", Justification = "Deliberately placed in the same file for completeness")]
        public class SemVer
        {
            /// <summary>
            /// Major and Minor follow the base version, and Patch equals Commits, giving
            /// 2026.7.313, which is the same as AssemblyInfo.Version.
            /// </summary>
            public const string Major = "2026";
            public const string Minor = "7";
            public const string Patch = "313";
            public const string Label = "";
            public const string DashLabel = "";
            public const string Source = "File";
        }
    }
}
