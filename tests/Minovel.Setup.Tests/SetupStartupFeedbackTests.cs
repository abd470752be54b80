using System.Diagnostics;
using System.Runtime.InteropServices;
using Minovel.eVAT.Setup.PackageEntry;

namespace Minovel.Setup.Tests;

/// <summary>The window test needs a display (tests/run-all.sh runs the exe on an Xvfb display).</summary>
public class SetupStartupFeedbackTests
{
    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern nint FindWindowEx(nint parent, nint after, string? className, string? title);
    [DllImport("user32.dll")]
    private static extern bool IsWindowVisible(nint window);

    private static nint WaitFor(Func<nint> find)
    {
        var watch = Stopwatch.StartNew();
        for (var found = find(); ; found = find())
        {
            if (found != 0 || watch.Elapsed > TimeSpan.FromSeconds(10)) return found;
            Thread.Sleep(100);
        }
    }

    [Theory]
    [InlineData(new[] { "update" }, true, false)]
    [InlineData(new[] { "--mode", "silent" }, false, true)]
    [InlineData(new[] { "--MODE=SILENT" }, false, true)]
    [InlineData(new[] { "/QN" }, false, true)]
    [InlineData(new[] { "--mode" }, true, false)]
    [InlineData(new[] { "--output", "json" }, false, false)]
    [InlineData(new[] { "/?" }, false, false)]
    public void Window_is_shown_unless_silent_help_or_json_output(string[] args, bool show, bool silent)
    {
        Assert.Equal(show, SetupStartupFeedback.ShouldShow(args));
        Assert.Equal(silent, SetupStartupFeedback.IsSilent(args));
    }

    [Fact]
    public void Window_shows_download_progress_and_closes_before_an_interaction()
    {
        Assert.Equal("1,50 MB / 3,00 MB (50%)", SetupStartupFeedback.ProgressText(1_500_000, 3_000_000));
        using var feedback = SetupStartupFeedback.Start(update: true, PackageBuildInfo.Version, interactive: true)!;
        var window = WaitFor(() => FindWindowEx(0, 0, null, "Infotéka frissítés"));
        Assert.True(IsWindowVisible(window));

        feedback.Report("A telepítőcsomag letöltése…", 1_500_000, 3_000_000);
        Assert.NotEqual(0, WaitFor(() => FindWindowEx(window, 0, null, "1,50 MB / 3,00 MB (50%)")));
        Assert.NotEqual(0, WaitFor(() => FindWindowEx(window, 0, null, "A telepítőcsomag letöltése…")));

        SetupStartupFeedback.BeforeInteraction("A helyi karbantartás kezelői megerősítésre vár.");
        Assert.Equal(0, FindWindowEx(0, 0, null, "Infotéka frissítés"));
    }
}
