/*
 * Decides whether an installer may start an update, repair or recovery, and returns the decision
 * as a Result that carries an exit code. For a client, Check reads a small JSON health document
 * from the server over HTTPS, with a certificate callback pinned to a thumbprint. It passes the
 * text to EvaluateClientHealth, which compares the server's runtime version with the target. For a
 * server or single machine, Check builds the prompt text with Describe. In silent mode it refuses
 * when remote clients exist; otherwise it asks the operator through a caller-supplied callback or
 * ShowServerConfirmation.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Windows.Forms;

namespace Minovel.eVAT.Setup.PackageEntry;

internal static class SetupNetworkUpdateGuard
{
  internal sealed record Result(bool Allowed, string Message,
                                bool UserCancelled = false)
  {
    /// <summary>
    /// Allowed gives 0. A refusal gives 1602 only when UserCancelled is set, which only the
    /// operator-declined path does, and 4 otherwise.
    /// </summary>
    internal int ExitCode => Allowed ? 0 : UserCancelled ? 1602 : 4;
  }

  internal static Result Check(bool isClient, ClientEndpointConfig endpoint,
                               string targetVersion, bool silent,
                               Action<string> log,
                               Func<bool>? confirmServer = null,
                               string? deploymentProfile = null,
                               string operation = "update")
  {
    if (isClient)
    {
      Result clientResult;
      try
      {
        // Rejects a relative or non-HTTPS URL, or one carrying user info, before any connection is
        // made. A null endpoint yields a null string, so TryCreate fails instead of throwing.
        if (!Uri.TryCreate(endpoint?.HealthUrl, UriKind.Absolute, out var uri) ||
            uri.Scheme != Uri.UriSchemeHttps || !string.IsNullOrEmpty(uri.UserInfo))
          return new(false, "A szerver HTTPS-végpontja nem azonosítható. A kliensfrissítés nem indítható.");
        // Redirects are not followed, so the certificate check applies only to the host named in
        // HealthUrl. The callback hands the request host and the configured thumbprint to
        // IsTrusted, and fails when the certificate or URI is absent.
        using var handler = new HttpClientHandler
        {
          AllowAutoRedirect = false,
          ServerCertificateCustomValidationCallback = (request, certificate, _, errors) =>
            certificate != null && request.RequestUri != null &&
            SetupServerCertificateTrust.IsTrusted(
              certificate, request.RequestUri.Host,
              endpoint.CertificateThumbprint, revocationChecked: false,
              errors, chainComplete: false)
        };
        // With ResponseHeadersRead the client timeout ends once headers arrive, so the body read
        // below needs its own 10-second token.
        using var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };
        using var response = client.GetAsync(
          uri, HttpCompletionOption.ResponseHeadersRead).GetAwaiter().GetResult();
        // A non-success status throws HttpRequestException, which the catch turns into a denial.
        response.EnsureSuccessStatusCode();
        using var bounded = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        using var responseStream = response.Content
          .ReadAsStreamAsync(bounded.Token).GetAwaiter().GetResult();
        using var body = new MemoryStream();
        var buffer = new byte[4096];
        int read;
        // Reads in 4096-byte chunks until end of stream. The size test runs before each write, so
        // a body of exactly 65536 bytes is accepted and one more byte throws.
        while ((read = responseStream.ReadAsync(
          buffer.AsMemory(), bounded.Token).AsTask().GetAwaiter().GetResult()) > 0)
        {
          if (body.Length + read > 65536L)
            throw new InvalidDataException("Túl nagy health-válasz.");
          body.Write(buffer, 0, read);
        }
        // The body is decoded as UTF-8 before parsing. Malformed JSON throws JsonException, which
        // is handled below.
        clientResult = EvaluateClientHealth(
          targetVersion, System.Text.Encoding.UTF8.GetString(body.ToArray()));
        // Prefixes the server host to the evaluation message and leaves Allowed unchanged.
        clientResult = clientResult with
        {
          Message = $"Szerver: {uri.Host}. " + clientResult.Message
        };
      }
      catch (Exception exc) when (exc is HttpRequestException or IOException or InvalidDataException or
        OperationCanceledException or JsonException or ArgumentException)
      {
        // Network failures, timeouts, bad status, an oversized body and unparsable JSON all become
        // the same denial without UserCancelled, so ExitCode is 4.
        clientResult = new(false,
          "A szerver futó verziója nem igazolható. Ellenőrizze a szerver és a hálózat " +
          "állapotát, majd először a szerveren frissítsen. " +
          "A kliensfrissítés nem kezdődött el.");
      }
      log(clientResult.Message);
      return clientResult;
    }

    // Check always asks Describe for the non-client variant. A null profile counts as
    // client-server, which makes RemoteClients true.
    var prompt = Describe(deploymentProfile ?? "client-server", operation, false);
    if (!prompt.Supported)
      return new(false, "A megőrzött telepítési profil nem igazolható; a művelet nem indítható.");
    // Silent mode may proceed only for a verified single-machine profile. With remote clients it
    // refuses, because nobody is present to confirm those clients are closed.
    if (silent && !prompt.RemoteClients)
      return new(true, "Igazolt egygépes karbantartás; a helyi alkalmazás- és " +
        "fájlhasználati őrök következnek.");
    if (silent)
    {
      log("A hálózati modulok állapota nem igazolható; kézi megerősítés " +
          "szükséges. A csendes frissítés nem kezdődött el.");
      return new(false, "A hálózati modulok állapota nem igazolható; kézi " +
          "megerősítés szükséges. A csendes frissítés nem kezdődött el.");
    }
    var waitMessage = prompt.RemoteClients ?
      "A hálózati karbantartás a külön gépek alkalmazásainak bezárási " +
      "megerősítésére vár." : "A helyi karbantartás kezelői megerősítésre vár.";
    log(waitMessage);
    SetupStartupFeedback.BeforeInteraction(waitMessage);
    // A caller-supplied confirmServer replaces the dialog, so the decision can be made without
    // opening a window.
    var confirmed = (confirmServer ?? (() => ShowServerConfirmation(prompt))).Invoke();
    var resultMessage = prompt.RemoteClients
      ? confirmed
        ? "A kezelő megerősítette a távoli modulok kézi bezárását; ez nem hálózati fájlzár-igazolás."
        : "A kezelő nem erősítette meg a távoli modulok bezárását. A karbantartás nem kezdődött el."
      : confirmed
        ? "A kezelő megerősítette a helyi karbantartást; a helyi alkalmazás- és fájlhasználati őrök következnek."
        : "A helyi karbantartás nem kezdődött el.";
    log(resultMessage);
    // A decline sets UserCancelled, which turns exit code 4 into 1602.
    return new Result(confirmed, resultMessage, !confirmed);
  }

  /// <summary>
  /// No is the default button, so pressing Enter declines.
  /// </summary>
  private static bool ShowServerConfirmation(MaintenancePrompt prompt)
  {
    var text = prompt.Body + "\n\n" + prompt.Question;
    using var iconStream = typeof(SetupNetworkUpdateGuard).Assembly
      .GetManifestResourceStream("Minovel.Setup.StartupIcon.ico");
    using var setupIcon = iconStream is null ? null : new Icon(iconStream);
    // The invisible, topmost 1x1 owner gives the message box a parent that stays in front of other
    // windows. It carries the setup icon when the resource exists, and finally closes it whatever
    // the answer.
    using var owner = new Form
    {
      Icon = setupIcon,
      Width = 1,
      Height = 1,
      FormBorderStyle = FormBorderStyle.None,
      ShowInTaskbar = false,
      TopMost = true,
      Opacity = 0,
      StartPosition = FormStartPosition.CenterScreen
    };
    try
    {
      owner.Show();
      owner.Activate();
      return MessageBox.Show(owner, text, prompt.Title,
          MessageBoxButtons.YesNo, MessageBoxIcon.Warning,
          MessageBoxDefaultButton.Button2) == DialogResult.Yes;
    }
    finally
    {
      owner.Close();
    }
  }

  internal sealed record MaintenancePrompt(bool Supported, bool RemoteClients,
    string Title, string Body, string Question);

  /// <summary>
  /// Profile and operation are compared ignoring case. An unknown profile, or single-machine on a
  /// client, returns Supported false with empty text. Any operation other than repair or recovery
  /// is treated as an update: "update" with "single-machine" gives the local update title and the
  /// update question.
  /// </summary>
  internal static MaintenancePrompt Describe(string profile, string operation, bool isClient)
  {
    var single = profile.Equals("single-machine", StringComparison.OrdinalIgnoreCase);
    var multi = profile.Equals("client-server", StringComparison.OrdinalIgnoreCase);
    var repair = operation.Equals("repair", StringComparison.OrdinalIgnoreCase);
    var recovery = operation.Equals("recovery", StringComparison.OrdinalIgnoreCase);
    if ((!single && !multi) || (single && isClient))
      return new(false, false, "Ismeretlen telepítési profil", "", "");
    var title = recovery ? "Félbemaradt frissítés helyreállítása"
      : repair ? $"Infotéka OS/eVAT {(single ? "helyi" : "hálózati")} javítása"
      : single ? "Infotéka OS/eVAT helyi frissítése"
      : "Hálózati frissítés – szerver először";
    var body = (repair || recovery
      ? "A telepítő ezen a gépen helyreállítja a telepített programösszetevőket és " +
        "ellenőrzi a meglévő beállításokat. A meglévő adatbázist és beállításokat nem " +
        "cseréli új, üres rendszerre."
      : "A telepítő ezen a gépen frissíti a telepített OS/eVAT programösszetevőket.") +
      "\n\nMentse a munkát. A helyi OS/eVAT-példányokat – más Windows-munkamenetekben " +
      "is – megpróbálja szabályosan bezárni. Ha valamelyik nyitva marad, külön jelzi. " +
      "A helyi OS szolgáltatás a művelet idejére leállhat.";
    if (multi)
      body += isClient
        ? "\n\nEz a gép hálózati kliens; a megfelelő szerverhez és verzióhoz kötés ellenőrzése megmarad."
        : "\n\nA külön gépeken futó klienseket a telepítő nem tudja ellenőrizni vagy " +
          "bezárni. Zárják be rajtuk az OS/eVAT-ot, vagy erősítse meg, hogy nincsenek " +
          "ilyen kliensek. A szerver után a klienseket külön kell frissíteni.";
    // RemoteClients is true only for client-server on a non-client machine, which is exactly the
    // case where Check must get confirmation or refuse in silent mode.
    return new(true, multi && !isClient, title, body,
      recovery ? "Indulhat a helyreállítás?" : repair ? "Indulhat a javítás?" : "Indulhat a frissítés?");
  }

  internal static Result EvaluateClientHealth(string targetVersion, string healthJson)
  {
    using var document = JsonDocument.Parse(healthJson);
    if (document.RootElement.ValueKind != JsonValueKind.Object)
      return new(false, "A szerver tényleges futó verziója nem azonosítható. " +
        "A kliensfrissítés nem indítható.");
    // runtimeVersion counts only when it is a JSON string. Any other kind leaves runtime null, so
    // TryParse below fails.
    string? runtime = document.RootElement.TryGetProperty("runtimeVersion", out var rv) &&
                      rv.ValueKind == JsonValueKind.String ? rv.GetString() : null;
    // Versions compare component by component, so "2.4" and "2.4.0" are unequal and are denied as
    // a mismatch.
    if (!Version.TryParse(targetVersion, out var target) ||
        !Version.TryParse(runtime, out var actual))
      return new(false, "A szerver tényleges futó verziója nem azonosítható. " +
        "Először frissítse a szervert, majd indítsa újra a kliensfrissítést.");
    // updateReady is consulted only when the versions match, and when present it must be literally
    // true. For target 3.1.0 and runtime 3.1.0, updateReady false gives a waiting denial, while an
    // absent updateReady allows.
    if (target == actual && document.RootElement.TryGetProperty("updateReady", out var ready) &&
        ready.ValueKind is not JsonValueKind.True)
      return new(false, "A szerver a célverziót futtatja, de még nem áll készen. " +
        "A kliensfrissítés vár.");
    return target == actual
      ? new(true, $"A szerver futó verziója megfelel a klienscsomagnak: {actual}.")
      : new(false, $"A szerver futó verziója: {actual}; a klienscsomaghoz elvárt " +
        $"szerververzió: {target}. Először a szervert frissítse a megfelelő kiadásra, " +
        $"majd a klienseket. Az eltéréshez nincs igazolt kompatibilitási kivétel; a " +
        $"kliensfrissítés nem kezdődött el.");
  }
}

/// <summary>
/// Check contacts HealthUrl only if it is an absolute HTTPS URL without user info.
/// CertificateThumbprint goes to the certificate trust check.
/// </summary>
internal sealed record ClientEndpointConfig(
    string HealthUrl, string CertificateThumbprint,
    string VpnConnectionName = "", bool VpnRequired = false);
