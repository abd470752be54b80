/*
 * Turns a conversation stage into its fixed Hungarian display label.
 */
namespace Minovel.OS.Contracts.Assistant;

public static class WorkConversationStageLabels
{
    public const string DelegateThis = "Ezt bízd rám";
    public const string Recommendation = "Javaslatom";
    public const string Working = "Ezen dolgozom";

    /// <summary>
    /// Any value outside the three named stages, such as an undefined cast, falls back to the
    /// DelegateThis label.
    /// </summary>
    public static string Format(WorkConversationStage stage) => stage switch
    {
        WorkConversationStage.DelegateThis => DelegateThis,
        WorkConversationStage.Recommendation => Recommendation,
        WorkConversationStage.Working => Working,
        _ => DelegateThis
    };
}
