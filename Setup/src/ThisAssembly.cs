/* THIS (.cs) FILE IS GENERATED. DO NOT CHANGE IT.
 * CHANGE THE .tt FILE INSTEAD. */
#pragma warning disable 1591

internal class ThisAssembly
{
	/// <summary>
	/// Git repository metadata.
	/// </summary>
	public class Git
	{
		/// <summary>
		/// Indicates whether the repository had uncommitted changes.
		/// </summary>
		public const bool IsDirty = true;
		
		/// <summary>
		/// String twin of IsDirty, for places that need text rather than a bool. All values in this
		/// class are fixed at generation time, so edits here are overwritten; change the template
		/// instead. Branch, Commit, Sha, Commits and the version parts are expected to agree with
		/// each other, for example Patch "313" matches Commits "313" and Commit is the first eleven
		/// characters of Sha.
		/// </summary>
		public const string IsDirtyString = "true";
		
		/// <summary>
		/// Gets the name of the branch.
		/// </summary>
		public const string Branch = "releases/2026.07";
		
		/// <summary>
		/// Gets the full name of the branch as reported by Git.
		/// </summary>
		public const string FullBranch = "$GitFullBranch$";
		
		/// <summary>
		/// Gets a normalized escaped version of <see cref="Branch"/>.
		/// </summary>
		public const string BranchEscaped = "releases-2026-07";
		
		/// <summary>
		/// Gets the commit hash.
		/// </summary>
		public const string Commit = "8fd2cd33469";
		
		/// <summary>
		/// Gets the full SHA of the commit.
		/// </summary>
		public const string Sha = "8fd2cd334694aa752fb8c27ab48d0d1e44516f7d";
		
		/// <summary>
		/// Gets the height of the commit.
		/// </summary>
		public const string Commits = "313";
		
		/// <summary>
		/// Gets the name of the last semver tag as per <c>git describe</c>.
		/// </summary>
		public const string Tag = "v2026.7-314-g8fd2cd33469";
		
		/// <summary>
		/// Gets the name of the semver from the last base tag as per <c>git describe</c>. May be empty.
		/// </summary>
		public const string BaseTag = "v2026.7";
		
		/// <summary>
		/// Base version information as defined in the .VERSION file.
		/// </summary>
		public class BaseVersion
		{
			/// <summary>
			/// Major version from .VERSION file.
			/// </summary>
			public const string Major = "2026";
			/// <summary>
			/// Minor version from .VERSION file.
			/// </summary>
			public const string Minor = "7";
			/// <summary>
			/// Patch version from .VERSION file.
			/// </summary>
			public const string Patch = "0";
		}
		
		/// <summary>
		/// SemVer information. Typically populated from the build system (if available)
		/// or simply equal to <see cref="BaseVersion"/>, if the build is local.
		/// </summary>
		public class SemVer
		{
			/// <summary>
			/// Major version.
			/// </summary>
			public const string Major = "2026";
			/// <summary>
			/// Minor version.
			/// </summary>
			public const string Minor = "7";
			/// <summary>
			/// Patch version.
			/// </summary>
			public const string Patch = "313";
			/// <summary>
			/// Release label.
			/// </summary>
			public const string Label = "";
			/// <summary>
			/// Release label with leading '-' prefix if not empty.
			/// </summary>
			public const string DashLabel = "";
			/// <summary>
			/// Source of the SemVer.
			/// </summary>
			public const string Source = @"File";
		}
		
	}
}
#pragma warning restore 1591
