/*
 * Holds the slash-separated route path for reading the technical user.
 */
namespace Minovel.OS.Contracts.Nav;

public static class NavTechnicalUserReadRoutes
{
    public const string Read = "evat/nav-connection/technical-user/read";
}
