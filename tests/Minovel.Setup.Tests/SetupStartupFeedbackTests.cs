/*
 * Checks SetupStartupFeedback, the window shown while setup starts. The tests cover which command
 * lines show it or count as silent, the progress text format, and that Report updates the window
 * and BeforeInteraction closes it. The window is found through user32 by its title and child
 * window texts, so a display is needed.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using Minovel.eVAT.Setup.PackageEntry;

namespace Minovel.Setup.Tests;

/// <summary>The window test needs a display (tests/run-all.sh runs the exe on an Xvfb display).</summary>
public class SetupStartupFeedbackTests
{
    /// <summary>
    /// With parent 0 this searches top-level windows; with a window handle it searches that
    /// window's children by text.
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern nint FindWindowEx(nint parent, nint after, string? className, string? title);
    [DllImport("user32.dll")]
    private static extern bool IsWindowVisible(nint window);

    /// <summary>
    /// Polls every 50 ms for up to 10 seconds, then returns one final evaluation of the condition.
    /// </summary>
    private static bool Eventually(Func<bool> condition)
    {
        var watch = Stopwatch.StartNew();
        while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(10)) Thread.Sleep(50);
        return condition();
    }

    /// <summary>
    /// A bare --mode with no value neither silences nor hides the window. JSON output and /? hide
    /// it without being silent, and switches match in any letter case.
    /// </summary>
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
        // 1,500,000 of 3,000,000 bytes shows as decimal megabytes with a comma and two decimals,
        // then 50%.
        Assert.Equal("1,50 MB / 3,00 MB (50%)", SetupStartupFeedback.ProgressText(1_500_000, 3_000_000));
        using var feedback = SetupStartupFeedback.Start(update: true, PackageBuildInfo.Version, interactive: true)!;
        nint window = 0;
        Assert.True(Eventually(() => IsWindowVisible(window = FindWindowEx(0, 0, null, "Infotéka frissítés"))));

        feedback.Report("A telepítőcsomag letöltése…", 1_500_000, 3_000_000);
        Assert.True(Eventually(() => FindWindowEx(window, 0, null, "1,50 MB / 3,00 MB (50%)") != 0));
        Assert.True(Eventually(() => FindWindowEx(window, 0, null, "A telepítőcsomag letöltése…") != 0));

        // BeforeInteraction is called statically with the prompt text, and the window must then
        // disappear.
        SetupStartupFeedback.BeforeInteraction("A helyi karbantartás kezelői megerősítésre vár.");
        Assert.True(Eventually(() => FindWindowEx(0, 0, null, "Infotéka frissítés") == 0));
    }
}
