/*
 * Converts a ModuleInstallHealthCheckResult into indented JSON by copying its fields into a flat
 * document record and serializing that record with System.Text.Json. Write sets the Schema field
 * to a fixed constant and projects each result item into a JSON item, keeping the original order.
 * The shared options write enum values as their names rather than as numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Minovel.OS.Contracts.Installation;

public sealed class ModuleInstallHealthCheckJsonWriter
{
    /// <summary>
    /// Created once and reused by every call; the string enum converter makes OverallStatus appear
    /// as "Failed" instead of a numeric value.
    /// </summary>
    private static readonly JsonSerializerOptions Options = new()
    {
        WriteIndented = true,
        Converters = { new JsonStringEnumConverter() }
    };

    public string Write(ModuleInstallHealthCheckResult result)
    {
        ArgumentNullException.ThrowIfNull(result);
        var document = new ModuleInstallHealthCheckJsonDocument
        {
            Schema = "minovel-module-install-health-v1",
            ModuleId = result.ModuleId,
            OverallStatus = result.OverallStatus,
            Succeeded = result.Succeeded,
            SupportPackagePath = result.SupportPackagePath,
            Items = result.Items.Select(item => new ModuleInstallHealthCheckJsonItem
            {
                Area = item.Area,
                Status = item.Status,
                Code = item.Code,
                Message = item.Message
            }).ToArray()
        };

        return JsonSerializer.Serialize(document, Options);
    }
}

public sealed record ModuleInstallHealthCheckJsonDocument
{
    public string Schema { get; init; } = string.Empty;

    public string ModuleId { get; init; } = string.Empty;

    public ModuleInstallHealthStatus OverallStatus { get; init; }

    public bool Succeeded { get; init; }

    public string SupportPackagePath { get; init; } = string.Empty;

    public IReadOnlyList<ModuleInstallHealthCheckJsonItem> Items { get; init; } = Array.Empty<ModuleInstallHealthCheckJsonItem>();
}

public sealed record ModuleInstallHealthCheckJsonItem
{
    public ModuleInstallHealthCheckArea Area { get; init; }

    public ModuleInstallHealthStatus Status { get; init; }

    public string Code { get; init; } = string.Empty;

    public string Message { get; init; } = string.Empty;
}
