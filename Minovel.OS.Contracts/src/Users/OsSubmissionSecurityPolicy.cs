/*
 * Records to query, save and return the setting that submissions need a fresh identity.
 */
using System;

namespace Minovel.OS.Contracts.Users;

public sealed record OsSubmissionSecurityPolicyQuery;

public sealed record OsSubmissionSecurityPolicySaveRequest(
    bool RequireFreshIdentityForSubmission);

/// <summary>
/// Update time and author default to null.
/// </summary>
public sealed record OsSubmissionSecurityPolicy(
    bool RequireFreshIdentityForSubmission,
    DateTimeOffset? UpdatedAtUtc = null,
    string? UpdatedBy = null);
