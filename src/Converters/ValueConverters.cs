using System.Globalization;
using System.Text.RegularExpressions;

namespace VellaTo.Mobile.Converters;

// Brand colours, as in Resources/Styles/Colors.xaml.
internal static class Brand
{
    public static readonly Color Primary = Color.FromArgb("#4F46E5");
    public static readonly Color Accent = Color.FromArgb("#06B6D4");
    public static readonly Color Success = Color.FromArgb("#10B981");
    public static readonly Color Warning = Color.FromArgb("#F59E0B");
    public static readonly Color Danger = Color.FromArgb("#EF4444");
    public static readonly Color PrimaryDark = Color.FromArgb("#3730A3");
    public static readonly Color Gray400 = Color.FromArgb("#9CA3AF");
}

public abstract class OneWayConverter : IValueConverter
{
    public abstract object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture);

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}

/// <summary>The sort chip whose sort (the parameter) is the selected one is coloured.</summary>
public class SortColorConverter : OneWayConverter
{
    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        Equals(value as string, parameter as string) ? Brand.Primary : Brand.Gray400;
}

/// <summary>False for null and for a blank string.</summary>
public class IsNotNullConverter : OneWayConverter
{
    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is string text ? !string.IsNullOrWhiteSpace(text) : value != null;
}

/// <summary>
/// Each category Id has a colour of its own. The parameter is 'filled|part': a filled chip has the
/// colour behind white text; an unfilled one has a light tint of it behind text in the colour.
/// </summary>
public class CategoryColorConverter : OneWayConverter
{
    private static readonly Color[] Palette =
        [Brand.Primary, Brand.Accent, Brand.Success, Brand.Warning, Brand.Danger, Brand.PrimaryDark];

    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var color = Palette[Math.Abs(value is int id ? id : 0) % Palette.Length];
        var parts = (parameter as string ?? "true|bg").Split('|');
        var filled = parts[0] == "true";
        return parts.ElementAtOrDefault(1) == "fg"
            ? filled ? Colors.White : color
            : filled ? color : color.WithAlpha(0.15f);
    }
}

/// <summary>Whether the text is there; the parameter 'false' asks whether it is missing.</summary>
public class IsNotEmptyConverter : OneWayConverter
{
    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        string.IsNullOrWhiteSpace(value as string) == (parameter as string == "false");
}

public class FirstLetterConverter : OneWayConverter
{
    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is string text && !string.IsNullOrWhiteSpace(text)
            ? text.Trim()[..1].ToUpper(culture)
            : "?";
}

/// <summary>An identifier such as "OnSite" or "on_site" as words: "On Site".</summary>
public class StringFormatConverter : OneWayConverter
{
    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is string text
            ? culture.TextInfo.ToTitleCase(Regex.Replace(text, "(?<=[a-z])(?=[A-Z])|[_-]+", " ").Trim())
            : string.Empty;
}

public class SalaryConverter : OneWayConverter
{
    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is decimal salary && salary > 0 ? $"From TT${salary.ToString("N0", culture)}" : string.Empty;
}

/// <summary>The closing countdown, for the list and the detail page alike.</summary>
public class ClosingDaysConverter : OneWayConverter
{
    public static (string Text, Color Color) Countdown(DateTime? closingDate)
    {
        if (closingDate is not { } closing)
            return (string.Empty, Brand.Success);

        var days = (closing.Date - DateTime.Today).Days;
        return days switch
        {
            < 0 => ("Closed", Brand.Danger),
            0 => ("Closes today", Brand.Warning),
            1 => ("1 day left", Brand.Warning),
            <= 7 => ($"{days} days left", Brand.Warning),
            _ => ($"{days} days left", Brand.Success)
        };
    }

    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        Countdown(value as DateTime?).Text;
}

public class SaveIconConverter : OneWayConverter
{
    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is true ? "♥" : "♡";
}
