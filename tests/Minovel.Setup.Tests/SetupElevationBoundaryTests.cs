/*
 * Checks SetupElevationBoundary, which rewrites the command line for an elevated relaunch of
 * Minovel.Setup.exe and later copies outputs back to where the caller asked. The launcher side
 * calls Take, then PrepareElevationArguments and Forward to build the child's list. The child side
 * calls Take on that list to strip the internal switches and learn it was relaunched. Output
 * export reads closed process evidence under a root folder, so both tests first create a
 * SetupProcessEvidence record for this process.
 */
using System.Diagnostics;
using Minovel.Setup.Diagnostics;

namespace Minovel.Setup.Tests;

public class SetupElevationBoundaryTests
{
    [Fact]
    public void Relaunch_holds_back_outputs_normalises_paths_and_forwards_what_the_child_takes()
    {
        SetupProcessEvidence.CreateForTest(Guid.NewGuid(), StandIns.NewDirectory());
        // The output options appear in both spellings, "--log value" and
        // "--evidence-directory=value", and the two paths are relative.
        string[] args = ["update", "--log", @"logs\setup.log", "--evidence-directory=ev", "-i", @"pkg\x.infinst", "--root", "r"];
        SetupElevationBoundary.Take(ref args);
        var start = new ProcessStartInfo("Minovel.Setup.exe");
        foreach (var argument in SetupElevationBoundary.Current.PrepareElevationArguments(args, @"C:\work", @"D:\in")) start.ArgumentList.Add(argument);
        SetupElevationBoundary.Current.Forward(start);

        // Traced: --log and --evidence-directory are held back. pkg\x.infinst is joined to D:\in
        // and r to C:\work, so -i resolves against the second directory and --root against the
        // first.
        string[] normalised = ["update", "-i", @"D:\in\pkg\x.infinst", "--root", @"C:\work\r"];
        Assert.Equal([.. normalised, "--internal-setup-elevated"], start.ArgumentList.Take(6));
        // The origin switch carries a varying value, so only its prefix is checked.
        Assert.StartsWith("--internal-setup-origin=", start.ArgumentList[6]);
        Assert.Equal("--internal-setup-output-transfer", start.ArgumentList[7]);

        var childArgs = start.ArgumentList.ToArray();
        // Here the same process plays the child. Take must leave exactly the normalised arguments,
        // mark the run as relaunched, and find the origin matching.
        SetupElevationBoundary.Take(ref childArgs);
        Assert.Equal(normalised, childArgs);
        Assert.True(SetupElevationBoundary.Current.WasRelaunched);
        Assert.True(SetupElevationBoundary.Current.MatchesOrigin());
    }

    [Fact]
    public void Held_back_outputs_are_copied_out_only_from_sealed_evidence()
    {
        var root = StandIns.NewDirectory();
        var runId = Guid.NewGuid();
        // The folder name recorded as the child's kind; the evidence folder under root gets this
        // name.
        var kind = "20261218_101500_123-" + Guid.NewGuid().ToString("N");
        var child = SetupProcessEvidence.CreateForTest(Guid.NewGuid(), Path.Combine(root, "ProcessLinks"));
        child.AttachEvidence(runId.ToString());
        child.Record("evidence-completed", childKind: kind);
        child.Complete(0);
        // This process is the launcher waiting for the child: a later record of its own goes elsewhere.
        SetupProcessEvidence.CreateForTest(child.CorrelationId, StandIns.NewDirectory());
        var report = Directory.GetFiles(Path.Combine(root, "ProcessLinks"), "process.json", SearchOption.AllDirectories).Single();
        // ExportClosedOutputs is given this process id and root. The child's report is changed to
        // the launcher role before that lookup.
        File.WriteAllText(report, File.ReadAllText(report).Replace("\"role\": \"test\"", "\"role\": \"launcher\""));
        var evidence = Directory.CreateDirectory(Path.Combine(root, kind)).FullName;
        // Only logs\setup.log is listed as checked by redaction, so unchecked.log is never copied
        // out.
        File.WriteAllText(Path.Combine(evidence, "result.json"),
            $$$"""{"runId":"{{{runId}}}","correlationId":"{{{child.CorrelationId}}}","redaction":{"succeeded":true,"checkedFiles":["logs\\setup.log"]}}""");
        foreach (var name in new[] { "burn.log", "setup.log", "unchecked.log" }) File.WriteAllText(Path.Combine(evidence, name), name);
        var target = StandIns.NewDirectory();
        // Each call builds a new boundary that takes the caller's outputs relative to target,
        // caller.log and the evidence folder, and then tries the export.
        SetupElevationBoundary Export()
        {
            var boundary = new SetupElevationBoundary();
            boundary.PrepareElevationArguments(["--log", "caller.log", "--evidence-directory", "evidence"], target);
            boundary.ExportClosedOutputs(Environment.ProcessId, root);
            return boundary;
        }

        // Without support.zip in the evidence folder the export is reported failed, and caller.log
        // is not written.
        Assert.True(Export().OutputExportFailed);
        Assert.False(File.Exists(Path.Combine(target, "caller.log")));
        File.WriteAllText(Path.Combine(evidence, "support.zip"), "zip");
        // Once support.zip exists, caller.log receives the content of burn.log. The evidence
        // folder gets result.json, the checked setup.log and support.zip, but not burn.log or
        // unchecked.log.
        Assert.False(Export().OutputExportFailed);
        Assert.Equal("burn.log", File.ReadAllText(Path.Combine(target, "caller.log")));
        Assert.Equal(["result.json", "setup.log", "support.zip"], Directory.GetFiles(Path.Combine(target, "evidence")).Select(Path.GetFileName).Order());
    }
}
