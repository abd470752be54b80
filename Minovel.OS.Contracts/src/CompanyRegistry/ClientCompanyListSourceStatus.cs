/*
 * Reports whether a client company list source is enabled, when it last received data, and any
 * error.
 */
namespace Minovel.OS.Contracts.CompanyRegistry;

public sealed record ClientCompanyListSourceStatus(bool Enabled, DateTimeOffset? LastReceivedUtc,
    string SourcePrograms, string? LastError = null);
