/*
 * Shows a small WinForms progress window on its own STA thread while Setup prepares, and closes it
 * once an interactive step or a child process window takes over. Callers push phase text and byte
 * counts through Report under a shared lock. A 100 ms timer on the UI thread copies those values
 * into the labels and the progress bar. The static BeforeInteraction raises InteractionStarting,
 * which makes every live instance show the reason and dispose. Dispose sets the disposed flag, the
 * next tick closes the form and the UI thread ends, and callers on other threads wait up to two
 * seconds for that.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Minovel.eVAT.Setup.PackageEntry;

/// <summary>Brief native startup ownership until Setup or its first modal page opens.</summary>
internal sealed class SetupStartupFeedback : IDisposable
{
   /// <summary>
   /// Guards phase, the byte counts and disposed, which the reporting threads and the UI thread
   /// both touch.
   /// </summary>
   private readonly object gate = new();
   private readonly Thread uiThread;
   private readonly Stopwatch elapsed = Stopwatch.StartNew();
   /// <summary>
   /// Set when the form is shown, when startup is skipped because disposal came first, or when the
   /// window thread finishes for any reason.
   /// </summary>
   private readonly ManualResetEventSlim ready = new();
   private readonly string title;
   private readonly string version;
   private string phase = "Az indítás előkészítése…";
   private long completedBytes;
   private long totalBytes;
   private bool disposed;
   /// <summary>
   /// Each instance subscribes in its constructor and unsubscribes in Dispose, so an event raised
   /// in between stops every window that is still open.
   /// </summary>
   internal static event Action<string>? InteractionStarting;

   internal static void BeforeInteraction(string waitingReason)
   {
      Trace.WriteLine(waitingReason);
      InteractionStarting?.Invoke(waitingReason);
   }

   private SetupStartupFeedback(bool update, string version)
   {
      this.title = update ? "Infotéka frissítés" : "Infotéka telepítő";
      this.version = version;
      // A background thread does not keep the process alive, and WinForms needs an STA apartment.
      uiThread = new Thread(RunWindow) { IsBackground = true, Name = "Minovel.Setup.StartupFeedback" };
      uiThread.SetApartmentState(ApartmentState.STA);
      InteractionStarting += StopForInteraction;
      uiThread.Start();
      // The wait is bounded, so construction returns after two seconds even if the window never
      // appears.
      _ = ready.Wait(TimeSpan.FromSeconds(2));
   }

   /// <summary>
   /// The result is false for silent switches, quiet or help switches, or JSON output. For example,
   /// ["--output", "json"] gives false, while a trailing "--output" with no value gives true.
   /// </summary>
   internal static bool ShouldShow(IReadOnlyList<string> args)
   {
      if (IsSilent(args)) {
         return false;
      }
      string[] quiet = ["--silent", "--quiet", "-quiet", "/quiet", "/silent", "/qn",
         "help", "--help", "-h", "/?"];
      if (args.Any(argument => quiet.Contains(argument, StringComparer.OrdinalIgnoreCase))) {
         return false;
      }
      for (var index = 0; index < args.Count; index++) {
         if (args[index].Equals("--output=json", StringComparison.OrdinalIgnoreCase)
            || (args[index].Equals("--output", StringComparison.OrdinalIgnoreCase)
               && index + 1 < args.Count
               && args[index + 1].Equals("json", StringComparison.OrdinalIgnoreCase))) {
            return false;
         }
      }
      return true;
   }

   /// <summary>
   /// Silent mode is also recognised as "--mode=silent" or as "--mode" followed by "silent" in the
   /// next argument, ignoring case.
   /// </summary>
   internal static bool IsSilent(IReadOnlyList<string> args)
   {
      string[] silent = ["--silent", "--quiet", "-quiet", "/quiet", "/silent", "/qn"];
      for (var index = 0; index < args.Count; index++) {
         if (silent.Contains(args[index], StringComparer.OrdinalIgnoreCase)
            || args[index].Equals("--mode=silent", StringComparison.OrdinalIgnoreCase)
            || (args[index].Equals("--mode", StringComparison.OrdinalIgnoreCase)
               && index + 1 < args.Count && args[index + 1].Equals("silent", StringComparison.OrdinalIgnoreCase))) {
            return true;
         }
      }
      return false;
   }

   /// <summary>
   /// A non-interactive run gets null, so callers must allow for no feedback object.
   /// </summary>
   internal static SetupStartupFeedback? Start(bool update, string version, bool interactive) =>
      interactive ? new SetupStartupFeedback(update, version) : null;

   private void StopForInteraction(string waitingReason)
   {
      Report(waitingReason);
      Dispose();
   }

   /// <summary>
   /// Updates after disposal are dropped, so the last text stays fixed. A total of zero means the
   /// size is unknown, and the window then shows a marquee.
   /// </summary>
   internal void Report(string text, long completed = 0, long total = 0)
   {
      lock (gate) {
         if (!disposed) {
            phase = text;
            completedBytes = completed;
            totalBytes = total;
         }
      }
   }

   /// <summary>
   /// For example, 250 of 1,000 gives 25, 1,500 of 1,000 clamps to 100, and a total of zero gives
   /// 0.
   /// </summary>
   internal static int ProgressPercent(long completed, long total) =>
      total <= 0 ? 0 : (int)Math.Clamp(100.0 * completed / total, 0, 100);

   /// <summary>
   /// Completed is clamped into 0..total before formatting. For example, 1,500,000 of 3,000,000
   /// gives "1,50 MB / 3,00 MB (50%)", with a decimal comma from the hu-HU culture.
   /// </summary>
   internal static string ProgressText(long completed, long total) =>
      total <= 0
         ? string.Empty
         : $"{FormatBytes(Math.Clamp(completed, 0, total))} / {FormatBytes(total)} " +
           $"({ProgressPercent(completed, total)}%)";

   /// <summary>
   /// Uses decimal (1,000-based) units with two decimals. For example, 999 gives "999 B" and 1,500
   /// gives "1,50 kB".
   /// </summary>
   private static string FormatBytes(long bytes)
   {
      var (value, unit) = bytes switch {
         >= 1_000_000_000 => (bytes / 1_000_000_000.0, "GB"),
         >= 1_000_000 => (bytes / 1_000_000.0, "MB"),
         >= 1_000 => (bytes / 1_000.0, "kB"),
         _ => (bytes / 1.0, "B"),
      };
      return value.ToString(unit == "B" ? "0" : "0.00",
         System.Globalization.CultureInfo.GetCultureInfo("hu-HU")) + " " + unit;
   }

   /// <summary>
   /// Blocks the calling thread, polling every 100 ms for up to two minutes until the child has a
   /// main window or exits.
   /// </summary>
   internal void HandOffTo(Process child)
   {
      Report("A következő ablak megnyitása…");
      var watch = Stopwatch.StartNew();
      try {
         while (!child.HasExited && watch.Elapsed < TimeSpan.FromMinutes(2)) {
            // Refresh is needed because Process caches MainWindowHandle after the first read.
            child.Refresh();
            if (child.MainWindowHandle != nint.Zero) {
               break;
            }
            Thread.Sleep(100);
         }
      } catch (InvalidOperationException) {
         // The child may complete and close before Windows exposes a handle.
      } finally {
         // Disposing here closes the window whether the handle appeared, the wait timed out or the
         // child went away.
         Dispose();
      }
   }

   /// <summary>
   /// Any failure to build or run the window is only traced, and the finally block releases ready
   /// so a waiting constructor is not held.
   /// </summary>
   private void RunWindow()
   {
      try {
         var form = new Form {
            Text = title,
            ClientSize = new Size(520, 245),
            StartPosition = FormStartPosition.CenterScreen,
            FormBorderStyle = FormBorderStyle.FixedSingle,
            ControlBox = false,
            BackColor = Color.White,
            Font = new Font("Segoe UI", 10f),
            AutoScaleMode = AutoScaleMode.Dpi,
         };
         try {
            using var icon = Assembly.GetExecutingAssembly()
               .GetManifestResourceStream("Minovel.Setup.StartupIcon.ico");
            if (icon is not null) {
               form.Icon = new Icon(icon);
            }
            using var logo = Assembly.GetExecutingAssembly()
               .GetManifestResourceStream("Minovel.Setup.StartupLogo.png");
            using var image = logo is null ? null : Image.FromStream(logo);
            var picture = new PictureBox {
               Left = 24,
               Top = 20,
               Width = 165,
               Height = 40,
               SizeMode = PictureBoxSizeMode.Zoom,
               Image = image,
            };
            var label = new Label {
               Left = 24,
               Top = 77,
               Width = 470,
               Height = 32,
               Text = title,
               Font = new Font("Segoe UI", 15f, FontStyle.Bold),
               ForeColor = Color.FromArgb(24, 61, 94),
            };
            var status = new Label { Left = 24, Top = 119, Width = 470, Height = 25 };
            var progress = new ProgressBar {
               Left = 24,
               Top = 153,
               Width = 470,
               Height = 7,
               Style = ProgressBarStyle.Marquee,
               MarqueeAnimationSpeed = 25,
            };
            var hint = new Label {
               Left = 24,
               Top = 174,
               Width = 470,
               Height = 36,
               Text = "Az előkészítés folyamatban van. A következő ablak automatikusan megnyílik.",
               Font = new Font("Segoe UI", 9f),
               ForeColor = Color.DimGray,
            };
            var timing = new Label {
               Left = 24,
               Top = 218,
               Width = 470,
               Height = 20,
               Font = new Font("Segoe UI", 9f),
               ForeColor = Color.DimGray,
            };
            form.Controls.AddRange([picture, label, status, progress, hint, timing]);
            // A Forms timer ticks on the UI thread, so the controls are updated only from the
            // thread that owns them.
            using var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (_, _) => {
               lock (gate) {
                  if (disposed) {
                     form.Close();
                     return;
                  }
                  status.Text = phase;
                  progress.Style = totalBytes > 0 ? ProgressBarStyle.Continuous : ProgressBarStyle.Marquee;
                  if (totalBytes > 0) {
                     progress.Value = ProgressPercent(completedBytes, totalBytes);
                  }
                  hint.Text = totalBytes > 0 ? ProgressText(completedBytes, totalBytes) :
                     "Az előkészítés folyamatban van. A következő ablak automatikusan megnyílik.";
                  timing.Text = $"{version}  •  Eltelt idő: {(int)elapsed.Elapsed.TotalSeconds} mp";
               }
            };
            // Closing is cancelled until disposal, so the user cannot dismiss the window; the only
            // close comes from the timer once disposed is set.
            form.FormClosing += (_, eventArgs) => {
               lock (gate) {
                  eventArgs.Cancel = !disposed;
               }
            };
            form.Shown += (_, _) => ready.Set();
            // If Dispose ran before this thread got here, the form is never shown and the method
            // returns at once.
            lock (gate) {
               if (disposed) {
                  ready.Set();
                  return;
               }
            }
            timer.Start();
            Application.Run(form);
         } finally {
            form.Dispose();
         }
      } catch (Exception startupError) {
         Trace.WriteLine("Startup feedback unavailable: " + startupError.GetType().Name);
      } finally {
         ready.Set();
      }
   }

   /// <summary>
   /// A second call returns at once. Join is skipped on the UI thread itself, because that thread
   /// cannot wait for its own end. Otherwise the form closes on the next tick, within about 100 ms,
   /// and the two-second join bounds the wait.
   /// </summary>
   public void Dispose()
   {
      lock (gate) {
         if (disposed) {
            return;
         }
         disposed = true;
      }
      InteractionStarting -= StopForInteraction;
      if (!ReferenceEquals(Thread.CurrentThread, uiThread)) {
         uiThread.Join(2000);
      }
   }
}
