/*
 * Wraps a single path string in its own typed record for installer SQL input.
 */
namespace Minovel.OS.Contracts.Installation;

public sealed record InstallerSqlProtectedInputPath(string Path);
