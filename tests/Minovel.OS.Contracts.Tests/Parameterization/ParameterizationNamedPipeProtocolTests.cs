/*
 * Checks ParameterizationNamedPipeProtocol framing, where a message is a 4-byte little-endian
 * length prefix followed by the JSON body. WriteAsync and ReadAsync must round-trip an envelope,
 * and writing refuses an oversized message before any byte reaches the stream. Reading refuses
 * prefixes outside 1..MaximumMessageSizeBytes, throws EndOfStreamException on truncated frames,
 * and rejects a JSON null. It also pins exact route matching, and that ParameterizationRoutes.All
 * equals the set of route constants.
 */
using System.Buffers.Binary;
using System.Text.Json;
using Minovel.OS.Contracts.Parameterization;

namespace Minovel.OS.Contracts.Tests.Parameterization;

public class ParameterizationNamedPipeProtocolTests
{
    /// <summary>
    /// Builds a PrepareCase request with the Read capability and a payload parsed from the given
    /// JSON text.
    /// </summary>
    private static ParameterizationServiceRequestEnvelope Request(string payloadJson) => new()
    {
        Route = ParameterizationRoutes.PrepareCase,
        Invocation = new()
        {
            CorrelationId = "corr", UserId = "u1", DisplayName = "Kiss Éva", WindowsUser = @"IRODA\eva", DeviceId = "d1",
            Capabilities = [ParameterizationCapabilities.Read],
        },
        Payload = JsonDocument.Parse(payloadJson).RootElement,
    };

    /// <summary>
    /// Writes any length prefix regardless of the body size, so tests can build frames whose prefix
    /// disagrees with their content. The stream is then rewound, so that ReadAsync starts at the
    /// prefix.
    /// </summary>
    private static MemoryStream Frame(int length, byte[] body)
    {
        var stream = new MemoryStream();
        var prefix = new byte[4];
        BinaryPrimitives.WriteInt32LittleEndian(prefix, length);
        stream.Write(prefix);
        stream.Write(body);
        stream.Position = 0;
        return stream;
    }

    [Fact]
    public async Task Request_frame_is_written_and_read_back()
    {
        using var stream = new MemoryStream();

        await ParameterizationNamedPipeProtocol.WriteAsync(stream, Request("{\"caseId\":\"k1\"}"));
        // GetBuffer exposes the written bytes without moving Position, so the prefix can be read
        // first.
        var length = BinaryPrimitives.ReadInt32LittleEndian(stream.GetBuffer());
        // WriteAsync leaves the position at the end, so the read would otherwise find nothing.
        stream.Position = 0;
        var read = await ParameterizationNamedPipeProtocol.ReadAsync<ParameterizationServiceRequestEnvelope>(stream);

        Assert.Equal(stream.Length - 4, length);
        // SchemaVersion comes back as NamedPipeEnvelopeV1 although the Request helper never sets
        // it.
        Assert.Equal(ParameterizationContractSchemas.NamedPipeEnvelopeV1, read.SchemaVersion);
        Assert.True(ParameterizationRoutes.IsParameterizationRoute(read.Route));
        Assert.Equal(@"IRODA\eva", read.Invocation.WindowsUser);
        Assert.Equal("k1", read.Payload.GetProperty("caseId").GetString());
    }

    [Fact]
    public async Task Message_over_the_limit_is_not_written()
    {
        using var stream = new MemoryStream();
        // Serialized as JSON, this string gains two quote characters, which puts it just over the
        // limit. The zero length asserted below shows that no partial frame was written.
        var big = new string('x', ParameterizationNamedPipeProtocol.MaximumMessageSizeBytes);

        await Assert.ThrowsAsync<InvalidOperationException>(() => ParameterizationNamedPipeProtocol.WriteAsync(stream, big));
        Assert.Equal(0, stream.Length);
    }

    /// <summary>
    /// Valid prefixes run from 1 to MaximumMessageSizeBytes. Zero, negative and limit-plus-one
    /// prefixes are refused before any body is read.
    /// </summary>
    [Theory]
    [InlineData(0)]
    [InlineData(-1)]
    [InlineData(ParameterizationNamedPipeProtocol.MaximumMessageSizeBytes + 1)]
    public async Task Frame_with_invalid_length_prefix_is_refused(int length)
    {
        using var stream = Frame(length, "{}"u8.ToArray());

        await Assert.ThrowsAsync<InvalidOperationException>(() => ParameterizationNamedPipeProtocol.ReadAsync<JsonElement>(stream));
    }

    /// <summary>
    /// With 2 bytes kept, even the prefix is cut. With 6 bytes kept, the prefix claims 10 body
    /// bytes but only 2 remain. Both end in EndOfStreamException.
    /// </summary>
    [Theory]
    [InlineData(2)]
    [InlineData(6)]
    public async Task Frame_cut_short_ends_the_read(int keptBytes)
    {
        using var stream = Frame(10, "{}"u8.ToArray());
        stream.SetLength(keptBytes);

        await Assert.ThrowsAsync<EndOfStreamException>(() => ParameterizationNamedPipeProtocol.ReadAsync<JsonElement>(stream));
    }

    [Fact]
    public async Task Null_message_is_refused()
    {
        // The prefix of 4 matches "null" exactly, so the failure comes from the null value and not
        // from the framing.
        using var stream = Frame(4, "null"u8.ToArray());

        await Assert.ThrowsAsync<InvalidOperationException>(() => ParameterizationNamedPipeProtocol.ReadAsync<ParameterizationServiceReplyEnvelope>(stream));
    }

    /// <summary>
    /// Matching is exact: a change of letter case, a leading space or null gives false.
    /// </summary>
    [Theory]
    [InlineData(ParameterizationRoutes.CleanupTrial, true)]
    [InlineData("MELRILIX.parameterization.trial.cleanup", false)]
    [InlineData(" melrilix.parameterization.trial.cleanup", false)]
    [InlineData(null, false)]
    public void Routes_match_exactly(string? route, bool known)
    {
        Assert.Equal(known, ParameterizationRoutes.IsParameterizationRoute(route!));
    }

    [Fact]
    public void Every_route_constant_is_in_the_route_list()
    {
        // Collects every const field of ParameterizationRoutes by reflection. A constant added
        // without also being listed in All makes the set comparison fail.
        var constants = typeof(ParameterizationRoutes).GetFields().Where(field => field.IsLiteral)
            .Select(field => (string)field.GetRawConstantValue()!);

        Assert.True(ParameterizationRoutes.All.SetEquals(constants));
    }
}
