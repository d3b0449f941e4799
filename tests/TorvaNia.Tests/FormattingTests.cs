/*
 * Checks the shared formatting, validation and conversion helpers against fixed inputs, then two
 * behaviours that need a started app: device text size shifting the font styles in the application
 * resources, and string lookup from the base resource file. The pure tests call the extension
 * methods and Validator.Instance directly. The font and string tests first call TestApp.Start so
 * that Application.Current and its resources exist, and the font test does its work on the main
 * thread.
 */
using System;
using TorvaNia.Base.Extensions;
using TorvaNia.Base.i18n;
using TorvaNia.Base.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using FontSizes = TorvaNia.Base.FontSize.FontSize;

namespace TorvaNia.Tests
{
    public class FormattingTests
    {
        /// <summary>
        /// The cases are grouped by digit count: seven digits split three-four, ten split
        /// three-three-four, eleven put one digit before that, five come back unchanged, and
        /// whitespace only gives an empty string.
        /// </summary>
        [Theory]
        [InlineData("(555) 123-4567", "555-123-4567")]
        [InlineData("1234567", "123-4567")]
        [InlineData("1 800 555 1234", "1-800-555-1234")]
        [InlineData("12345", "12345")]
        [InlineData("  ", "")]
        public void PhoneNumbersAreFormattedByDigitCount(string input, string expected)
        {
            Assert.Equal(expected, input.ToPhoneNumber());
            // The validator's formatter must give the same result as the string extension in every
            // case, so the two can be used in place of each other.
            Assert.Equal(expected, Validator.Instance.PhoneNumber.Format(input));
        }

        /// <summary>
        /// A nine-character local part keeps two characters at each end with five stars between,
        /// and dots in the domain are starred too. A four-character local part keeps only its first
        /// two. Text without an @ gives an empty string.
        /// </summary>
        [Theory]
        [InlineData("johnsmith@example.com", "jo*****th@ex*******om")]
        [InlineData("abcd@ab.io", "ab**@ab*io")]
        [InlineData("not an address", "")]
        public void EmailsAreMasked(string input, string expected)
        {
            Assert.Equal(expected, input.ToMaskedEmail());
        }

        /// <summary>
        /// Phones need a full number, so seven digits fail. Rx numbers must be all digits. Transfer
        /// Rx numbers may hold letters and a dash but not be as short as two characters. ZIP+4
        /// passes and four digits fail.
        /// </summary>
        [Fact]
        public void ValidatorChecksEachKindOfField()
        {
            var v = Validator.Instance;
            Assert.True(v.PhoneNumber.IsValid("(555) 123-4567"));
            Assert.False(v.PhoneNumber.IsValid("555-1234"));
            Assert.True(v.RxNumber.IsValid("1234567"));
            Assert.False(v.RxNumber.IsValid("12a4567"));
            Assert.True(v.RxNumber.IsValidForTransfers("RX-1234"));
            Assert.False(v.RxNumber.IsValidForTransfers("R1"));
            // A leap day in 2000 passes, and a day that does not exist fails.
            Assert.True(v.Date.IsValidDateOfBirth("02/29/2000"));
            Assert.False(v.Date.IsValidDateOfBirth("02/30/2000"));
            // Tomorrow is built from the clock in the same MM/dd/yyyy form, so a future birth date
            // is refused whatever day the test runs.
            Assert.False(v.Date.IsValidDateOfBirth(DateTime.Today.AddDays(1).ToString("MM/dd/yyyy")));
            Assert.True(v.Email.IsValid("pat@example.com"));
            Assert.False(v.Email.IsValid("pat@example"));
            Assert.True(v.ZipCode.IsValid("12345-6789"));
            Assert.False(v.ZipCode.IsValid("1234"));
        }

        [Fact]
        public void SafeConvertReadsTheServersSettingValues()
        {
            // A long 1, the text "yes" and an int 0 all convert by value, and null gives false
            // instead of throwing.
            Assert.True(SafeConvert.ToBool(1L));
            Assert.False(0.ToBool());
            Assert.True("yes".ToBool());
            Assert.False(((object)null).ToBool());
            // The text is read month first, giving April 5. Text that cannot be parsed gives
            // DateTime.MinValue.
            Assert.Equal(new DateTime(1980, 4, 5), "04/05/1980".ToDateTime());
            Assert.Equal(DateTime.MinValue, SafeConvert.ToDateTime("soon"));
        }

        /// <summary>
        /// Each case shifts one FontN style: the largest accessibility size raises 16 to 20,
        /// Unspecified lowers 10 to 6, Small lowers 30 to 28, and an unknown name leaves 12
        /// unchanged.
        /// </summary>
        [Theory]
        [InlineData("AccessibilityExtraExtraExtraLarge", "Font16", 20)]
        [InlineData("Unspecified", "Font10", 6)]
        [InlineData("Small", "Font30", 28)]
        [InlineData("NoSuchSize", "Font12", 12)]
        public void DeviceTextSizeShiftsEveryFontStyle(string size, string key, double expected)
        {
            TestApp.Start();
            TextScreen.OnMain(() =>
            {
                FontSizes.SetDynamicTypeFonts(size);
                var style = (Style)Application.Current.Resources[key];
                Assert.Equal(expected, (double)style.Setters[0].Value);
                // This reset runs inside the same main-thread block, so later tests that read
                // these styles are not left with the shifted sizes.
                FontSizes.Set(0);
            });
        }

        [Fact]
        public void StringsComeFromTheBaseFileAndMissingKeysFallBackToTheKey()
        {
            TestApp.Start();
            // A known key gives its text both by name and through the generated property. An
            // unknown key comes back as the key itself.
            Assert.Equal("Cancel", AppResources.Get("Btn_Cancel"));
            Assert.Equal("Cancel", AppText.Get(AppResources.Btn_Cancel));
            Assert.Equal("No_Such_Key", AppResources.Get("No_Such_Key"));
        }
    }
}
