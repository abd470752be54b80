/*
 * Holds operation names built with nameof, so each string equals its member name and renaming a
 * member changes the value. Also defines a two-value reply status.
 */
namespace Minovel.OS.Contracts.Modules;

public static class ModuleOperations
{
    public const string PingHealth = nameof(PingHealth);
    public const string GetModuleSummary = nameof(GetModuleSummary);
    public const string ValidateSamplePayload = nameof(ValidateSamplePayload);
}

public enum ModuleReplyStatus
{
    Succeeded = 0,
    Failed = 1
}
