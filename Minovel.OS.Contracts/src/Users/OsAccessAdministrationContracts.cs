/*
 * Defines the shared access-control data shapes: functions, their composite keys and descriptions,
 * access profiles, versioned factory profiles and user-company grants. An OsAccessFunction derives
 * its Key through OsAccessFunctionKey.Compose and its Description through
 * OsAccessFunctionDescriptions.Describe. Both helpers normalize the source code by trimming and
 * upper-casing it, but they only trim the function code. Profiles and grants are plain init-only
 * records with defaults and no validation.
 */
namespace Minovel.OS.Contracts.Users;

/// <summary>Egy Host által megjeleníthető, funkciókódra kulcsolt engedélyjelző.</summary>
public sealed record OsAccessFunction(string ModuleCode, string FunctionCode, string Name)
{
    /// <summary>Az engedély forráskódja; azonos a modulkóddal.</summary>
    public string SourceCode => ModuleCode;

    /// <summary>Forrásból és funkciókódból összetett kulcs.</summary>
    public string Key => OsAccessFunctionKey.Compose(ModuleCode, FunctionCode);

    /// <summary>
    /// Describe always returns text, falling back to a generic sentence for unknown pairs, so this
    /// is never null, although ModuleCode must not be null because Describe calls Trim on it.
    /// </summary>
    public string? Description => OsAccessFunctionDescriptions.Describe(ModuleCode, FunctionCode);
}

public static class OsAccessFunctionDescriptions
{
    /// <summary>
    /// The match key is built like a composed key: for example " evat " and "data.read" give
    /// "EVAT/data.read". Function codes keep their case, so "DATA.READ" falls through to the
    /// default text.
    /// </summary>
    public static string Describe(string sourceCode, string functionCode)
        => $"{sourceCode.Trim().ToUpperInvariant()}/{functionCode.Trim()}" switch
        {
            // OS — közös menü engedélyei
            "OS/OS_SETTINGS" => "Az OS központi beállításai és közös munkaterületei. A saját helyi megjelenítési beállításokhoz nem szükséges.",
            "OS/OS_UPDATES" => "Az Egyedi csomag (hotfix) és a központi frissítési műveletek.",
            "OS/OS_WORKFLOWS" => "A Feladatkezelő és a technikai háttérfolyamatok megtekintése, valamint az adott feladattípus által engedett vezérlés.",
            "OS/OS_CONNECTIONS" => "A Klienskapu és a központi kapcsolati beállítások.",
            "OS/OS_SUPPORT" => "Teljes naplók, részletes diagnosztika és támogatási műveletek.",
            "OS/OS_USER_ACCESS" => "Felhasználók, céghozzárendelések és jogsémák kezelése. Saját jog bővítésére nem használható.",
            // EVAT — az egységes eVAT-séma funkciókészlete
            "EVAT/module.open" => "Az eVAT modul megnyitása. Minden eVAT-ügyviteli funkciót tartalmazó sémánál automatikus alapjog.",
            "EVAT/data.read" => "Céges eVAT-adatok, elkészült eredmények és feladatállapotok megtekintése.",
            "EVAT/data.process" => "NAV-letöltés, dúsítás, számlakép-lekérés és helyi feldolgozás indítása.",
            "EVAT/precheck.run" => "NAV-előellenőrzés indítása; friss személyes azonosítás is szükséges lehet.",
            "EVAT/preparation.run" => "Bevallási adatok előkészítése. A céges adatokhoz szükséges további feltételek megmaradnak.",
            "EVAT/submission.send" => "Végleges bevallás benyújtása. A benyújtási és újraazonosítási feltételeket nem oldja fel.",
            "EVAT/company.settings.manage" => "Az aktuális cég eVAT-paramétereinek, gyakoriságának és forrásainak kezelése.",
            "EVAT/scheduler.manage" => "Tartó megbízások és ütemezések létrehozása, módosítása és lezárása.",
            "EVAT/submission.automatic" => "Automatikus beküldés engedélyezése a külön benyújtási biztonsági szabályokkal.",
            "EVAT/validation.override" => "Ellenőrzési eredmény felülbírálása, ahol az adott munkafolyamat ezt támogatja.",
            _ => "A funkcióhoz tartozó menük és műveletek a szerveroldali jogosultságkapu ellenőrzése után használhatók.",
        };
}

/// <summary>Forrás + funkciókód összetett kulcsa.</summary>
public static class OsAccessFunctionKey
{
    /// <summary>
    /// TryParse rejects any value with more than one separator, so a composed key parses back only
    /// when neither part contains this character.
    /// </summary>
    public const char Separator = '/';

    /// <summary>
    /// Compose(" os ", " OS_SETTINGS ") yields "OS/OS_SETTINGS". A null part becomes empty instead
    /// of throwing.
    /// </summary>
    public static string Compose(string sourceCode, string functionCode)
        => $"{NormalizeSource(sourceCode)}{Separator}{NormalizeFunction(functionCode)}";

    public static bool TryParse(string value, out string sourceCode, out string functionCode)
    {
        // The out values are reset first, so every false return leaves both of them empty.
        sourceCode = string.Empty;
        functionCode = string.Empty;
        if (string.IsNullOrWhiteSpace(value))
        {
            return false;
        }

        int index = value.IndexOf(Separator);
        // This rejects a separator at the start, such as "/x" (empty source), one at the end, such
        // as "EVAT/" (empty function), and a second separator, such as "A/B/C".
        if (index <= 0 || index == value.Length - 1 || value.IndexOf(Separator, index + 1) >= 0)
        {
            return false;
        }

        sourceCode = NormalizeSource(value[..index]);
        functionCode = NormalizeFunction(value[(index + 1)..]);
        // Whitespace-only parts, such as " /x", pass the index checks but trim to empty, so they
        // are rejected here.
        if (sourceCode.Length > 0 && functionCode.Length > 0)
        {
            return true;
        }

        sourceCode = functionCode = string.Empty;
        return false;
    }

    /// <summary>Hiányzó vagy hibás forráskód esetén az alapértelmezett (eVAT) hatókört használja.</summary>
    public static string Normalize(string value, string defaultSource = "EVAT")
        => TryParse(value, out string source, out string function)
            ? Compose(source, function)
            : Compose(defaultSource, value?[(value.LastIndexOf(Separator) + 1)..]);

    /// <summary>
    /// Source codes compare case-insensitively after upper-casing, for example "evat" becomes
    /// "EVAT".
    /// </summary>
    private static string NormalizeSource(string value) => value?.Trim().ToUpperInvariant() ?? string.Empty;

    /// <summary>
    /// Function codes are only trimmed, so keys that differ only in the case of the function code
    /// stay distinct.
    /// </summary>
    private static string NormalizeFunction(string value) => value?.Trim() ?? string.Empty;
}

/// <summary>Jogosultsági profil funkciókészlete.</summary>
public sealed record OsAccessProfile
{
    /// <summary>
    /// Defaults to true, so a profile built without setting it permits opening the module.
    /// </summary>
    public bool AllowsModuleOpen { get; init; } = true;

    public string ModuleCode { get; init; } = "COMMON";

    public string ProfileCode { get; init; } = string.Empty;

    public string Name { get; init; } = string.Empty;

    public bool IsActive { get; init; } = true;

    public bool IsFactory { get; init; }

    public string FactoryVersion { get; init; } = string.Empty;

    /// <summary>Módosított gyári mintát jelöl a felületen.</summary>
    public bool IsModified { get; init; }

    public long EditRevision { get; init; }

    /// <summary>
    /// The suffix appears only when the profile is both factory-made and modified: Name "Admin",
    /// IsFactory true and IsModified false gives just "Admin".
    /// </summary>
    public string DisplayName => Name + (IsFactory && IsModified ? " (módosított)" : string.Empty);

    /// <summary>
    /// Defaults to an empty array rather than null when no functions are assigned.
    /// </summary>
    public IReadOnlyList<string> Functions { get; init; } = Array.Empty<string>();
}

/// <summary>Verzionált gyári jogosultsági minta.</summary>
public sealed record OsFactoryAccessProfile(
    string ProfileCode,
    string Name,
    string FactoryVersion,
    IReadOnlyList<string> Functions);

/// <summary>Felhasználó × cég hozzáférési tétel.</summary>
public sealed record OsCompanyGrant
{
    public Guid UserId { get; init; }

    public Guid CompanyId { get; init; }

    public bool IsActive { get; init; }

    /// <summary>
    /// Both validity bounds are optional and are stored as given; this record never compares them
    /// with each other or with IsActive.
    /// </summary>
    public DateTimeOffset? ValidFromUtc { get; init; }

    public DateTimeOffset? ValidUntilUtc { get; init; }

    /// <summary>
    /// Empty by default when the grant's source is not set.
    /// </summary>
    public string Source { get; init; } = string.Empty;
}
