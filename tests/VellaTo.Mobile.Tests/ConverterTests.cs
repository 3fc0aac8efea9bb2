/*
 * Calls each converter directly with the invariant culture and checks its output for typical,
 * blank and null input, plus the parameter variants that switch its branches.
 */
using System.Globalization;
using VellaTo.Mobile.Converters;

namespace VellaTo.Mobile.Tests;

public class ConverterTests
{
    private static object? Convert(IValueConverter converter, object? value, object? parameter = null) =>
        converter.Convert(value, typeof(object), parameter, CultureInfo.InvariantCulture);

    [Fact]
    public void The_list_converters_cover_their_branches_and_missing_input()
    {
        // The chip whose parameter equals the current sort gets a different colour from one that
        // does not.
        Assert.NotEqual(Convert(new SortColorConverter(), "title", "title"), Convert(new SortColorConverter(), "latest", "title"));

        Assert.Equal([false, false, true, true],
            new object?[] { null, " ", "x", 3 }.Select(v => (bool)Convert(new IsNotNullConverter(), v)!));

        var category = new CategoryColorConverter();
        // The parameter is "selected|part". Selected fg is white, selected bg equals unselected
        // fg, and unselected bg is that colour at 15% alpha. Different category ids give different
        // colours.
        Assert.Equal(Colors.White, Convert(category, 2, "true|fg"));
        Assert.Equal(Convert(category, 2, "true|bg"), Convert(category, 2, "false|fg"));
        Assert.Equal(0.15f, ((Color)Convert(category, 2, "false|bg")!).Alpha, 2);
        Assert.NotEqual(Convert(category, 2, "true|bg"), Convert(category, 3, "true|bg"));

        // A "false" parameter inverts the result, so empty or null input gives true.
        Assert.Equal([true, false, false, true],
            new[] { ("logo.png", null), ("", null), ("logo.png", "false"), (null, "false") }
                .Select(c => (bool)Convert(new IsNotEmptyConverter(), c.Item1, c.Item2)!));

        // Leading spaces are skipped before taking the letter. Empty or null input gives "?".
        Assert.Equal(["W", "?", "?"], new[] { " web", "", null }.Select(v => Convert(new FirstLetterConverter(), v)));
        Assert.Equal(["On Site", "Part Time", ""],
            new object?[] { "OnSite", "part_time", null }.Select(v => Convert(new StringFormatConverter(), v)));
        // Zero is treated like a missing salary and gives an empty string.
        Assert.Equal(["From TT$8,250", "", ""],
            new object?[] { 8250m, 0m, null }.Select(v => Convert(new SalaryConverter(), v)));
        // The date is built from a day offset. A past date reads "Closed", today "Closes today",
        // and one day uses the singular.
        Assert.Equal(["Closed", "Closes today", "1 day left", "14 days left", ""],
            new object?[] { -3, 0, 1, 14, null }.Select(d =>
                Convert(new ClosingDaysConverter(), d is int days ? DateTime.Today.AddDays(days) : null)));
        Assert.Equal(["♥", "♡"], new object[] { true, false }.Select(v => Convert(new SaveIconConverter(), v)));
    }
}
