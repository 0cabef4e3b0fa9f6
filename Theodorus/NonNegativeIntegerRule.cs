/*
 * Accepts a bound string that parses as a 32-bit integer of zero or more. "0" and "42" pass, "-3"
 * fails as negative, and "abc" or "3.5" fail as not an integer.
 */
using System.Globalization;
using System.Windows.Controls;

namespace Theodorus
{
    public class NonNegativeIntegerRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            int number;
            if (int.TryParse((string)value, out number))
            {
                return (number < 0)
                    ? new ValidationResult(false, "Must be a positive number")
                    : new ValidationResult(true, null);
            }
            return new ValidationResult(false, "Must be an integer");
        }
    }
}
