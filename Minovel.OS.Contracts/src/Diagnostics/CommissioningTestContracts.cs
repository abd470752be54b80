/*
 * Defines status and milestone enums for commissioning tests, plus package identifiers. Each
 * milestone member has a package id constant with the same name. The post-installation id uses the
 * os. prefix and the other two use evat.
 */
namespace Minovel.OS.Contracts.Diagnostics;

public enum CommissioningTestStatus
{
    NotRun,
    Running,
    Passed,
    Warning,
    Failed,
    Skipped
}

public enum CommissioningTestMilestone
{
    PostInstallation,
    BeforeFirstDeclaration,
    AfterFirstDeclaration
}

public static class CommissioningTestPackageIds
{
    public const string PostInstallation = "os.post-installation";
    public const string BeforeFirstDeclaration = "evat.before-first-declaration";
    public const string AfterFirstDeclaration = "evat.after-first-declaration";
}

public static class DiagnosticCapturePackageIds
{
    public const string GeneralLogging = "os.general-logging";
}
