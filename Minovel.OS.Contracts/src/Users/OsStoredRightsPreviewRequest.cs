/*
 * Immutable request to preview stored rights for several users on one device within one company.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Minovel.OS.Contracts.Klienskapu;

namespace Minovel.OS.Contracts.Users;

public sealed record OsStoredRightsPreviewRequest(
    Guid RequestId,
    Guid DeviceId,
    Guid CompanyId,
    IReadOnlyList<Guid> UserIds);
