/*
 * Record pairing a sample time and a coverage flag with a read-only list of presence entries.
 */
using System;
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Installation;

public sealed record DesktopMaintenancePresenceSnapshot(
    DateTimeOffset SampledUtc,
    bool CoverageUnknown,
    IReadOnlyList<DesktopMaintenancePresence> Instances);
