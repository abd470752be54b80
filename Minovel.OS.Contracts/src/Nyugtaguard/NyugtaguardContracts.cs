/*
 * Holds identity strings and capability keys for the Nyugtaguard module, plus its run outcomes and
 * environment choice. Both enums number from 0, so Disabled and Unspecified are their default
 * values.
 */
namespace Minovel.OS.Contracts.Nyugtaguard;

public static class NyugtaguardModule
{
    public const string Id = "Minovel.Nyugtaguard";
    public const string Code = "NYUGTAGUARD";
    public const string DownloadCapability = "nyugtaguard.download";
    public const string RepairCapability = "nyugtaguard.repair-guard";
}

public enum NyugtaguardRunState
{
    Disabled,
    Blocked,
    NoData,
    Saved,
    Partial,
    Failed,
    SavedWithWarnings,
}

public enum NyugtaguardNavEnvironment
{
    Unspecified,
    Test,
    Production,
}
