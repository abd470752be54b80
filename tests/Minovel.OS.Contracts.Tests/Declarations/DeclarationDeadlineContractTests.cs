/*
 * Checks that declaration deadline notification keys come out the same whatever the current
 * culture is.
 */
using System.Globalization;
using Minovel.OS.Contracts.Declarations;

namespace Minovel.OS.Contracts.Tests.Declarations;

public class DeclarationDeadlineContractTests
{
    /// <summary>
    /// th-TH uses the Thai Buddhist calendar, so formatting a date with the current culture would
    /// change the year. The expected keys keep 2026 and a hyphen-free user id.
    /// </summary>
    [Theory]
    [InlineData("th-TH")]
    public void Deadline_keys_do_not_depend_on_the_current_culture(string culture)
    {
        var userId = Guid.Parse("0f8fad5b-d9cb-469f-a165-70867728950e");
        var previous = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo(culture);
        try
        {
            Assert.Equal(
                "declaration-deadline:0f8fad5bd9cb469fa16570867728950e:daily:2026-04-20",
                DeclarationDeadlineContract.DailyNotificationKey(userId, new DateOnly(2026, 4, 20)));
            Assert.Equal(
                "declaration-deadline:0f8fad5bd9cb469fa16570867728950e:2026-05-12:Overdue",
                DeclarationDeadlineContract.NotificationKey(userId, new DateOnly(2026, 5, 12), DeclarationDeadlineStage.Overdue));
        }
        finally
        {
            // Restored in finally so the culture change cannot reach later tests on this thread.
            CultureInfo.CurrentCulture = previous;
        }
    }
}
