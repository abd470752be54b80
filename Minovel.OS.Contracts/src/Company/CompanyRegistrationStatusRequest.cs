/*
 * Request payload holding only the company identifier for a registration status lookup.
 */
namespace Minovel.OS.Contracts.Company;

public sealed record CompanyRegistrationStatusRequest(string CompanyId);
#nullable disable
