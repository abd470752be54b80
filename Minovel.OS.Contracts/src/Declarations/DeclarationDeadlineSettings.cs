/*
 * Carries declaration deadline lead days, an activation date and default-on notifications.
 */
namespace Minovel.OS.Contracts.Declarations;

public sealed record DeclarationDeadlineSettings(
    int LeadDays,
    DateOnly ActiveFromDate)
{
    public bool WindowsNotificationsEnabled { get; init; } = true;
}
