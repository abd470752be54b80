/*
 * Per-company opening data: period statuses and a year plan, each paired with an availability
 * flag.
 */
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Company;

public sealed record CompanyOpeningDetailsItem(
    string CompanyId,
    bool StatusesAvailable,
    IReadOnlyList<CompanyOpeningPeriodStatus> Statuses,
    bool YearPlanAvailable,
    CompanyOpeningYearPlan Plan);
