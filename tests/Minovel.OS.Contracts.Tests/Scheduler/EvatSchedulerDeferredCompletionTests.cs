/*
 * Covers the codecs for deferred completion tickets and results of eVAT scheduler runs. A ticket
 * names the child background runs of one scheduler run and a deadline. Any ticket that IsValid
 * rejects makes Serialize throw ArgumentException and TryDeserialize return false with null, so
 * writing and reading enforce the same rules. A result embeds its ticket and must hold exactly one
 * output per ticket child, in any order, the ticket's scheduler run id, and non-blank summaries.
 */
using System.Text.Json;
using Minovel.OS.Contracts.Scheduler;
using Minovel.OS.Contracts.Serialization;

namespace Minovel.OS.Contracts.Tests.Scheduler;

public class EvatSchedulerDeferredCompletionTests
{
    /// <summary>
    /// Fixed, non-empty child ids. Guid.Empty therefore appears only in the "empty child id" case.
    /// </summary>
    private static readonly Guid ChildA = Guid.Parse("11111111-1111-1111-1111-111111111111");
    private static readonly Guid ChildB = Guid.Parse("22222222-2222-2222-2222-222222222222");
    private static readonly DateTimeOffset Created = new(2026, 3, 1, 8, 0, 0, TimeSpan.Zero);

    /// <summary>
    /// The valid baseline ticket: TargetId t1 is among ExpectedTargetIds, the two children are
    /// distinct, and the deadline is two hours after creation. Each invalid case changes a single
    /// member of this ticket.
    /// </summary>
    private static EvatSchedulerDeferredCompletionTicket Ticket() => new()
    {
        SchedulerRunId = "run-1",
        CapabilityId = "evat.sync",
        TaskId = "task-1",
        TaskDefinitionId = "def-1",
        TaskDisplayName = "Szinkron",
        TargetId = "t1",
        ExpectedTargetIds = ["t1", "t2"],
        CompanyId = "c1",
        CompanyStoreId = "s1",
        CreatedAtUtc = Created,
        DeadlineUtc = Created.AddHours(2),
        Children =
        [
            new() { BackgroundRunId = ChildA, QueryType = "partners" },
            new() { BackgroundRunId = ChildB, QueryType = "employees", PeriodKey = "2026-02" },
        ],
    };

    /// <summary>
    /// Every output gets QueryType "partners", even ChildB, whose ticket child says "employees".
    /// Such results still round-trip, so the codec does not match query types.
    /// </summary>
    private static EvatSchedulerDeferredChildOutcome Output(Guid id) =>
        new() { BackgroundRunId = id, QueryType = "partners", Summary = "kész", IsSuccess = true };

    /// <summary>
    /// The scheduler run and company ids equal those of the embedded Ticket, and completion is five
    /// minutes after creation.
    /// </summary>
    private static EvatSchedulerDeferredCompletionResult Result(params Guid[] outputs) => new()
    {
        SchedulerRunId = "run-1",
        CompanyId = "c1",
        CompanyStoreId = "s1",
        Ticket = Ticket(),
        CompletedAtUtc = Created.AddMinutes(5),
        Outputs = outputs.Select(Output).ToArray(),
    };

    [Fact]
    public void Ticket_round_trips_through_the_codec_and_expires_at_its_deadline()
    {
        var ticket = Ticket();

        var payload = EvatSchedulerDeferredCompletionTicketCodec.Serialize(ticket);

        // Member names are written in camel case.
        Assert.Contains("\"schedulerRunId\":\"run-1\"", payload);
        Assert.True(EvatSchedulerDeferredCompletionTicketCodec.TryDeserialize(payload, out var read));
        // A second serialization of the read ticket equals the first, which shows that no member
        // was lost or changed.
        Assert.Equal(payload, EvatSchedulerDeferredCompletionTicketCodec.Serialize(read!));
        // IsExpired is false one tick before the deadline and true at the deadline itself.
        Assert.False(read!.IsExpired(ticket.DeadlineUtc.AddTicks(-1)));
        Assert.True(read.IsExpired(ticket.DeadlineUtc));
    }

    [Theory]
    [InlineData("no children")]
    [InlineData("schema case")]
    [InlineData("blank id")]
    [InlineData("deadline not after creation")]
    [InlineData("creation unset")]
    [InlineData("empty child id")]
    [InlineData("duplicate child")]
    [InlineData("target not expected")]
    [InlineData("duplicate expected target")]
    public void Invalid_ticket_is_neither_written_nor_read(string fault)
    {
        var ticket = Ticket();
        // The Schema case shows the schema is compared with case. The other faults are a blank
        // store id, a deadline equal to creation, a default creation time, a Guid.Empty child, a
        // repeated child, a target missing from ExpectedTargetIds, and a repeated expected target.
        var invalid = fault switch
        {
            "no children" => ticket with { Children = [] },
            "schema case" => ticket with { Schema = ticket.Schema.ToUpperInvariant() },
            "blank id" => ticket with { CompanyStoreId = " " },
            "deadline not after creation" => ticket with { DeadlineUtc = ticket.CreatedAtUtc },
            "creation unset" => ticket with { CreatedAtUtc = default },
            "empty child id" => ticket with { Children = [ticket.Children[0] with { BackgroundRunId = Guid.Empty }] },
            "duplicate child" => ticket with { Children = [ticket.Children[0], ticket.Children[0]] },
            "target not expected" => ticket with { ExpectedTargetIds = ["t2"] },
            _ => ticket with { ExpectedTargetIds = ["t1", "t1"] },
        };
        // Serializing straight through JsonSerializer skips the codec's checks, so TryDeserialize
        // is given the invalid content.
        var payload = JsonSerializer.Serialize(invalid, ContractsJson.DefaultOptions);

        Assert.False(EvatSchedulerDeferredCompletionTicketCodec.IsValid(invalid));
        Assert.Throws<ArgumentException>(() => EvatSchedulerDeferredCompletionTicketCodec.Serialize(invalid));
        Assert.False(EvatSchedulerDeferredCompletionTicketCodec.TryDeserialize(payload, out var read));
        Assert.Null(read);
    }

    /// <summary>
    /// Null, blank, a JSON null, cut-off JSON, and an object missing required members are refused
    /// by both codecs without throwing.
    /// </summary>
    [Theory]
    [InlineData(null)]
    [InlineData(" ")]
    [InlineData("null")]
    [InlineData("{\"schema\":")]
    [InlineData("{\"schedulerRunId\":\"run-1\"}")]
    public void Blank_malformed_or_incomplete_payloads_are_refused(string? payload)
    {
        Assert.False(EvatSchedulerDeferredCompletionTicketCodec.TryDeserialize(payload, out var ticket));
        Assert.Null(ticket);
        Assert.False(EvatSchedulerDeferredCompletionResultCodec.TryDeserialize(payload, out var result));
        Assert.Null(result);
    }

    [Fact]
    public void Result_with_one_output_per_child_round_trips()
    {
        // The outputs come in the reverse order of the ticket's children. They are accepted and
        // read back in their written order.
        var payload = EvatSchedulerDeferredCompletionResultCodec.Serialize(Result(ChildB, ChildA));

        Assert.True(EvatSchedulerDeferredCompletionResultCodec.TryDeserialize(payload, out var read));
        Assert.Equal([ChildB, ChildA], read!.Outputs.Select(output => output.BackgroundRunId));
        Assert.Equal("run-1", read.Ticket.SchedulerRunId);
    }

    [Theory]
    [InlineData("missing child")]
    [InlineData("same child twice")]
    [InlineData("unknown run")]
    [InlineData("other scheduler run")]
    [InlineData("blank summary")]
    public void Result_not_matching_its_ticket_is_refused(string fault)
    {
        var result = Result(ChildA, ChildB);
        // Faults: ChildB has no output, ChildA appears twice, an output names a run the ticket
        // does not list, the SchedulerRunId differs from the ticket's "run-1", or a summary is
        // empty.
        var invalid = fault switch
        {
            "missing child" => Result(ChildA),
            "same child twice" => Result(ChildA, ChildA),
            "unknown run" => Result(ChildA, Guid.NewGuid()),
            "other scheduler run" => result with { SchedulerRunId = "run-2" },
            _ => result with { Outputs = [Output(ChildA), Output(ChildB) with { Summary = "" }] },
        };
        var payload = JsonSerializer.Serialize(invalid, ContractsJson.DefaultOptions);

        Assert.Throws<ArgumentException>(() => EvatSchedulerDeferredCompletionResultCodec.Serialize(invalid));
        Assert.False(EvatSchedulerDeferredCompletionResultCodec.TryDeserialize(payload, out var read));
        Assert.Null(read);
    }
}
