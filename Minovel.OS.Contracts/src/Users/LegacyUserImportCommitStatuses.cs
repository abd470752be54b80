/*
 * Holds commit status strings for a legacy user import; each string equals its member name.
 */
namespace Minovel.OS.Contracts.Users;

public static class LegacyUserImportCommitStatuses
{
    public const string Imported = "Imported";
    public const string Merged = "Merged";
    public const string Skipped = "Skipped";
    public const string Failed = "Failed";
}
