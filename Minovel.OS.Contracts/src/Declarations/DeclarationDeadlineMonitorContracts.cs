/*
 * Defines the stages and statuses used to monitor declaration deadlines; each enum is numbered
 * from 0 in declaration order.
 */
namespace Minovel.OS.Contracts.Declarations;

public enum DeclarationDeadlineStage
{
    Advance,
    Due,
    Overdue
}

public enum DeclarationDeadlineStatus
{
    MissingPrecheck,
    MissingSubmission,
    Processing,
    Rejected,
    Unverifiable
}
