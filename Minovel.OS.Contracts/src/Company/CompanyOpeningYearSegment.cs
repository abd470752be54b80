/*
 * One date range, FromDate to ToDate, tagged with its integer VatIntervalType.
 */
using System;

namespace Minovel.OS.Contracts.Company;

public sealed record CompanyOpeningYearSegment(
    DateOnly FromDate,
    DateOnly ToDate,
    int VatIntervalType);
