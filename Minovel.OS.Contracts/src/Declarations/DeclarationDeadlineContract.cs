using System.Globalization;

namespace Minovel.OS.Contracts.Declarations;

/// <summary>
/// Stable public contract for the eVAT declaration-deadline glow-light and notifications.
/// </summary>
public static class DeclarationDeadlineContract
{
    /// <summary>
    /// Module ID that owns the deadlines.
    /// </summary>
    public const string ModuleId = "evat";

    /// <summary>
    /// Office-scoped deadline window (days before/after deadline).
    /// </summary>
    public const string OfficeParameterKey = "declaration-deadlines.office.v1";

    /// <summary>
    /// Company-scoped deadline window.
    /// </summary>
    public const string CompanyParameterKey = "declaration-deadlines.company.v1";

    /// <summary>
    /// Notification category for declaration-deadline indicator events.
    /// </summary>
    public const string NotificationCategory = "declaration-deadline";

    /// <summary>
    /// BFF query route for the caller's declaration-deadline state.
    /// </summary>
    public const string QueryRoute = "declaration-deadlines/query";

    /// <summary>
    /// BFF route that acknowledges a severity-change reminder on behalf of the caller.
    /// </summary>
    public const string AcknowledgeReminderRoute = "declaration-deadlines/reminders/acknowledge";

    /// <summary>
    /// Per-user parameter key holding the acknowledged reminder's severity and the
    /// deadline it was acknowledged for: <c>&lt;token&gt;|&lt;due:yyyy-MM-dd&gt;</c>.
    /// </summary>
    public const string ReminderAcknowledgementParameterKey = "declaration-deadlines.reminder-ack.v1";

    /// <summary>
    /// BFF route (PUT) that persists the caller's personal daily lead-time.
    /// </summary>
    public const string LeadDaysRoute = "declaration-deadlines/lead-days";

    /// <summary>
    /// BFF query route that reports both eVAT deadline-window scopes (company vs office).
    /// </summary>
    public const string SettingsQueryRoute = "declaration-deadlines/settings/query";

    /// <summary>
    /// BFF route (PUT) that saves the office-wide deadline window.
    /// </summary>
    public const string SettingsRoute = "declaration-deadlines/settings";

    /// <summary>
    /// BFF route (PUT) that saves the current company's deadline window.
    /// </summary>
    public const string CompanyRoute = "declaration-deadlines/company";

    /// <summary>
    /// Idempotency key for a user's daily local notification-date summary.
    /// </summary>
    public static string DailyNotificationKey(Guid userId, DateOnly notificationDate)
        => string.Create(CultureInfo.InvariantCulture, $"declaration-deadline:{userId:N}:daily:{notificationDate:yyyy-MM-dd}");

    /// <summary>
    /// Idempotency key for a declaration-deadline notification
    /// (one per user × due date × stage).
    /// </summary>
    public static string NotificationKey(Guid userId, DateOnly due, DeclarationDeadlineStage stage)
        => string.Create(CultureInfo.InvariantCulture, $"declaration-deadline:{userId:N}:{due:yyyy-MM-dd}:{stage}");
}
