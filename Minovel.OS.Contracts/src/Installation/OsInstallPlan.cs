namespace Minovel.OS.Contracts.Installation;

/// <summary>
/// Plan for Minovel.OS itself: placement role, service mode, endpoint, and port.
/// </summary>
public sealed record OsInstallPlan
{
    /// <summary>
    /// One of OsServerPlacement.LocalStation / OsServerPlacement.RemoteServer.
    /// </summary>
    public string OsServerPlacement { get; init; } = string.Empty;

    /// <summary>
    /// One of OsServiceMode.Console / OsServiceMode.Service.
    /// </summary>
    public string ServiceMode { get; init; } = string.Empty;

    /// <summary>
    /// HTTP endpoint for the OS runtime in local development mode (e.g.
    /// "http://127.0.0.1:59317/"). Empty when supervise defers HTTP setup.
    /// </summary>
    public string Endpoint { get; init; } = string.Empty;

    /// <summary>
    /// Bind address when Endpoint is empty (e.g. "*", "localhost").
    /// </summary>
    public string BindAddress { get; init; } = string.Empty;

    /// <summary>
    /// Public HTTP port the OS runtime should listen on. Null when deferred.
    /// </summary>
    public int? Port { get; init; }

    /// <summary>
    /// True when supervise should probe for port collisions before launching
    /// the OS runtime.
    /// </summary>
    public bool RequirePortAvailabilityCheck { get; init; }

    /// <summary>
    /// One of OsRuntimeCertificateMode constants.
    /// </summary>
    public string CertificateMode { get; init; } = string.Empty;

    /// <summary>
    /// SHA-256 thumbprint of the bound device certificate when one is in use.
    /// Empty when the platform override fallback applies.
    /// </summary>
    public string CertificateThumbprint { get; init; } = string.Empty;
}
