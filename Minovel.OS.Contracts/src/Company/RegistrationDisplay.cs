/*
 * Registration display values: a type plus a masked key and rental code, each defaulting to null.
 */
using System;

namespace Minovel.OS.Contracts.Company;

 public sealed record RegistrationDisplay(
        string? Type = null,
        string? MaskedKey = null,
        string? MaskedRentalCode = null);
#nullable disable
