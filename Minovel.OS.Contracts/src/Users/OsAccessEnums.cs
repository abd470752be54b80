/*
 * Defines the types and keys for OS access decisions: save failure details, access channel, access
 * sources, registration origin and evidence, the stored-rights preview gate, function overrides
 * and access reasons. None of the enums has a JSON converter attribute or explicit numbers. Each
 * member's number is therefore its position from 0, and the first member is the type's default
 * value.
 */
namespace Minovel.OS.Contracts.Users;

public interface IOsUserSaveFailureDetails
{
    int HttpStatusCode { get; }

    string IssueCode { get; }

    string CorrelationId { get; }
}

public enum OsAccessChannel
{
    Desktop,
}

public static class OsAccessSources
{
    public const string Os = "OS";
    public const string Evat = "EVAT";
}

public enum RegistrationOrigin
{
    None,
    General,
    Company,
}

public enum RegistrationEvidenceState
{
    Unverified,
    Verified,
    Missing,
    Unavailable,
    Invalid,
    None,
}

public enum OsStoredRightsPreviewGate
{
    Unknown,
    Denied,
    Permissible,
}

public enum OsFunctionOverride
{
    Inherit,
    Allow,
    Deny,
}

/// <summary>
/// Allowed is 0 and so the default value; each later member is a distinct reason code, ending with
/// AccessStoreUnavailable.
/// </summary>
public enum OsAccessReason
{
    Allowed,
    AuthenticationRequired,
    UserInactive,
    CompanyNotAssigned,
    CompanyAccessExpired,
    ModuleNotAssigned,
    ModuleAccessExpired,
    RegistrationMissing,
    RegistrationUnverified,
    RegistrationUnavailable,
    RegistrationInvalid,
    RegistrationScopeMismatch,
    RegistrationEvidenceExpired,
    RegistrationUseExpired,
    RegistrationCapabilityDenied,
    FunctionDenied,
    UnknownFunction,
    ChannelDenied,
    UserVerificationRequired,
    AccessStoreUnavailable,
}
