/*
 * Holds the result of a stored-rights preview for one request, device and company, with optional
 * device details and rows.
 */
using System;
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Users;

public sealed record OsStoredRightsPreviewResult
{
    public Guid RequestId { get; init; }

    public Guid DeviceId { get; init; }

    public Guid CompanyId { get; init; }

    public string ModuleCode { get; init; } = "EVAT";

    public string Status { get; init; } = "ok";

    public string Message { get; init; } = "";

    public DateTimeOffset EvaluatedAtUtc { get; init; }

    public OsStoredRightsPreviewDevice? Device { get; init; }

    /// <summary>
    /// Defaults to an empty array rather than null when left unset.
    /// </summary>
    public IReadOnlyList<OsStoredRightsPreviewRow> Rows { get; init; } = Array.Empty<OsStoredRightsPreviewRow>();
}
