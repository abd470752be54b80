/*
 * Defines a three-level severity with pinned numbers: Info 0, Warning 1 and Error 2.
 */
namespace Minovel.OS.Contracts.Models;

public enum NotificationSeverity
{
    Info = 0,
    Warning = 1,
    Error = 2
}
