/*
 * Immutable snapshot of a company's registration and local maintenance state for one module,
 * filled through init-only properties, with string and display members defaulting to non-null
 * values so readers need no null checks.
 */
using System;
using Minovel.OS.Contracts.Users;

namespace Minovel.OS.Contracts.Company;

public sealed record CompanyRegistrationStatus
{
    public string CompanyId { get; init; } = string.Empty;

    /// <summary>
    /// Stays "EVAT" unless an initializer sets another module code.
    /// </summary>
    public string ModuleCode { get; init; } = "EVAT";

    public RegistrationOrigin Origin { get; init; }

    public LocalMaintenanceState State { get; init; }

    public DateOnly? D2 { get; init; }

    public DateOnly? D3 { get; init; }

    public DateOnly? MaintenanceThrough { get; init; }

    public DateOnly EvaluatedOn { get; init; }

    public bool CanCheckForUpdates { get; init; }

    /// <summary>
    /// Both display members start with all three constructor arguments null.
    /// </summary>
    public RegistrationDisplay GeneralRegistration { get; init; } = new(null, null, null);

    public RegistrationDisplay EffectiveRegistration { get; init; } = new(null, null, null);
}
