/*
 * Checks SetupProcessEvidence, which writes one process.json per process run into a folder named
 * by correlation id and run id, and exports completed reports of one chain into a support zip.
 * Records created with the same correlation id stand for the processes of one chain, and Complete
 * closes a record. In the export, closed unedited reports sit under processes/ beside a chain.json
 * summary. Correlation ids are taken from a command-line argument or an inherited value.
 */
using System.IO.Compression;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text.Json;
using Minovel.eVAT.Setup.Launcher;
using Minovel.Setup.Diagnostics;

namespace Minovel.Setup.Tests;

public class SetupProcessEvidenceTests
{
    private static string Redact(string text) => SetupSecretRedactor.Redact(text, out _);

    /// <summary>
    /// The zip is read from the exporting record's own folder, root/{correlation:N}-{run:N}.
    /// </summary>
    private static ZipArchive Export(SetupProcessEvidence evidence, string root)
    {
        evidence.ExportCompleted(Redact, [root]);
        return ZipFile.OpenRead(Path.Combine(root, $"{evidence.CorrelationId:N}-{evidence.ProcessRunId:N}", "process-chain-support.zip"));
    }

    [Fact]
    public void Completed_processes_of_a_chain_are_recorded_in_protected_folders_and_exported()
    {
        var root = StandIns.NewDirectory();
        var id = Guid.NewGuid();
        // The child closes before the launcher records its child-started step with process id
        // 4242.
        var child = SetupProcessEvidence.CreateForTest(id, root);
        child.SetOperation("update");
        child.Complete(0);
        var launcher = SetupProcessEvidence.CreateForTest(id, root);
        launcher.Record("child-started", 4242, "core-setup");
        launcher.Complete(0);

        var folder = new DirectoryInfo(Path.Combine(root, $"{id:N}-{child.ProcessRunId:N}"));
        // The folder's rules must include none inherited and must grant the current user full
        // control.
        var rules = folder.GetAccessControl().GetAccessRules(true, true, typeof(SecurityIdentifier)).Cast<FileSystemAccessRule>().ToArray();
        Assert.DoesNotContain(rules, rule => rule.IsInherited);
        using (var identity = WindowsIdentity.GetCurrent())
            Assert.Contains(rules, rule => rule.IdentityReference == identity.User && rule.FileSystemRights == FileSystemRights.FullControl);
        using var report = JsonDocument.Parse(File.ReadAllText(Path.Combine(folder.FullName, "process.json")));
        Assert.Equal(Environment.ProcessId, report.RootElement.GetProperty("pid").GetInt32());
        // The child's steps: process-start at creation, operation-selected from SetOperation, and
        // process-exit from Complete.
        Assert.Equal(["process-start", "operation-selected", "process-exit"],
            report.RootElement.GetProperty("events").EnumerateArray().Select(e => e.GetProperty("step").GetString()));

        using var zip = Export(launcher, root);
        Assert.Equal(new[] { "chain.json", $"processes/{child.ProcessRunId:N}/process.json", $"processes/{launcher.ProcessRunId:N}/process.json" }.Order(),
            zip.Entries.Select(e => e.FullName).Order());
        using var chain = JsonDocument.Parse(zip.GetEntry("chain.json")!.Open());
        // Both closed records of the chain are counted.
        Assert.Equal(2, chain.RootElement.GetProperty("closedProcessCount").GetInt32());
    }

    [Fact]
    public void Export_leaves_out_unfinished_and_edited_reports()
    {
        var root = StandIns.NewDirectory();
        var id = Guid.NewGuid();
        // Disposed without Complete, this report stays unfinished.
        SetupProcessEvidence.CreateForTest(id, root).Dispose();
        var edited = SetupProcessEvidence.CreateForTest(id, root);
        edited.Complete(0);
        var file = Path.Combine(root, $"{id:N}-{edited.ProcessRunId:N}", "process.json");
        // The role text is altered after Complete, which makes the report count as edited.
        File.WriteAllText(file, File.ReadAllText(file).Replace("\"role\": \"test\"", "\"role\": \"a/b\""));
        var exporter = SetupProcessEvidence.CreateForTest(id, root);
        exporter.Complete(1603);

        using var zip = Export(exporter, root);
        // This compares in zip order: only the exporter's own report, followed by chain.json. A
        // nonzero exit code does not keep it out.
        Assert.Equal([$"processes/{exporter.ProcessRunId:N}/process.json", "chain.json"], zip.Entries.Select(e => e.FullName));
    }

    [Theory]
    [InlineData("0f8fad5bd9cb469fa16570867728950e", "11111111111111111111111111111111", "0f8fad5bd9cb469fa16570867728950e")]
    [InlineData("zz", "11111111111111111111111111111111", "11111111111111111111111111111111")]
    [InlineData(null, "0f8fad5b-d9cb-469f-a165-70867728950e", null)]
    public void Correlation_comes_from_the_argument_else_the_inherited_value_else_is_new(string? argument, string inherited, string? expected)
    {
        // In every row Take must remove the prefixed argument, leaving only -q.
        string[] args = argument is null ? ["-q"] : ["-q", SetupProcessEvidence.ArgumentPrefix + argument];
        var id = SetupProcessEvidence.TakeCorrelation(ref args, inherited);
        Assert.Equal(["-q"], args);
        // Row one: the 32-hex argument wins. Row two: "zz" does not parse, so the inherited value
        // is used. Row three has no argument, and the dashed inherited value does not become the
        // id, so a new one is made.
        if (expected is null) Assert.NotEqual(Guid.Parse(inherited), id);
        else Assert.Equal(Guid.Parse(expected), id);
    }
}
