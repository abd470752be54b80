/*
 * Wraps a list of per-company opening detail items as one response payload.
 */
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Company;

public sealed record CompanyOpeningDetailsResponse(
    IReadOnlyList<CompanyOpeningDetailsItem> Items);
