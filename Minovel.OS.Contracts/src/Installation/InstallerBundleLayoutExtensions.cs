/*
 * Lists the relative paths a bundle must hold for a package kind.
 */
namespace Minovel.OS.Contracts.Installation;

public static class InstallerBundleLayoutExtensions
{
    public static IReadOnlyList<string> GetRequiredRelativePaths(
        this InstallerBundleLayout layout,
        InstallerBundlePackageKind packageKind)
    {
        ArgumentNullException.ThrowIfNull(layout);

        // Any kind but Online, even an undefined value, gets a new array: online paths first, then
        // offline-only ones.
        return packageKind switch
        {
            InstallerBundlePackageKind.Online => layout.RequiredOnlineRelativePaths,
            _ => layout.RequiredOnlineRelativePaths
                .Concat(layout.OfflineOnlyRelativePaths)
                .ToArray(),
        };
    }
}
