/*
 * Holds route paths for querying and acknowledging usage guidance, plus its notification category.
 */
namespace Minovel.OS.Contracts.UsageGuidance;

public static class UsageGuidanceContract
{
    public const string QueryRoute = "usage-guidance/query";
    public const string AcknowledgeRoute = "usage-guidance/acknowledge";
    public const string NotificationCategory = "usage-guidance";
}
