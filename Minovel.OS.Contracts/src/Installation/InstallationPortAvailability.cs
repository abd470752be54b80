using System;
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Installation;

/// <summary>
/// Запрашивает только факт прослушивания одного TCP-порта без модификации процесса.
/// </summary>
public sealed record InstallationPortAvailabilityRequest(
    InstallationPortPurpose Purpose,
    int Port,
    string BindAddress);

/// <summary>
/// Фиксирует результат проверки вместе с чужими listener-сторонами для advanced диагностики.
/// </summary>
public sealed record InstallationPortAvailabilityResult(
    InstallationPortPurpose Purpose,
    int Port,
    bool IsAvailable,
    IReadOnlyList<string> ActiveListeners)
{
    /// <summary>
    /// Has no listeners, so the result never carries listener strings when the port is free.
    /// </summary>
    public static InstallationPortAvailabilityResult Available(InstallationPortAvailabilityRequest request) =>
        new(request.Purpose, request.Port, IsAvailable: true, Array.Empty<string>());

    /// <summary>
    /// Keeps the listener list so diagnostics can show which foreign processes hold the port.
    /// </summary>
    public static InstallationPortAvailabilityResult InUse(
        InstallationPortAvailabilityRequest request,
        IReadOnlyList<string> activeListeners) =>
        new(request.Purpose, request.Port, IsAvailable: false, activeListeners);
}
