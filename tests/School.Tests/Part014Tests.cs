/*
 * Round-trips an invariant arithmetic string through MathExpressionFormatter under two UI
 * cultures, one with a notation of its own and one without. CultureInfo.CurrentUICulture is
 * process-wide, so the test saves it and puts it back in the finally block even when an assertion
 * throws.
 */
using System.Globalization;
using VALROVIA.MathExpression;
using Xunit;

namespace School.Tests
{
    public class Part014Tests
    {
        [Fact]
        public void FormatsAndUnformatsForTheUiCulture()
        {
            var saved = CultureInfo.CurrentUICulture;
            try
            {
                // fr-CA falls back to its parent culture; de has no entry and stays invariant.
                foreach (var (culture, formatted) in new[] { ("fr-CA", "1,5×2∶3"), ("de", "1.5*2/3") })
                {
                    CultureInfo.CurrentUICulture = new CultureInfo(culture);
                    Assert.Equal(formatted, MathExpressionFormatter.Format("1.5*2/3"));
                    Assert.Equal("1.5*2/3", MathExpressionFormatter.Unformat(formatted));
                }
            }
            finally
            {
                CultureInfo.CurrentUICulture = saved;
            }
        }
    }
}
