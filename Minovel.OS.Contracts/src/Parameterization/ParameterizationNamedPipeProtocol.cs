/*
 * Frames JSON messages on a stream. WriteAsync serializes a payload with the shared contract
 * options and writes a 4-byte little-endian length prefix, then the UTF-8 body, then flushes.
 * ReadAsync reads the prefix, checks it against the same cap, reads exactly that many bytes and
 * deserializes them. Both ends must use this framing so that prefix and body stay aligned.
 */
using System.Buffers.Binary;
using System.Text.Json;
using Minovel.OS.Contracts.Serialization;

namespace Minovel.OS.Contracts.Parameterization;

public static class ParameterizationNamedPipeProtocol
{
    /// <summary>
    /// 4 * 1024 * 1024 = 4,194,304 bytes, counting the JSON body only and not the prefix.
    /// </summary>
    public const int MaximumMessageSizeBytes = 4 * 1024 * 1024;

    public static async Task WriteAsync<T>(
        Stream stream,
        T payload,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(stream);
        var content = JsonSerializer.SerializeToUtf8Bytes(payload, ContractsJson.DefaultOptions);
        if (content.Length > MaximumMessageSizeBytes)
            throw new InvalidOperationException("A paraméterezési named-pipe üzenet meghaladja a 4 MiB korlátot.");

        var length = new byte[sizeof(int)];
        // For example, a 300-byte body gives the prefix bytes 2C 01 00 00.
        BinaryPrimitives.WriteInt32LittleEndian(length, content.Length);
        await stream.WriteAsync(length, cancellationToken).ConfigureAwait(false);
        await stream.WriteAsync(content, cancellationToken).ConfigureAwait(false);
        await stream.FlushAsync(cancellationToken).ConfigureAwait(false);
    }

    public static async Task<T> ReadAsync<T>(
        Stream stream,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(stream);
        var lengthPrefix = new byte[sizeof(int)];
        await ReadExactlyAsync(stream, lengthPrefix, cancellationToken).ConfigureAwait(false);
        var length = BinaryPrimitives.ReadInt32LittleEndian(lengthPrefix);
        // Zero or negative lengths are rejected, so a corrupt prefix fails before any buffer is
        // allocated.
        if (length <= 0 || length > MaximumMessageSizeBytes)
            throw new InvalidOperationException($"Érvénytelen paraméterezési named-pipe üzenethossz: {length}.");

        var content = new byte[length];
        await ReadExactlyAsync(stream, content, cancellationToken).ConfigureAwait(false);
        // A body of JSON null deserializes to null and becomes an exception here.
        return JsonSerializer.Deserialize<T>(content, ContractsJson.DefaultOptions)
            ?? throw new InvalidOperationException("A paraméterezési named-pipe üzenet nem olvasható.");
    }

    private static async Task ReadExactlyAsync(
        Stream stream,
        Memory<byte> buffer,
        CancellationToken cancellationToken)
    {
        var read = 0;
        // A stream read may return fewer bytes than asked for, so this loops until the buffer is
        // full and throws if the stream ends first.
        while (read < buffer.Length)
        {
            var current = await stream.ReadAsync(buffer[read..], cancellationToken).ConfigureAwait(false);
            if (current == 0)
                throw new EndOfStreamException("A paraméterezési named-pipe kapcsolat idő előtt lezárult.");

            read += current;
        }
    }
}
