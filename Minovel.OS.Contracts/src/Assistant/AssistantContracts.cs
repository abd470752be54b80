/*
 * Defines the string keys for assistant metadata and three enums for an assistant's scope, view
 * and interaction mode. Each enum's converter attribute makes System.Text.Json write it by member
 * name, not by number.
 */
using System.Text.Json.Serialization;

namespace Minovel.OS.Contracts.Assistant;

public static class AssistantMetadataKeys
{
    public const string ScopeKind = "AssistantScopeKind";
    public const string ViewKind = "AssistantViewKind";
    public const string InteractionMode = "AssistantInteractionMode";
    public const string CanExecuteWork = "CanExecuteWork";
    public const string DisplayOrder = "DisplayOrder";
}

[JsonConverter(typeof(JsonStringEnumConverter<AssistantScopeKind>))]
public enum AssistantScopeKind
{
    Territorial
}

[JsonConverter(typeof(JsonStringEnumConverter<AssistantViewKind>))]
public enum AssistantViewKind
{
    LocalInformation,
    Workbench
}

[JsonConverter(typeof(JsonStringEnumConverter<AssistantInteractionMode>))]
public enum AssistantInteractionMode
{
    Informational,
    WorkPerforming
}
