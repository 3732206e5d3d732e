/*
 * Calls the utility layer's extension methods and value converters directly on literals, with no
 * page or service involved. The tests cover encryption round trips, formatting of money, numbers,
 * phone numbers and dates, collection checks, and the converters that views bind to. Each
 * assertion pins one input to one output.
 */
using System.Globalization;
using NordaVo.Utilities;
using Xunit;

namespace NordaVo.Tests.Utilities
{
    /// <summary>
    /// The rules of the utility layer that the jobs rest on.
    /// </summary>
    public class HelpersTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so the static key is set again before each
        /// one, whatever order the tests run in.
        /// </summary>
        public HelpersTests()
        {
            AppSettings.EncryptionKey = "tests-key";
        }

        [Fact]
        public void EncryptThenDecryptGivesTheValueBackAndNullStaysNull()
        {
            // This round trip passes false explicitly, and the query-string round trip below uses
            // the default, so both settings are shown to give the value back.
            string encrypted = "AGENT01".Encrypt(false);

            Assert.NotEqual("AGENT01", encrypted);
            Assert.Equal("AGENT01", encrypted.Decrypt(false));
            Assert.Equal("$filter=\"ClientRole\" in ('OWN')&$format=JSON", "$filter=\"ClientRole\" in ('OWN')&$format=JSON".Encrypt().Decrypt());
            // Null goes through both directions as null rather than throwing.
            Assert.Null(((string)null).Encrypt(false));
            Assert.Null(((string)null).Decrypt(false));
        }

        [Fact]
        public void AmountAndNumberFormats()
        {
            Assert.Equal("$1,234.50", 1234.5.ToAmountFormat());
            // A negative amount puts the minus before the dollar sign, and the 0 argument drops
            // the decimals, so -150 gives "-$150".
            Assert.Equal("-$150", (-150d).ToAmountFormat(true, 0));
            // Text that does not parse is formatted as zero instead of failing.
            Assert.Equal("$0.00", "not a number".ToAmountFormat(true));
            Assert.Equal("$2,500.00", "2500".ToAmountFormat(true));
            Assert.Equal("12,345.5", "12345.5".ToCommaNumberFormat());
            // The rounded form rounds 12345.5 up to 12,346, while the plain form above keeps the
            // .5.
            Assert.Equal("12,346", "12345.5".ToCommaNumberFormatRounded());
            Assert.Equal("555-123-4567", "(555) 1234567".ToPhoneNumberFormat());
            Assert.Equal("1250.50", "$1,250.50".TrimSpecialCharacters(false, true));
            Assert.True("555-123-4567".IsNumeric());
            Assert.False("555-12a-4567".IsNumeric());
            // The part comes first and the whole second: 25 of 50 gives 50. A zero whole gives 0
            // instead of a division error.
            Assert.Equal(50, Helpers.GetPercentage("25", "50"));
            Assert.Equal(0, Helpers.GetPercentage("25", "0"));
        }

        [Fact]
        public void DateFormats()
        {
            Assert.Equal(new DateTime(2024, 3, 5, 14, 30, 0), "2024-03-05T14:30:00".ToDate());
            // Empty and unparsable text both come back as DateTime.MinValue. ToDateString turns
            // that into an empty string unless its second argument is false.
            Assert.Equal(DateTime.MinValue, "".ToDate());
            Assert.Equal(DateTime.MinValue, "soon".ToDate());
            Assert.Equal("03/05/2024 02:30PM", new DateTime(2024, 3, 5, 14, 30, 0).ToDateString("MM/dd/yyyy hh:mmtt"));
            Assert.Equal(string.Empty, DateTime.MinValue.ToDateString());
            Assert.Equal("01/01/0001", DateTime.MinValue.ToDateString("MM/dd/yyyy", false));
            Assert.Equal("03/05/2024", "2024-03-05".ToDateFormat());
        }

        [Fact]
        public void HasValidItemBranches()
        {
            Assert.False(((List<string>)null).HasValidItem());
            Assert.False(new List<string>().HasValidItem());
            Assert.True(new List<string> { "a" }.HasValidItem());
            // The flag decides whether null items count: a list holding only null passes with
            // false and fails with true.
            Assert.True(new List<string> { null }.HasValidItem(false));
            Assert.False(new List<string> { null }.HasValidItem(true));
            Assert.False(new object[] { null }.HasValidItem(checkIfActive: true));
            // minCount raises the bar, so a single item fails when two are asked for.
            Assert.False(new List<int> { 1 }.HasValidItem(minCount: 2));
            Assert.True(new Dictionary<string, object> { { "k", 1 } }.HasValidItem(checkIfActive: false));
        }

        [Fact]
        public void ConvertersFormatTheirValues()
        {
            CultureInfo culture = CultureInfo.InvariantCulture;

            Assert.Equal(false, new InverseBooleanConverter().Convert(true, typeof(bool), null, culture));
            Assert.Equal(true, new StringBooleanConverter().Convert("Ann", typeof(bool), null, culture));
            Assert.Equal(false, new StringBooleanConverter().Convert(" ", typeof(bool), null, culture));
            Assert.Equal("$1,500.00", new AmountFormatConverter().Convert("1500", typeof(string), null, culture));
            Assert.Equal("1,500", new NumberFormatConverter().Convert(1500, typeof(string), null, culture));
            // 1,250,000 shortens to millions with one decimal, so it rounds to "$1.3M".
            Assert.Equal("$1.3M", new AmountShortFormatConverter().Convert(1250000d, typeof(string), null, culture));
            Assert.Equal("950", new NumberShortFormatConverter().Convert(950, typeof(string), null, culture));
            // The extra five minutes keep the elapsed time between two and three hours, so the
            // text reads "2 hours" even if the test runs slowly.
            Assert.Equal("Updated 2 hours ago", new UpdatedTimeConverter().Convert(DateTime.Now.AddHours(-2).AddMinutes(-5), typeof(string), null, culture));
        }
    }
}
