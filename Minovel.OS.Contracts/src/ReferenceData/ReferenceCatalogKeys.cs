/*
 * Holds the reference catalog key nav-message-localization and a three-level entry severity that
 * is serialized by member name.
 */
using System.Text.Json.Serialization;

namespace Minovel.OS.Contracts.ReferenceData;

public static class ReferenceCatalogKeys
{
    public const string NavMessageLocalization = "nav-message-localization";
}

[JsonConverter(typeof(JsonStringEnumConverter<ReferenceCatalogEntrySeverity>))]
public enum ReferenceCatalogEntrySeverity
{
    Info,
    Warning,
    Error
}
