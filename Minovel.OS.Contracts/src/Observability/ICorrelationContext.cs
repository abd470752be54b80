/*
 * Exposes the current correlation identifier as a read-only string.
 */
namespace Minovel.OS.Contracts.Observability;

public interface ICorrelationContext
{
    string CorrelationId { get; }
}
