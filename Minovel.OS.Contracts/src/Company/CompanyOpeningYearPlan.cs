/*
 * One company's plan for a given year: a custom flag and a list of date segments.
 */
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Company;

public sealed record CompanyOpeningYearPlan(
    string CompanyId,
    int Year,
    bool IsCustom,
    IReadOnlyList<CompanyOpeningYearSegment> Segments);
