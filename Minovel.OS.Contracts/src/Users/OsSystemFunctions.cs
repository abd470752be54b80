/*
 * Defines the operator access package codes, their Hungarian display names and two fixed lists of
 * them. OsSystemFunctions exposes the same codes, list and name lookup under a second class name,
 * so both classes give identical strings and values.
 */
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Users;

public static class OsOperatorAccessPackages
{
    public const string Settings = "OS_SETTINGS";
    public const string Updates = "OS_UPDATES";
    public const string Workflows = "OS_WORKFLOWS";
    public const string Connections = "OS_CONNECTIONS";
    public const string Support = "OS_SUPPORT";
    public const string UserAccess = "OS_USER_ACCESS";

    /// <summary>
    /// The match is exact and case-sensitive. Any other code is returned unchanged, so a non-null
    /// code always gets a non-null label.
    /// </summary>
    public static string DisplayName(string packageCode) => packageCode switch
    {
        Settings => "Beállítások",
        Updates => "Frissítés",
        Workflows => "Munkafolyamatok",
        Connections => "Kapcsolatok és hozzáférés",
        Support => "Támogatás",
        UserAccess => "Felhasználók és jogok kezelése",
        _ => packageCode
    };

    public static IReadOnlyList<string> All { get; } =
    [
        Settings,
        Updates,
        Workflows,
        Connections,
        Support,
        UserAccess
    ];

    /// <summary>
    /// The same packages as All without UserAccess, so this set leaves out the right to manage
    /// users and their rights.
    /// </summary>
    public static IReadOnlyList<string> TechnicalDefaults { get; } =
    [
        Settings,
        Updates,
        Workflows,
        Connections,
        Support
    ];
}

public static class OsSystemFunctions
{
    public const string Settings = OsOperatorAccessPackages.Settings;
    public const string Updates = OsOperatorAccessPackages.Updates;
    public const string Workflows = OsOperatorAccessPackages.Workflows;
    public const string Connections = OsOperatorAccessPackages.Connections;
    public const string Support = OsOperatorAccessPackages.Support;
    public const string UserAccess = OsOperatorAccessPackages.UserAccess;

    /// <summary>
    /// Returns the same list instance as OsOperatorAccessPackages.All, not a copy.
    /// </summary>
    public static IReadOnlyList<string> All => OsOperatorAccessPackages.All;

    public static string DisplayName(string functionCode) =>
        OsOperatorAccessPackages.DisplayName(functionCode);
}
