namespace Minovel.eVAT.Setup.PackageEntry;

/// <summary>Embedded release identity of the lightweight initial Setup package.</summary>
internal static class PackageBuildInfo
{
   /// <summary>
   /// Identity of this setup package build, embedded at build time.
   /// </summary>
   internal static readonly string Kind = "web";
   internal static readonly string Version = "1.0.7.32064";
   internal static readonly string ArchiveSha256 = "3AD2DF5E18C6DDC76408AD99E43C69D3D83DC0807D03CA4844958FC593DF93C5";
}
