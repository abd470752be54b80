/*
 * Checks the installed client's public health endpoint over HTTPS and maps the outcome to an exit
 * code and a message. The profile overload reads and parses an installation profile and confirms
 * an active installation root and a supported baseline. It then passes the profile's health URL
 * and certificate thumbprint to the URI overload. That overload sends one GET request, adds device
 * proof headers when local device state allows, and reads a size-bounded body. It then turns three
 * JSON fields and a service header into an identity through PublicServiceDiscovery, while
 * CreateClient supplies the default client, which refuses redirects and pins the server
 * certificate to the exact health URL.
 */
using System.Net;
using System.Net.Http.Json;
using Minovel.eVAT.Setup.PackageEntry.DeviceProof;
using Minovel.OS.Contracts.Installation;
using Minovel.OS.Contracts.Klienskapu;

namespace Minovel.eVAT.Setup.PackageEntry;

/// <summary>Reads the installed client's public maintenance health, also without a manifest PIN.</summary>
internal static class PublicClientMaintenanceHealth
{
   /// <summary>
   /// Upper bound for the health response body, enforced both on the declared Content-Length and on
   /// the bytes actually read.
   /// </summary>
   private const int MaximumHealthBytes = 65_536;

   /// <summary>
   /// The profile is opened with read sharing, so other readers are not blocked, and is parsed in
   /// full before any check runs.
   /// </summary>
   internal static async Task<(int ExitCode, string Message)> ReadAsync(
      string profilePath,
      KlienskapuDeviceStateStore stateStore,
      Func<Uri, string, HttpClient>? createClient = null)
   {
      const int identityInvalid = 1;
      using var profileStream = new FileStream(profilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
      using var profileReader = new StreamReader(profileStream);
      var profile = new InfinstParser().Parse(
         await profileReader.ReadToEndAsync(CancellationToken.None).ConfigureAwait(false));
      if (await SetupInstallationState.ActiveRootAsync(profile.InstallationRootPath,
            CancellationToken.None).ConfigureAwait(false) is null) {
         return (InstallationCompletionState.RootNotInstalledExitCode,
            $"Az Minovel nem található a telepítési könyvtárban: {profile.InstallationRootPath}");
      }
      // Only these four baseline kinds carry a public client maintenance view; any other value
      // ends the call with code 1.
      if (profile.Baseline is not (BaselineKind.HostedAppletOnly or BaselineKind.ClientPackageOnly
            or BaselineKind.HostedAppletThenClientPackage or BaselineKind.ClientPackageThenHostedApplet)) {
         return (identityInvalid, "Az indítás nem hordoz nyilvános kliens-karbantartási nézetet.");
      }
      if (new UriBuilder(profile.HealthUrl) { Scheme = Uri.UriSchemeHttps, Port = -1 }.Uri != profile.HealthUrl) {
         return (identityInvalid, "Nyilvános állapotnézet: biztonságtalan cél.");
      }
      return await ReadAsync(profile.HealthUrl, profile.CertificateThumbprint, stateStore, createClient).ConfigureAwait(false);
   }

   /// <summary>
   /// Exit codes are 0 when the identity is verified, 1 when the identity is invalid, 3 when the
   /// target is unsafe, and 5 when the service is unavailable or the response is malformed. A null
   /// pin is passed to the client factory as an empty string.
   /// </summary>
   internal static async Task<(int ExitCode, string Message)> ReadAsync(
      Uri health,
      string? pin,
      KlienskapuDeviceStateStore stateStore,
      Func<Uri, string, HttpClient>? createClient = null)
   {
      const int verified = 0;
      const int identityInvalid = 1;
      const int unsafeHealth = 3;
      const int unavailable = 5;
      {
         if (new UriBuilder(health) { Scheme = Uri.UriSchemeHttps, Port = -1 }.Uri != health) {
            return (unsafeHealth, "Nyilvános állapotnézet: biztonságtalan cél.");
         }
         using var readinessClient = (createClient ?? CreateClient)(health, pin ?? string.Empty);
         using var request = new HttpRequestMessage(HttpMethod.Get, health);
         // The request is sent whether or not proof headers were attached; the result only reports
         // whether they were.
         _ = TryAttachApprovedProof(stateStore, readinessClient, request);
         // The single 15-second token covers sending, streaming the body and parsing the JSON.
         using var cancellation = new CancellationTokenSource(TimeSpan.FromSeconds(15));
         using var response = await readinessClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead,
            cancellation.Token).ConfigureAwait(false);
         if (response.StatusCode != HttpStatusCode.OK) {
            return (unavailable, $"Sikertelen kliens-állapotnézet-ellenőrzés: {response.StatusCode}.");
         }
         var length = response.Content.Headers.ContentLength;
         // A missing, zero, negative or oversized Content-Length is refused before any of the body
         // is read.
         if (length is null || length <= 0 || length > MaximumHealthBytes) {
            return (unavailable, "Érvénytelen kliens-állapotnézet mérete.");
         }
         byte[] body;
         using (var responseStream = await response.Content.ReadAsStreamAsync(cancellation.Token)
            .ConfigureAwait(false)) {
            using var bounded = new MemoryStream((int)length.Value);
            var buffer = new byte[8_192];
            while (true) {
               // Each read asks for at most the bytes left up to one past the limit. Once 65,537
               // bytes are buffered, the count becomes zero and the loop ends. An overlong body
               // therefore stops early and then fails the length comparison below.
               var read = await responseStream.ReadAsync(buffer.AsMemory(0, Math.Min(buffer.Length,
                  MaximumHealthBytes + 1 - (int)bounded.Length)), cancellation.Token).ConfigureAwait(false);
               if (read == 0) {
                  break;
               }
               bounded.Write(buffer, 0, read);
            }
            body = bounded.ToArray();
         }
         // Catches a body shorter or longer than the declared length. For example, a declared
         // 1,000 bytes with 1,200 received gives code 5.
         if (body.Length != length) {
            return (unavailable, "A kliens-állapotnézet mérete nem egyezik.");
         }
         var service = response.Headers.TryGetValues("X-Eny-Service", out var services)
            ? services.Single() : null;
         string? payload;
         try {
            using var bodyStream = new MemoryStream(body);
            using var document = await System.Text.Json.JsonDocument.ParseAsync(bodyStream,
               cancellationToken: cancellation.Token).ConfigureAwait(false);
            var root = document.RootElement;
            // A missing property throws KeyNotFoundException and a non-string value throws
            // InvalidOperationException; both are caught below, like malformed JSON, and count as
            // an invalid identity.
            payload = Minovel.OS.Contracts.Http.PublicServiceDiscovery.TryCreateIdentity(service,
               root.GetProperty("applet_identifier").GetString(),
               root.GetProperty("executable_version").GetString(),
               root.GetProperty("installation_state").GetString());
         } catch (Exception error) when (error is System.Text.Json.JsonException or InvalidOperationException
            or KeyNotFoundException) {
            payload = null;
         }
         return payload is null
            ? (identityInvalid, "Érvénytelen kliens-azonosító a lezárás kiadásában.")
            : (verified, "Jóváhagyott kliens-azonosító ellenőrzve.");
      }
   }

   /// <summary>
   ///    Attaches device proof only for a verified device of the expected environment;
   ///    unreadable local state is skipped.
   /// </summary>
   private static bool TryAttachApprovedProof(
      KlienskapuDeviceStateStore stateStore,
      HttpClient http,
      HttpRequestMessage request)
   {
      try {
         var state = stateStore.Load();
         // Only a verified, non-empty device of the "minovel-os" environment gets proof headers.
         if (state?.DeviceId is not { } deviceId || state.LastStatus != KlienskapuDeviceStatus.Verified
            || deviceId == Guid.Empty
            || !string.Equals(state.EnvironmentId, "minovel-os",
               StringComparison.OrdinalIgnoreCase)) {
            return false;
         }
         new KlienskapuDeviceClient(http, stateStore).AttachProofHeaders(
            request, KlienskapuAccessChannel.PublicClientMaintenanceHealth);
         // The proof only counts if the headers now on the request name exactly this device id in
         // "D" format and the stored environment id.
         return request.Headers.TryGetValues("X-Klienskapu-Device-Id", out var deviceHeaders)
            && deviceHeaders.Single() == deviceId.ToString("D")
            && request.Headers.TryGetValues("X-Klienskapu-Environment-Id", out var environmentHeaders)
            && string.Equals(environmentHeaders.Single(), state.EnvironmentId, StringComparison.Ordinal);
      } catch (Exception error) when (error is System.Security.Cryptography.CryptographicException
         or IOException or UnauthorizedAccessException or System.Security.SecurityException
         or System.Text.Json.JsonException or InvalidOperationException or ArgumentException or FormatException) {
         // Failures while loading state or building the proof are swallowed, so the health request
         // goes out without proof headers.
         return false;
      }
   }

   internal static HttpClient CreateClient(Uri health, string pin)
   {
      // Redirects are disabled, so the certificate callback only ever sees the original health
      // URL. The callback accepts a certificate only for that exact URI and only when IsTrusted
      // accepts it for the host, the pin and the platform's validation errors.
      var handler = new HttpClientHandler {
         AllowAutoRedirect = false,
         ServerCertificateCustomValidationCallback = (request, certificate, _, errors) =>
            certificate is not null && request.RequestUri == health
            && SetupServerCertificateTrust.IsTrusted(certificate, health.Host, pin, false,
               errors, redirected: false),
      };
      return new HttpClient(handler);
   }
}
