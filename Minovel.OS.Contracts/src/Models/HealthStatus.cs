/*
 * Defines three health levels with fixed numbers, from Healthy at 0 to Unhealthy at 2.
 */
namespace Minovel.OS.Contracts.Models;

public enum HealthStatus
{
    Healthy = 0,
    Degraded = 1,
    Unhealthy = 2
}
