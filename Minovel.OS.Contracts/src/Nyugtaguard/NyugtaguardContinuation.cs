namespace Minovel.OS.Contracts.Nyugtaguard;

/// <summary>
/// Per-APNumber cursor: the next file number to read and the end of the current snapshot.
/// </summary>
public sealed record NyugtaguardContinuation(
    string APNumber,
    long NextFileNumber,
    long SnapshotEnd);
