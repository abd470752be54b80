/*
 * A coded issue with a message; IsTechnical is false unless given.
 */
namespace Minovel.OS.Contracts.Parameterization;

public sealed record ParameterizationIssue(string Code, string Message, bool IsTechnical = false);
