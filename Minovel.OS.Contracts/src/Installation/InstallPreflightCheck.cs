/*
 * Holds the outcome of one preflight check, tagged with its port purpose, an optional port, a code
 * and a message. The three factories differ only in the status they set.
 */
namespace Minovel.OS.Contracts.Installation;

public sealed record InstallPreflightCheck
{
    public required InstallationPortPurpose Purpose { get; init; }

    /// <summary>
    /// May be null, because the factories pass through whatever port they are given.
    /// </summary>
    public int? Port { get; init; }

    public required InstallPreflightCheckStatus Status { get; init; }

    /// <summary>
    /// Code and Message are required, so an object initializer must set them and every check
    /// carries both.
    /// </summary>
    public required string Code { get; init; }

    public required string Message { get; init; }

    public static InstallPreflightCheck Passed(
        InstallationPortPurpose purpose,
        int? port,
        string code,
        string message)
    {
        return new InstallPreflightCheck
        {
            Purpose = purpose,
            Port = port,
            Status = InstallPreflightCheckStatus.Passed,
            Code = code,
            Message = message
        };
    }

    public static InstallPreflightCheck Skipped(
        InstallationPortPurpose purpose,
        int? port,
        string code,
        string message)
    {
        return new InstallPreflightCheck
        {
            Purpose = purpose,
            Port = port,
            Status = InstallPreflightCheckStatus.Skipped,
            Code = code,
            Message = message
        };
    }

    /// <summary>
    /// Only a Failed check makes InstallPreflightResult.Succeeded false.
    /// </summary>
    public static InstallPreflightCheck Failed(
        InstallationPortPurpose purpose,
        int? port,
        string code,
        string message)
    {
        return new InstallPreflightCheck
        {
            Purpose = purpose,
            Port = port,
            Status = InstallPreflightCheckStatus.Failed,
            Code = code,
            Message = message
        };
    }
}
