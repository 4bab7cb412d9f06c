/*
 * Parses complex numbers written as text, such as "3-4i", "i5+2" or "(3,4)", into separate real
 * and imaginary parts of a caller-chosen numeric type. AttemptParse trims the input and asks the
 * Format overloads for a sequence of candidate (real, imaginary) string pairs. It runs the
 * supplied TryParse delegate on both halves of each pair and stops at the first pair where both
 * succeed. Parenthesized input is split once on the culture's list separator. Otherwise each
 * interior positive or negative sign of the culture is tried as the operator, with the unit 'i' or
 * 'j' at either end of either operand, and the whole string is finally tried as a purely real or
 * purely imaginary value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using NationalInstruments.Internal;

namespace NationalInstruments.Restricted
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class ComplexParser
    {
        /// <summary>
        /// Floating-point parts may have white space, a leading sign, group separators, a decimal
        /// point and an exponent, but no currency symbol, parentheses or hex digits.
        /// </summary>
        public const NumberStyles FloatNumberStyle
            = NumberStyles.AllowLeadingWhite
            | NumberStyles.AllowTrailingWhite
            | NumberStyles.AllowLeadingSign
            | NumberStyles.AllowDecimalPoint
            | NumberStyles.AllowThousands
            | NumberStyles.AllowExponent;

        /// <summary>
        /// FloatNumberStyle without the decimal point and exponent.
        /// </summary>
        public const NumberStyles IntegerNumberStyle
            = NumberStyles.AllowLeadingWhite
            | NumberStyles.AllowTrailingWhite
            | NumberStyles.AllowLeadingSign
            | NumberStyles.AllowThousands;

        /// <summary>
        /// Shared zero-length result for a parenthesized input that cannot be split.
        /// </summary>
        private static readonly KeyValuePair<string, string>[] Empty = new KeyValuePair<string, string>[0];

        /// <summary>
        /// A null input makes Double.TryParse fail, so the sign check below only runs on text that
        /// parsed. When the value equals zero and the trimmed text starts with the culture's
        /// negative sign, as in "-0.0", the value is negated, flipping the sign bit of the zero.
        /// </summary>
        public static readonly TryParse<double> TryParseDouble = (string input, NumberStyles numberStyle, IFormatProvider provider, out double result) =>
        {
            bool success = Double.TryParse(input, numberStyle, provider, out result);
            if (success && result.Equals(0))
            {
                // Preserve sign even when result is zero.
                NumberFormatInfo format = ComplexParser.GetNumberFormat(provider);
                // TrimStart is needed because AllowLeadingWhite lets spaces come before the sign.
                if (input.TrimStart().StartsWith(format.NegativeSign, StringComparison.Ordinal))
                    result = -result;
            }
            return success;
        };

        /// <summary>
        /// Single-precision twin of TryParseDouble, with the same zero handling.
        /// </summary>
        public static readonly TryParse<float> TryParseSingle = (string input, NumberStyles numberStyle, IFormatProvider provider, out float result) =>
        {
            bool success = Single.TryParse(input, numberStyle, provider, out result);
            if (success && result.Equals(0))
            {
                // Preserve sign even when result is zero.
                NumberFormatInfo format = ComplexParser.GetNumberFormat(provider);
                if (input.TrimStart().StartsWith(format.NegativeSign, StringComparison.Ordinal))
                    result = -result;
            }
            return success;
        };

        public static NumberFormatInfo GetNumberFormat(IFormatProvider provider)
        {
            // Only a CultureInfo provider is used; any other provider, including a
            // NumberFormatInfo or null, falls back to the current culture's number format.
            CultureInfo culture = provider as CultureInfo ?? CultureInfo.CurrentCulture;
            return culture.NumberFormat;
        }

        //*******************************************************************
        // This function will attempt to parse the string by the format:
        // real ( +/ - ) imag (i, j)
        // Each candidate split of the input is tried in turn until both
        // parts parse.
        //*******************************************************************
        public static bool AttemptParse<T>(string input, NumberStyles numberStyle, IFormatProvider provider, TryParse<T> tryParse, out T real, out T imaginary)
        {
            // A null input is treated as empty. Candidates are produced lazily, so later splits
            // are only computed when earlier ones fail to parse.
            IEnumerable<KeyValuePair<string, string>> values = Format(provider, (input ?? "").Trim());
            foreach (KeyValuePair<string, string> pair in values)
            {
                string leftNumber = pair.Key;
                string rightNumber = pair.Value;

                // The imaginary half is only tried once the real half parses; a failure on either
                // moves on to the next candidate.
                if (tryParse(leftNumber, numberStyle, provider, out real)
                    && tryParse(rightNumber, numberStyle, provider, out imaginary))
                    return true;
            }

            // Reached when no candidate parsed or none was produced.
            real = imaginary = default(T);
            return false;
        }

        private static bool IsImaginary(string input, int index)
        {
            // Out-of-range indexes, such as -1 on an empty string, read as '\0', so callers can
            // probe the first or last character without a length check. Only lowercase i and j
            // count as the unit.
            char ch = index < 0 || index >= input.Length ? '\0' : input[index];
            return ch == 'i' || ch == 'j';
        }

        /// <summary>
        /// Returns the positive sign's length if it appears at index, the negated length of the
        /// negative sign if that appears instead, or 0; the positive sign is checked first. The
        /// sign of the result encodes which sign was found, and SignLocator stores it as is.
        /// </summary>
        private static int GetSignLength(NumberFormatInfo format, string input, int index)
        {
            string positive = format.PositiveSign;
            if (String.CompareOrdinal(input, index, positive, 0, positive.Length) == 0)
                return positive.Length;

            string negative = format.NegativeSign;
            if (String.CompareOrdinal(input, index, negative, 0, negative.Length) == 0)
                return -negative.Length;

            return 0;
        }

        /// <summary>
        /// sign is null when neither sign leads the string, and digits is then the whole string.
        /// </summary>
        private static void ExtractSign(NumberFormatInfo format, string signed, out string digits, out string sign)
        {
            // If we can find sign it could be at the string start only

            sign = signed.StartsWith(format.PositiveSign, StringComparison.Ordinal)
                 ? format.PositiveSign : signed.StartsWith(format.NegativeSign, StringComparison.Ordinal)
                 ? format.NegativeSign : null;

            digits = sign != null ? signed.Substring(sign.Length) : signed;
        }

        // Checks whether only white space lies between the operator at sign1
        // and the operator at sign2
        private static bool CheckOperand(string input, SignLocator sign1, SignLocator sign2)
        {
            // The signs only count as adjacent when sign2 lies after sign1, so the default locator
            // at index 0 appended by the caller never matches. For "3 - -4i" only white space lies
            // between the two minus signs, so true is returned.
            bool inserting = sign2.Index > sign1.Index;
            for (int i = sign1.Index + sign1.Length; inserting && i < sign2.Index; i++)
                if (!Char.IsWhiteSpace(input, i))
                    inserting = false;

            return inserting;
        }

        private static bool SeparateOperands(string input, SignLocator sign, out string first, out string second)
        {
            bool separated = ConversionUtility.Separate(input, sign.Index, sign.Length, out first, out second);
            first = first.TrimEnd();
            second = second.TrimStart();

            // Both sides must be non-empty after trimming, which also guarantees the caller's
            // Char.IsDigit check at index 0 has a character to read.
            return separated && first.Length > 0 && second.Length > 0;
        }

        private static IEnumerable<KeyValuePair<string, string>> Format(IFormatProvider provider, string input)
        {
            // With a comma list separator, "(3,4)" yields exactly the one candidate ("3", "4"),
            // with no imaginary unit expected.
            if (input.StartsWith("(", StringComparison.Ordinal) && input.EndsWith(")", StringComparison.Ordinal))
            {
                string unparenthesized = input.Substring(1, input.Length - 2);
                string listSeparator = ConversionUtility.GetListSeparator(provider);
                string left, right;
                return ConversionUtility.Separate(unparenthesized, listSeparator, out left, out right)
                       ? new[] { new KeyValuePair<string, string>(left, right) }
                       : Empty;
            }
            else
            {
                NumberFormatInfo format = GetNumberFormat(provider);
                // Only signs strictly inside the string are recorded, so "-5" has no locators and
                // goes straight to the whole-input fallback.
                List<SignLocator> signLocators = SignLocator.FindSigns(format, input);

                return signLocators.Count > 0
                       ? Format(format, input, signLocators)
                       : Format(format, input);
            }
        }

        /// <summary>
        /// Tries each interior sign as the operator, left to right, before the whole-input
        /// fallback. In the invariant culture, "1e-5+2i" has signs at 2 and 4: splitting at the
        /// minus gives "1e" and "-5+2", which fail to parse, while splitting at the plus gives
        /// "1e-5" and "+2", which succeed.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, string>> Format(NumberFormatInfo format, string input, List<SignLocator> signLocators)
        {
            // The last sign is paired with an empty locator so that it is always treated as a separator.
            signLocators.Add(default(SignLocator));
            for (int i = 0; i < signLocators.Count - 1; i++)
            {
                SignLocator sign1 = signLocators[i];
                SignLocator sign2 = signLocators[i + 1];

                string left, right;
                // Two signs separated only by white space form one operator: Adjust folds the
                // first into the second, and the split at sign1 leaves the combined sign on the
                // right operand.
                if (CheckOperand(input, sign1, sign2))
                {
                    // Only sign2, which lies after sign1, is rewritten, so sign1's index and
                    // length stay valid for the split.
                    string modified = Adjust(format, input, sign1, sign2);

                    if (!SeparateOperands(modified, sign1, out left, out right))
                        continue;

                    foreach (var pair in Format(format, left, right))
                        yield return pair;
                }
                else
                {
                    if (!SeparateOperands(input, sign1, out left, out right))
                        continue;

                    // The split removes the operator, so it is put back on the right operand in
                    // the culture's form: "3-4i" becomes "3" and "-4i".
                    string simulatedSign = sign1.IsPositive ? format.PositiveSign : format.NegativeSign;

                    foreach (var pair in Format(format, left, simulatedSign + right))
                        yield return pair;

                    // After a plus whose right operand starts with a non-digit, as in "3+i4", the
                    // unsigned right operand is offered as a further candidate.
                    if (sign1.IsPositive && !Char.IsDigit(right, 0))
                    {
                        foreach (var pair in Format(format, left, right))
                            yield return pair;
                    }
                }
            }

            // This fallback lets "1e-5", whose exponent sign is an interior sign, still parse as a
            // real number.
            foreach (var pair in Format(format, input))
                yield return pair;
        }

        /// <summary>
        /// Rewrites the second of two adjacent signs so it carries the product of both once the
        /// first is split away: minus then minus becomes minus then plus, minus then plus becomes
        /// two minus signs, and pairs whose second sign already equals the product are returned
        /// unchanged.
        /// </summary>
        private static string Adjust(NumberFormatInfo format, string input, SignLocator sign1, SignLocator sign2)
        {
            int direction;
            if (sign1.IsPositive == sign2.IsPositive && !sign2.IsPositive)
                direction = 1;
            else if (sign1.IsPositive != sign2.IsPositive && sign2.IsPositive)
                direction = -1;
            else
                direction = 0;

            if (direction == 0)
                return input;

            // Formatting the inputString
            string s1;
            string s2;
            ConversionUtility.Separate(input, sign2.Index, sign2.Length, out s1, out s2);
            string replacement = direction < 0 ? format.NegativeSign : format.PositiveSign;
            return s1 + replacement + s2;
        }

        /// <summary>
        /// The operand holding the unit becomes the imaginary part with the unit removed, checked
        /// in the order right end, left end, right start, left start. Several checks can match the
        /// same split, so one split can yield up to five pairs.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, string>> Format(NumberFormatInfo format, string left, string right)
        {
            // Imaginary sign at the end of the right operand, e.g. "a+bi"
            int rightLast = right.Length - 1;
            if (IsImaginary(right, rightLast))
                yield return new KeyValuePair<string, string>(left, PrependSign(right.Substring(0, rightLast), null));

            // Imaginary sign at the end of the left operand, e.g. "bi+a"
            int leftLast = left.Length - 1;
            if (IsImaginary(left, leftLast))
                yield return new KeyValuePair<string, string>(right, PrependSign(left.Substring(0, leftLast), null));

            // Imaginary sign at the start of the right operand, e.g. "a+ib"
            string rightDigits, rightSign;
            ExtractSign(format, right, out rightDigits, out rightSign);
            // A leading unit is only accepted when no sign directly follows it, so "i5" gives "5"
            // and "+i" gives "+1", while "i-5" is not read this way.
            if (IsImaginary(rightDigits, 0) && GetSignLength(format, rightDigits, 1) == 0)
            {
                string imaginary = rightDigits.Substring(1);
                yield return new KeyValuePair<string, string>(left, PrependSign(imaginary, rightSign));
            }

            // Imaginary sign at the start of the left operand, e.g. "ib+a"
            string leftDigits, leftSign;
            ExtractSign(format, left, out leftDigits, out leftSign);
            if (IsImaginary(leftDigits, 0) && GetSignLength(format, leftDigits, 1) == 0)
            {
                string imaginary = leftDigits.Substring(1);
                yield return new KeyValuePair<string, string>(right, PrependSign(imaginary, leftSign));

                // leftSign may be null here, which compares unequal to the positive sign.
                if (String.CompareOrdinal(leftSign, format.PositiveSign) == 0 && !Char.IsDigit(leftDigits, leftDigits.Length - 1))
                    yield return new KeyValuePair<string, string>(right, imaginary);
            }
        }

        private static string PrependSign(string digits, string sign)
        {
            // A bare imaginary unit stands for one.
            if (digits.Length == 0)
                digits = "1";
            // A null sign concatenates as an empty string, leaving digits unchanged.
            return sign + digits;
        }

        /// <summary>
        /// Pairing the input with "0i" makes it the real part with imaginary "0"; pairing "0" with
        /// it turns an input like "5i" into real 0 and imaginary "5".
        /// </summary>
        private static IEnumerable<KeyValuePair<string, string>> Format(NumberFormatInfo info, string input)
        {
            foreach (var pair in Format(info, input, "0i"))
                yield return pair;

            foreach (var pair in Format(info, "0", input))
                yield return pair;
        }

        /// <summary>
        /// The kind of sign is folded into the sign of the stored length: positive for the
        /// culture's positive sign, negative for its negative sign. The default value has index 0
        /// and length 0 and reads as a non-positive, zero-length sign.
        /// </summary>
        private struct SignLocator
        {
            private readonly int _index;
            private readonly int _length;

            private SignLocator(int index, int length)
            {
                _index = index;
                _length = length;
            }

            public int Index { get { return _index; } }
            public int Length { get { return Math.Abs(_length); } }
            public bool IsPositive { get { return _length > 0; } }

            public static List<SignLocator> FindSigns(NumberFormatInfo format, string input)
            {
                List<SignLocator> locations = new List<SignLocator>();
                // The scan starts at 1 and stops before the last character, so a leading or
                // trailing sign never becomes a separator.
                for (int i = 1; i < input.Length - 1; i++)
                {
                    int signLength = GetSignLength(format, input, i);
                    if (signLength != 0)
                        locations.Add(new SignLocator(i, signLength));
                }
                return locations;
            }
        }
        
        /// <summary>
        /// The delegate to a TryParse function of the specified type.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public delegate bool TryParse<T>(string input, NumberStyles numberStyle, IFormatProvider provider, out T result);
    }
}
