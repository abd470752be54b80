/*
 * Holds one named MSI property value, public unless flagged otherwise.
 */
namespace Minovel.OS.Contracts.Installation;

public sealed record InstallerMsiProperty(
    string Name,
    string Value,
    bool IsPublic = true);
