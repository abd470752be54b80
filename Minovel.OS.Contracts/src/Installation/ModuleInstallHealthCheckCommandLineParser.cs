/*
 * Turns the arguments of the test-install command into a ModuleInstallHealthCheckRequest and a
 * list of problems, without throwing on bad input. Parse walks the arguments once and matches
 * option names case-insensitively. It builds the request by copying the immutable record with each
 * option it recognises, so a repeated option keeps its last value. Options that take a value call
 * TryReadValue, which moves the shared loop index past that value.
 */
using System;
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Installation;

public sealed class ModuleInstallHealthCheckCommandLineParser
{
    public ModuleInstallHealthCheckCommandLineParseResult Parse(IReadOnlyList<string> args)
    {
        ArgumentNullException.ThrowIfNull(args);

        var issues = new List<string>();
        var request = new ModuleInstallHealthCheckRequest();

        for (var index = 0; index < args.Count; index++)
        {
            var argument = args[index];
            // The command word may appear at any position and is skipped, so 'test-install -m
            // eVAT' and '-m eVAT' parse the same.
            if (argument.Equals("test-install", StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            if (argument.Equals("--module", StringComparison.OrdinalIgnoreCase) ||
                argument.Equals("-m", StringComparison.OrdinalIgnoreCase))
            {
                // TryReadValue leaves index on the value, so the loop's increment lands on the
                // next token; ['-m','eVAT','--json'] reads eVAT and continues at '--json'.
                if (TryReadValue(args, ref index, argument, issues, out var moduleId))
                {
                    request = request with { ModuleId = moduleId };
                }

                continue;
            }

            if (argument.Equals("--infinst", StringComparison.OrdinalIgnoreCase) ||
                argument.Equals("-i", StringComparison.OrdinalIgnoreCase))
            {
                if (TryReadValue(args, ref index, argument, issues, out var infinstPath))
                {
                    request = request with { InfinstPath = infinstPath };
                }

                continue;
            }

            if (argument.Equals("--support-on-failure", StringComparison.OrdinalIgnoreCase))
            {
                request = request with { CreateSupportPackageOnFailure = true };
                continue;
            }

            if (argument.Equals("--output", StringComparison.OrdinalIgnoreCase))
            {
                if (TryReadValue(args, ref index, argument, issues, out var output))
                {
                    // "text" clears OutputJson, so "--json --output text" produces text.
                    if (output.Equals("json", StringComparison.OrdinalIgnoreCase) ||
                        output.Equals("text", StringComparison.OrdinalIgnoreCase))
                    {
                        request = request with { OutputJson = output.Equals("json", StringComparison.OrdinalIgnoreCase) };
                    }
                    else
                    {
                        issues.Add("The --output value must be 'text' or 'json'.");
                    }
                }

                continue;
            }

            if (argument.Equals("--json", StringComparison.OrdinalIgnoreCase))
            {
                request = request with { OutputJson = true };
                continue;
            }

            // Anything unmatched, such as a stray word after a flag in '--json x', becomes an
            // issue, and parsing goes on so that every problem is reported together.
            issues.Add("Unknown argument '" + argument + "'.");
        }

        // The request starts with ModuleId 'eVAT', so this only fires when an explicit value is
        // empty or whitespace, as in '-m ""'.
        if (string.IsNullOrWhiteSpace(request.ModuleId))
        {
            issues.Add("The module id cannot be empty.");
        }

        return new ModuleInstallHealthCheckCommandLineParseResult
        {
            Request = request,
            Issues = issues
        };
    }

    /// <summary>
    /// Fails with an issue when the option is the last argument or the next token starts with '-'.
    /// In the second case index has already moved onto that token, so the loop resumes after it.
    /// </summary>
    private static bool TryReadValue(
        IReadOnlyList<string> args,
        ref int index,
        string optionName,
        List<string> issues,
        out string value)
    {
        if (index + 1 >= args.Count)
        {
            issues.Add("Option '" + optionName + "' requires a value.");
            value = string.Empty;
            return false;
        }

        value = args[++index];
        if (value.StartsWith("-", StringComparison.Ordinal))
        {
            issues.Add("Option '" + optionName + "' requires a value.");
            value = string.Empty;
            return false;
        }

        return true;
    }
}

public sealed record ModuleInstallHealthCheckCommandLineParseResult
{
    public required ModuleInstallHealthCheckRequest Request { get; init; }

    public IReadOnlyList<string> Issues { get; init; } = Array.Empty<string>();

    /// <summary>
    /// Depends only on Issues; the request is returned even when this is false.
    /// </summary>
    public bool Succeeded => Issues.Count == 0;
}
