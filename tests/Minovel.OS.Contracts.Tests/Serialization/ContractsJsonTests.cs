/*
 * Checks ContractsJson.DefaultOptions against the contracts assembly. Every exported concrete
 * class whose name ends in Request, Response or Envelope is filled by the reflective Sample
 * builder. It is then serialized, read back and serialized again, and the two JSON strings must
 * match. Further cases pin camel-case names, enums written as numbers or as names depending on
 * their type, case-insensitive reading of positional records that keeps parameter defaults, and
 * refusal of a missing required member.
 */
using System.Collections;
using System.Reflection;
using System.Text.Json;
using Minovel.OS.Contracts.Parameterization;
using Minovel.OS.Contracts.Scheduler;
using Minovel.OS.Contracts.Serialization;

namespace Minovel.OS.Contracts.Tests.Serialization;

public class ContractsJsonTests
{
    private static readonly JsonSerializerOptions Options = ContractsJson.DefaultOptions;

    /// <summary>
    /// Types are found by name suffix, excluding abstract classes and open generics, and sorted by
    /// full name so the theory cases have a stable order.
    /// </summary>
    public static TheoryData<Type> RequestAndResponseTypes() => new(typeof(ContractsJson).Assembly.GetExportedTypes()
        .Where(type => type is { IsClass: true, IsAbstract: false, IsGenericTypeDefinition: false }
                       && (type.Name.EndsWith("Request") || type.Name.EndsWith("Response") || type.Name.EndsWith("Envelope")))
        .OrderBy(type => type.FullName));

    [Theory]
    [MemberData(nameof(RequestAndResponseTypes))]
    public void Request_and_response_records_round_trip(Type type)
    {
        var json = JsonSerializer.Serialize(Sample(type, 0), type, Options);

        var read = JsonSerializer.Deserialize(json, type, Options);

        // The records are compared as JSON text, since records holding arrays or collections
        // compare those by reference and would not equal their copies.
        Assert.Equal(json, JsonSerializer.Serialize(read, type, Options));
    }

    [Fact]
    public void Names_are_camel_case_and_enums_follow_their_own_attributes()
    {
        var result = new SchedulerRunTargetResult
        {
            RunId = "r1", CapabilityId = "c1", TaskId = "t1", TargetId = "g1",
            TargetKind = SchedulerTargetKind.App,
            NotificationSeverity = SchedulerNotificationSeverity.Success,
            StartedAtUtc = new DateTimeOffset(2026, 3, 1, 8, 0, 0, TimeSpan.Zero),
        };

        var json = JsonSerializer.Serialize(result, Options);

        // TargetKind.App is written as 1 and NotificationSeverity as its name. State, never set
        // here, still serializes as 2.
        Assert.Contains("\"targetKind\":1", json);
        Assert.Contains("\"notificationSeverity\":\"Success\"", json);
        Assert.Contains("\"state\":2", json);
        Assert.Equal(result, JsonSerializer.Deserialize<SchedulerRunTargetResult>(json, Options));
        // NewsSourceRunStatus is written as its name.
        Assert.Equal("\"Unknown\"", JsonSerializer.Serialize(NewsSourceRunStatus.Unknown, Options));
    }

    [Fact]
    public void Positional_record_reads_any_name_case_and_keeps_parameter_defaults()
    {
        var issue = new ParameterizationIssue("P01", "m1", IsTechnical: true);

        var json = JsonSerializer.Serialize(issue, Options);

        Assert.Equal("{\"code\":\"P01\",\"message\":\"m1\",\"isTechnical\":true}", json);
        Assert.Equal(issue, JsonSerializer.Deserialize<ParameterizationIssue>(json, Options));
        // "Code" and "MESSAGE" bind regardless of case. The omitted IsTechnical takes the
        // constructor's default, so the result equals ParameterizationIssue("P01", "m").
        Assert.Equal(
            new ParameterizationIssue("P01", "m"),
            JsonSerializer.Deserialize<ParameterizationIssue>("{\"Code\":\"P01\",\"MESSAGE\":\"m\"}", Options));
    }

    [Fact]
    public void Missing_required_member_is_refused()
    {
        // Only "kind" is given, so a required member is missing and deserialization throws
        // JsonException.
        Assert.Throws<JsonException>(() => JsonSerializer.Deserialize<SchedulerTaskTarget>("{\"kind\":2}", Options));
    }

    /// <summary>Builds a value with every settable member filled, through the widest public constructor.</summary>
    private static object? Sample(Type type, int depth)
    {
        // Unwraps Nullable<T>, so an int? member gets the same sample as an int.
        type = Nullable.GetUnderlyingType(type) ?? type;
        if (type == typeof(string)) return "x1";
        if (type == typeof(bool)) return true;
        // Enum.GetValues orders by value, so this picks the highest declared value.
        if (type.IsEnum) return Enum.GetValues(type).Cast<object>().Last();
        if (type.IsPrimitive || type == typeof(decimal)) return Convert.ChangeType(7, type);
        if (type == typeof(Guid)) return Guid.Parse("0f8fad5b-d9cb-469f-a165-70867728950e");
        // A non-zero offset, so the round trip must keep the offset and not only the instant.
        if (type == typeof(DateTimeOffset)) return new DateTimeOffset(2026, 3, 1, 8, 30, 0, TimeSpan.FromHours(1));
        if (type == typeof(DateTime)) return new DateTime(2026, 3, 1, 8, 30, 0, DateTimeKind.Utc);
        if (type == typeof(DateOnly)) return new DateOnly(2026, 3, 1);
        if (type == typeof(TimeOnly)) return new TimeOnly(8, 30);
        if (type == typeof(TimeSpan)) return TimeSpan.FromMinutes(90);
        if (type == typeof(Uri)) return new Uri("https://example.test/a");
        if (type == typeof(JsonElement) || type == typeof(object)) return JsonDocument.Parse("{\"a\":1}").RootElement;
        if (type.IsArray)
        {
            var array = Array.CreateInstance(type.GetElementType()!, 1);
            array.SetValue(Sample(type.GetElementType()!, depth + 1), 0);
            return array;
        }
        // A generic enumerable with two type arguments is filled as a Dictionary. Other generic
        // enumerables become a HashSet when the type name contains "Set", and a List otherwise.
        // Interface-typed members accept these concrete types.
        if (type.IsGenericType && typeof(IEnumerable).IsAssignableFrom(type))
        {
            var arguments = type.GetGenericArguments();
            if (arguments.Length == 2)
            {
                var dictionary = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(arguments))!;
                dictionary.Add(Sample(arguments[0], depth + 1)!, Sample(arguments[1], depth + 1));
                return dictionary;
            }
            var set = type.Name.Contains("Set") ? typeof(HashSet<>) : typeof(List<>);
            return Collection(set, arguments[0], depth);
        }
        // Past depth 4, nested complex types become null, which ends the recursion for types that
        // contain themselves.
        if (depth > 4) return null;
        // The public constructor with the most parameters is used, and each argument gets its own
        // sample.
        var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
        var value = constructor.Invoke(constructor.GetParameters().Select(p => Sample(p.ParameterType, depth + 1)).ToArray());
        // Every public settable, non-indexed property is then set as well. This includes init-only
        // setters, and it overwrites what the constructor stored.
        foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                     .Where(p => p.SetMethod is { IsPublic: true } && p.GetIndexParameters().Length == 0))
        {
            property.SetValue(value, Sample(property.PropertyType, depth + 1));
        }
        return value;
    }

    /// <summary>
    /// Creates List&lt;T&gt; or HashSet&lt;T&gt; through reflection and adds one sample element,
    /// but only while depth is at most 4.
    /// </summary>
    private static object Collection(Type collection, Type element, int depth)
    {
        var result = Activator.CreateInstance(collection.MakeGenericType(element))!;
        if (depth <= 4) result.GetType().GetMethod("Add")!.Invoke(result, [Sample(element, depth + 1)]);
        return result;
    }
}
