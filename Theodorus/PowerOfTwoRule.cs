/*
 * Accepts an integer string whose value has at most one bit set, tested as n & (n - 1) == 0. "8"
 * passes because 8 & 7 is 0, "6" fails because 6 & 5 is 4, and "0" passes.
 */
using System.Globalization;
using System.Windows.Controls;

namespace Theodorus
{
    public class PowerOfTwoRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            int number;
            if (int.TryParse((string)value, out number))
            {
                return ((number & (number - 1)) != 0) 
                    ? new ValidationResult(false, "Values must be a power of two") 
                    : new ValidationResult(true, null);
            }
            return new ValidationResult(false, "Must be an integer");
        }
    }
}
