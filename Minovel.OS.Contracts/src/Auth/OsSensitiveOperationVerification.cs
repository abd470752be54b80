/*
 * Defines the password request for verifying an eVAT submission job and the result of a
 * sensitive-operation check. Succeeded and IsNotRequired compare Status ordinally with "ok" and
 * "not-required", and the default status matches neither.
 */
namespace Minovel.OS.Contracts.Auth;

public sealed record OsEvatSubmissionVerificationRequest(
    string CompanyId,
    Guid SubmissionJobId,
    string Password);

public sealed record OsSensitiveOperationVerificationResult
{
    public string Status { get; init; } = "invalid-credentials";

    public bool Succeeded =>
        string.Equals(Status, "ok", StringComparison.Ordinal);

    public bool IsNotRequired =>
        string.Equals(Status, "not-required", StringComparison.Ordinal);

    public string? ProofToken { get; init; }

    public DateTimeOffset? ExpiresUtc { get; init; }
}
