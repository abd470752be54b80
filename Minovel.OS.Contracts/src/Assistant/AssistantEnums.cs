/*
 * Declares enums for assistant content, actions, executions, statuses and insight results, none
 * with its own string converter attribute. None and Unknown come first, so they are the default
 * (zero) values.
 */
namespace Minovel.OS.Contracts.Assistant;

public enum AssistantContentType
{
    Offer,
    GuidedTask,
    Insight,
    Form,
    SupportRequest,
    JumpAction,
    KnowledgeArticle,
    Checklist,
    PhraseTemplate,
    DictionaryEntry
}

public enum AssistantActionKind
{
    None,
    OpenKnowledge,
    StartGuidedTask,
    BuildInsight,
    PrepareForm,
    RequestSupport,
    Jump
}

public enum AssistantExecutionKind
{
    OfferQuery,
    InsightBuild,
    FormPrepare,
    FormSubmit,
    ActionExecute,
    PackSync
}

public enum AssistantExecutionStatus
{
    Succeeded,
    Failed,
    Skipped
}

public enum AssistantInsightResultKind
{
    Unknown,
    Exact,
    Candidate,
    Global
}
