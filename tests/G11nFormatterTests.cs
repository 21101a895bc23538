/*
 * Checks G11nFormatter.FormatMAString, which replaces each {{format VALUE "TYPE" ...}} token in a
 * message with the value formatted for a culture, a time zone and optional user preferences. Every
 * case uses a fixed UTC+9 zone, so the expected dates do not depend on the machine's zone.
 */
using System;
using System.Globalization;
using G11nSDK;
using Xunit;

public class G11nFormatterTests
{
    private static readonly TimeZoneInfo tokyo = TimeZoneInfo.CreateCustomTimeZone("UTC+09", TimeSpan.FromHours(9), "UTC+09", "UTC+09");

    private static string Format(string content, string culture, G11nUserPreferences preferences = null)
    {
        return G11nFormatter.FormatMAString(content, CultureInfo.GetCultureInfo(culture), tokyo, preferences);
    }

    [Fact]
    public void NumbersFollowTheCultureOrTheUsersSeparators()
    {
        const string message = "{{format 1234567.891 \"integer\"}} {{format 1234567.891 \"decimal\" \"2\"}} {{format 12.3456 \"percentage\"}}";
        // In en-US, integer rounds 1234567.891 to 1,234,568, decimal with "2" keeps two places,
        // and percentage turns 12.3456 into 1234.56, rounds it to 1,235 and puts a space before %.
        Assert.Equal("1,234,568 1,234,567.89 1,235 %", Format(message, "en-US"));
        var separators = new G11nUserPreferences { DecimalSeparator = ",", ThousandSeparator = "." };
        // The user's separators replace the culture's in every number type, percentages included.
        Assert.Equal("1.234.568 1.234.567,89 1.235 %", Format(message, "en-US", separators));
    }

    [Theory]
    [InlineData("en-US", "2500000", "2.5M")]
    [InlineData("de-DE", "2500000", "2,5 Mio.")]
    [InlineData("es", "5000000000", "5.000,0 M")]
    [InlineData("es", "50000000000", "50,0 mil M")]
    [InlineData("it", "25000", "25.000,0")]
    [InlineData("it", "2500000", "2,5 Mio")]
    [InlineData("ja", "25000", "2.5万")]
    [InlineData("en-US", "-2500000", "-2.5M")]
    [InlineData("fr-CA", "2500000", "2,5 M")]
    public void ShortenedDecimalsUseTheCulturesSuffixAndThresholds(string culture, string number, string expected)
    {
        // "1,shorten" asks for one decimal place and the culture's suffix; a number below the
        // culture's first threshold stays whole, e.g. 25000 in it gives 25.000,0, while ja already
        // shortens it with 万.
        Assert.Equal(expected, Format("{{format " + number + " \"decimal\" \"1,shorten\"}}", culture));
    }

    [Fact]
    public void ShortenAloneShortensWithNoDecimals()
    {
        // shorten without a digit count turns 5000 into 5K, with no decimal places.
        Assert.Equal("5K", Format("{{format 5000 \"decimal\" \"shorten\"}}", "en-US"));
    }

    [Fact]
    public void DatesAndTimesAreShownInTheTimeZoneWithTheUsersFormats()
    {
        const string utc = "\"2024-03-05T18:30:00Z\"";
        // 18:30 UTC on 5 March is 03:30 on 6 March in UTC+9, so every part shows the next day.
        Assert.Equal("3/6/2024 | 3:30 AM | 3/6/2024 3:30 AM", Format("{{format " + utc + " \"date\"}} | {{format " + utc + " \"time\"}} | {{format " + utc + " \"datetime\"}}", "en-US"));
        var preferences = new G11nUserPreferences { DateFormat = "dd.MM.yyyy", TimeFormat = "h:mmA" };
        // TimeFormat "h:mmA" gives 3:30 AM, and datetime joins the user's date and time formats
        // with a space.
        Assert.Equal("06.03.2024 | 3:30 AM | 06.03.2024 3:30 AM", Format("{{format " + utc + " \"date\"}} | {{format " + utc + " \"time\"}} | {{format " + utc + " \"datetime\"}}", "en-US", preferences));
        var dateOnly = new G11nUserPreferences { DateFormat = "dd.MM.yyyy" };
        // With only DateFormat set, datetime keeps the culture's pattern for both parts.
        Assert.Equal("3/6/2024 3:30 AM", Format("{{format " + utc + " \"datetime\"}}", "en-US", dateOnly));
    }

    [Fact]
    public void TokensAreReplacedOrLeftRawByTheirShape()
    {
        Assert.Equal("A 1,234.5 B 50 % C", Format("A {{format 1234.5 \"decimal\" \"1\"}} B {{format 0.5 \"percentage\"}} C", "en-US"));
        // An unknown type gives the text after default:.
        Assert.Equal("N/A", Format("{{format 5 \"money\" \"default:N/A\"}}", "en-US"));
        // A token with one option too many gives the bare value.
        Assert.Equal("5", Format("{{format 5 \"integer\" \"1\" \"oops\"}}", "en-US"));
        // An unquoted word after the value leaves the token's text after format, quotes kept.
        Assert.Equal("1 x \"integer\"", Format("{{format 1 x \"integer\"}}", "en-US"));
        Assert.Equal("1", Format("{{format 1}}", "en-US"));
        // Values that do not parse as their type come out as written, without quotes.
        Assert.Equal("abc notadate", Format("{{format \"abc\" \"decimal\"}} {{format \"notadate\" \"date\"}}", "en-US"));
    }
}
