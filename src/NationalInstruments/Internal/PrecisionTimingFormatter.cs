/*
 * Converts PrecisionDateTime and PrecisionTimeSpan values to and from text while keeping
 * fractional seconds finer than the seven digits that DateTime and TimeSpan hold. Parsing uses a
 * regex to split off a trailing run of eight or more fractional digits, lets DateTime or TimeSpan
 * parse the rest, and turns the split-off digits into fractional-second ticks that replace the
 * parsed fraction. Formatting lets the DateTime fields or TimeSpan.ToString produce the text, then
 * writes or splices in a fraction computed from the ticks. Tick and fraction conversions go
 * through PreciseFloat, a digit-list decimal that avoids double rounding, except that short
 * fraction strings take a double shortcut. Every culture lookup passes through one helper that
 * turns any provider into a fresh CultureInfo.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using NationalInstruments.Restricted;
namespace NationalInstruments.Internal
{
  /// <summary>
  /// Static helpers only; the nested PreciseFloat does the exact decimal arithmetic behind the tick
  /// conversions.
  /// </summary>
  internal class PrecisionTimingFormatter
  {
    /// <summary>
    /// {6} receives the fraction string including its leading separator and {7} the zone suffix, so
    /// seconds, fraction and zone are written with nothing between them.
    /// </summary>
    private const string _isoRoundTripFormat = "{0:D4}-{1:D2}-{2:D2}T{3:D2}:{4:D2}:{5:D2}{6}{7}";
    /// <summary>
    /// After formatting, {0} is the escaped decimal separator and {1} the digit quantifier. Group 1
    /// is everything before the trailing fraction and group 2 is the separator plus its digits.
    /// Because (.+) is greedy, only the last separator whose digits run to the end of the string is
    /// taken.
    /// </summary>
    private const string _durationSeparatorPattern = "^(.+)(\\{0}\\d{1})$";
    /// <summary>
    /// Only fractions of eight or more digits are split off; shorter ones are left for TimeSpan to
    /// parse itself.
    /// </summary>
    private const string _numberOfDigitsBeforeIntegerOverflow = "{8,}";
    private const string _stripDecimalPointPattern = "({0}\\d+)$";
    /// <summary>
    /// A decimal separator contained in this text gets a backslash before it goes into a pattern,
    /// so "." matches only a literal point.
    /// </summary>
    private const string _specialRegExpChars = ".$^{[(|)*+?\\";
    /// <summary>
    /// Multiplying a tick count by this value gives the seconds it stands for;
    /// femptosecondsTicksToString uses it.
    /// </summary>
    private static readonly PrecisionTimingFormatter.PreciseFloat _femptosecondsPerWholeSecond = new PrecisionTimingFormatter.PreciseFloat("0.0000000000000000000542101086242752217003726400434970855712890625", CultureInfo.InvariantCulture);
    /// <summary>
    /// Scale factor in the other direction: a fraction of a second times this value gives ticks,
    /// used for long strings in femptosecondsStringToTicks.
    /// </summary>
    private static readonly PrecisionTimingFormatter.PreciseFloat _minSecondsToFemptoSecondsRatio = new PrecisionTimingFormatter.PreciseFloat("18446744073709551616", CultureInfo.InvariantCulture);
    /// <summary>
    /// Group 1 is the date and time through whole seconds, group 2 a point followed by at least
    /// eight digits, and group 3 the optional "Z" or signed hh:mm offset. Strings with seven or
    /// fewer fractional digits do not match and go to DateTime parsing unchanged.
    /// </summary>
    private static readonly Regex _pdtRoundTripRegex = new Regex("^(\\d{4}\\-\\d{2}\\-\\d{2}T\\d{2}:\\d{2}:\\d{2})(\\.\\d{8,})(Z|(?:(?:\\+|\\-)\\d{2}:\\d{2}))?$");
    /// <summary>
    /// Finds runs of eight or more f or F in a custom format, with group 1 holding the run. The
    /// [^%] needs one preceding character that is not %, so a run at the very start of the format
    /// is not found.
    /// </summary>
    private static readonly Regex _formatStringSuperfluousMatchRegex = new Regex("[^%](f{8,})", RegexOptions.IgnoreCase);

    public static PrecisionDateTime ParseDateTime(
      string dateTimeString,
      IFormatProvider formatProvider)
    {
      return PrecisionTimingFormatter.ParseDateTime(dateTimeString, formatProvider, DateTimeStyles.AllowWhiteSpaces);
    }

    /// <summary>
    /// DateTime.Parse sees only the text without the long fraction, so format errors surface as its
    /// exceptions.
    /// </summary>
    public static PrecisionDateTime ParseDateTime(
      string dateTimeString,
      IFormatProvider formatProvider,
      DateTimeStyles dateTimeStyles)
    {
      string noFractionalSeconds;
      ulong largeFractionalSecondTicks;
      PrecisionTimingFormatter.ExtractFractionalSecondsFromDateTimeString(dateTimeString, out noFractionalSeconds, out largeFractionalSecondTicks);
      PrecisionDateTime precisionDateTime = new PrecisionDateTime(DateTime.Parse(noFractionalSeconds, formatProvider, dateTimeStyles));
      // Zero ticks means no long fraction was found, so the DateTime's own fraction stands;
      // otherwise the fraction is rebuilt from the parsed whole seconds and the extracted ticks,
      // keeping the parsed Kind.
      return largeFractionalSecondTicks == 0UL ? precisionDateTime : new PrecisionDateTime(precisionDateTime.WholeSeconds, largeFractionalSecondTicks, precisionDateTime.Kind);
    }

    public static bool TryParseDateTime(string dateTimeString, out PrecisionDateTime precisionDateTime)
    {
      return PrecisionTimingFormatter.TryParseDateTime(dateTimeString, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out precisionDateTime);
    }

    /// <summary>
    /// On failure the out value stays PrecisionDateTime.MinValue and false is returned. Extraction
    /// runs before parsing, so a null string reaches Regex.Match, which throws
    /// ArgumentNullException instead of returning false.
    /// </summary>
    public static bool TryParseDateTime(
      string dateTimeString,
      IFormatProvider formatProvider,
      DateTimeStyles dateTimeStyles,
      out PrecisionDateTime precisionDateTime)
    {
      precisionDateTime = PrecisionDateTime.MinValue;
      string noFractionalSeconds;
      ulong largeFractionalSecondTicks;
      PrecisionTimingFormatter.ExtractFractionalSecondsFromDateTimeString(dateTimeString, out noFractionalSeconds, out largeFractionalSecondTicks);
      DateTime result;
      bool parsed = DateTime.TryParse(noFractionalSeconds, formatProvider, dateTimeStyles, out result);
      if (parsed)
      {
        precisionDateTime = new PrecisionDateTime(result);
        if (largeFractionalSecondTicks > 0UL)
          precisionDateTime = new PrecisionDateTime(precisionDateTime.WholeSeconds, largeFractionalSecondTicks, result.Kind);
      }
      return parsed;
    }

    /// <summary>
    /// Without a round-trip match, the input is passed through whole and the ticks stay zero.
    /// </summary>
    private static void ExtractFractionalSecondsFromDateTimeString(
      string dateTimeString,
      out string noFractionalSeconds,
      out ulong largeFractionalSecondTicks)
    {
      largeFractionalSecondTicks = 0UL;
      Match match = PrecisionTimingFormatter._pdtRoundTripRegex.Match(dateTimeString);
      if (match.Success)
      {
        // Joining groups 1 and 3 drops only the fraction, so DateTime still sees the Z or the
        // offset.
        noFractionalSeconds = match.Groups[1].Value + match.Groups[3].Value;
        string value = match.Groups[2].Value;
        if (string.IsNullOrEmpty(value))
          return;
        // Parsed with the invariant culture because the pattern accepts only "." as separator.
        largeFractionalSecondTicks = PrecisionTimingFormatter.femptosecondsStringToTicks(value, CultureInfo.InvariantCulture);
      }
      else
        noFractionalSeconds = dateTimeString;
    }

    /// <summary>
    /// The result always has a fraction: zero ticks give ".0", otherwise every digit the tick
    /// conversion produces, with no limit. Unspecified Kind gets no zone suffix.
    /// </summary>
    public static string FormatDateTimeRoundTrip(PrecisionDateTime precisionDateTime)
    {
      string timeZoneSuffix = string.Empty;
      if (precisionDateTime.Kind == DateTimeKind.Utc)
        timeZoneSuffix = "Z";
      else if (precisionDateTime.Kind == DateTimeKind.Local)
      {
        // The offset is taken for this instant, so a daylight-saving offset applies when in effect
        // then.
        TimeSpan utcOffset = TimeZoneInfo.Local.GetUtcOffset(precisionDateTime.ToDateTime());
        // Hours keep their sign and minutes are made positive so the sign appears once, e.g. an
        // offset of -5:30 gives "-05" and "30", hence "-05:30".
        timeZoneSuffix = utcOffset.Hours.ToString("00", CultureInfo.InvariantCulture) + ":" + Math.Abs(utcOffset.Minutes).ToString("00", CultureInfo.InvariantCulture);
        // Non-negative offsets get an explicit "+", e.g. +5:45 becomes "+05:45".
        if (utcOffset >= TimeSpan.Zero)
          timeZoneSuffix = "+" + timeZoneSuffix;
      }
      // Invariant culture keeps the digits and the "." of the fraction independent of the current
      // culture.
      return string.Format(CultureInfo.InvariantCulture, PrecisionTimingFormatter._isoRoundTripFormat, precisionDateTime.Year, precisionDateTime.Month, precisionDateTime.Day, precisionDateTime.Hour, precisionDateTime.Minute, precisionDateTime.Second, PrecisionTimingFormatter.femptosecondsTicksToString(precisionDateTime.FractionalSecondTicks, CultureInfo.InvariantCulture, int.MaxValue), timeZoneSuffix);
    }

    /// <summary>
    /// Custom formats with runs of eight or more f are cut into pieces and formatted piece by
    /// piece. Other formats go through TimeSpan.ToString, and for "c", "g" and "G" the trailing
    /// fraction is then replaced or appended from the precise ticks.
    /// </summary>
    public static string FormatTimeSpan(
      PrecisionTimeSpan precisionTimeSpan,
      string format,
      IFormatProvider formatProvider)
    {
      if (string.IsNullOrEmpty(format) || "t".OrdinalEqual(format))
        format = "c";
      // A fresh CultureInfo without user overrides, so every later separator lookup in this call
      // sees the same settings.
      formatProvider = PrecisionTimingFormatter.generateDefaultFormatProviderIfNecessary(formatProvider);
      string formatted = string.Empty;
      string decimalSeparator = PrecisionTimingFormatter.getDecimalSeparator(formatProvider);
      if (PrecisionTimingFormatter._specialRegExpChars.Contains(decimalSeparator))
        decimalSeparator = "\\" + decimalSeparator;
      // Matches the trailing separator and digits in TimeSpan output; only the standard-format
      // branch uses it.
      Regex regex = new Regex(string.Format(formatProvider, PrecisionTimingFormatter._stripDecimalPointPattern, new object[1]
      {
        decimalSeparator
      }));
      MatchCollection matchCollection = PrecisionTimingFormatter._formatStringSuperfluousMatchRegex.Matches(format);
      if (matchCollection.Count > 0)
      {
        // Cuts the format into literal pieces and f-runs in order, e.g. "ss\.ffffffffff" becomes
        // "ss\." and the ten-f run.
        List<string> stringList = new List<string>();
        string remainingFormat = format;
        for (int index = 0; index < matchCollection.Count; ++index)
        {
          string fractionFormat = matchCollection[index].Groups[1].Value;
          // Searching the remaining text, not the whole format, finds each run after the previous
          // one; ignoring case also finds F-runs.
          int position = remainingFormat.IndexOf(fractionFormat, StringComparison.OrdinalIgnoreCase);
          if (position > 0)
          {
            stringList.Add(remainingFormat.Substring(0, position));
            remainingFormat = remainingFormat.Substring(position);
          }
          stringList.Add(fractionFormat);
          remainingFormat = remainingFormat.Substring(fractionFormat.Length);
          // Text after the last run is kept as the final piece.
          if (index == matchCollection.Count - 1 && remainingFormat.Length > 0)
            stringList.Add(remainingFormat);
        }
        using (List<string>.Enumerator enumerator = stringList.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            string s = enumerator.Current;
            // Pieces starting with f and longer than seven characters are fraction runs. Every
            // other piece is formatted by TimeSpan on its own, so each must be a valid TimeSpan
            // custom format by itself.
            if (s.IndexOf("f", StringComparison.OrdinalIgnoreCase) == 0 && s.Length > "fffffff".Length)
            {
              // The run length caps how many digits the conversion writes.
              string fraction = PrecisionTimingFormatter.femptosecondsTicksToString(precisionTimeSpan.FractionalSecondTicks, formatProvider, s.Length);
              string separator = PrecisionTimingFormatter.getDecimalSeparator(formatProvider);
              // Drops the leading separator so only digits remain.
              if (fraction.Contains(separator))
                fraction = fraction.Substring(fraction.IndexOf(separator, StringComparison.OrdinalIgnoreCase) + separator.Length);
              // Pads so the output has exactly one digit per f, e.g. ten f's and a fraction of
              // ".5" give "5000000000".
              if (fraction.Length < s.Length)
                fraction = fraction.PadRight(s.Length, '0');
              formatted += fraction;
            }
            else
              formatted += precisionTimeSpan.ToTimeSpan().ToString(s, formatProvider);
          }
        }
      }
      else
      {
        // TimeSpan formats first; the fraction regex then finds any trailing fraction to swap out.
        formatted = precisionTimeSpan.ToTimeSpan().ToString(format, formatProvider);
        Match match = regex.Match(formatted);
        if (format == "c")
        {
          // The "c" format is culture-invariant, so the fraction uses "." too.
          string fraction = PrecisionTimingFormatter.femptosecondsTicksToString(precisionTimeSpan.FractionalSecondTicks, CultureInfo.InvariantCulture, int.MaxValue);
          if (match.Success)
          {
            // Pads to eight characters including the separator, i.e. at least seven digits, so
            // ".5" becomes ".5000000".
            if (fraction.Length < 8)
              fraction = fraction.PadRight(8, '0');
            // Swaps TimeSpan's seven-digit fraction for the full-precision one.
            formatted = formatted.Replace(match.Groups[1].Value, fraction);
          }
          else if (precisionTimeSpan.FractionalSecondTicks > 0UL)
            formatted += fraction;
        }
        else if (format == "g")
        {
          // "g" uses the provider's separator and no padding.
          if (match.Success)
            formatted = formatted.Replace(match.Groups[1].Value, PrecisionTimingFormatter.femptosecondsTicksToString(precisionTimeSpan.FractionalSecondTicks, formatProvider, int.MaxValue));
          else if (precisionTimeSpan.FractionalSecondTicks > 0UL)
            formatted += PrecisionTimingFormatter.femptosecondsTicksToString(precisionTimeSpan.FractionalSecondTicks, formatProvider, int.MaxValue);
        }
        else if (format == "G")
        {
          // "G" pads like "c" but uses the provider's separator.
          string fraction = PrecisionTimingFormatter.femptosecondsTicksToString(precisionTimeSpan.FractionalSecondTicks, formatProvider, int.MaxValue);
          if (fraction.Length < 8)
            fraction = fraction.PadRight(8, '0');
          if (match.Success)
            formatted = formatted.Replace(match.Value, fraction);
          else if (precisionTimeSpan.FractionalSecondTicks > 0UL)
            formatted += fraction;
        }
      }
      // Any other format is returned as TimeSpan produced it.
      return formatted;
    }

    public static PrecisionTimeSpan ParseTimeSpan(string timeSpanString, IFormatProvider formatProvider)
    {
      formatProvider = PrecisionTimingFormatter.generateDefaultFormatProviderIfNecessary(formatProvider);
      string noFractionalSeconds;
      ulong largeFractionalSecondTicks;
      PrecisionTimingFormatter.ExtractFractionalSecondsFromTimeSpanString(timeSpanString, formatProvider, out noFractionalSeconds, out largeFractionalSecondTicks);
      PrecisionTimeSpan precisionTimeSpan = new PrecisionTimeSpan(TimeSpan.Parse(noFractionalSeconds, formatProvider));
      // Nonzero ticks replace the fraction TimeSpan parsed, keeping its whole seconds.
      return largeFractionalSecondTicks == 0UL ? precisionTimeSpan : new PrecisionTimeSpan(precisionTimeSpan.WholeSeconds, largeFractionalSecondTicks);
    }

    public static bool TryParseTimeSpan(string timeSpanString, out PrecisionTimeSpan precisionTimeSpan)
    {
      return PrecisionTimingFormatter.TryParseTimeSpan(timeSpanString, CultureInfo.CurrentCulture, out precisionTimeSpan);
    }

    /// <summary>
    /// On failure the out value stays PrecisionTimeSpan.Zero and false is returned; a null string
    /// makes Regex.Match throw first.
    /// </summary>
    public static bool TryParseTimeSpan(
      string timeSpanString,
      IFormatProvider formatProvider,
      out PrecisionTimeSpan precisionTimeSpan)
    {
      formatProvider = PrecisionTimingFormatter.generateDefaultFormatProviderIfNecessary(formatProvider);
      precisionTimeSpan = PrecisionTimeSpan.Zero;
      string noFractionalSeconds;
      ulong largeFractionalSecondTicks;
      PrecisionTimingFormatter.ExtractFractionalSecondsFromTimeSpanString(timeSpanString, formatProvider, out noFractionalSeconds, out largeFractionalSecondTicks);
      TimeSpan result;
      bool parsed = TimeSpan.TryParse(noFractionalSeconds, formatProvider, out result);
      if (parsed)
      {
        precisionTimeSpan = new PrecisionTimeSpan(result);
        if (largeFractionalSecondTicks > 0UL)
          precisionTimeSpan = new PrecisionTimeSpan(precisionTimeSpan.WholeSeconds, largeFractionalSecondTicks);
      }
      return parsed;
    }

    private static void ExtractFractionalSecondsFromTimeSpanString(
      string timeSpanString,
      IFormatProvider formatProvider,
      out string noFractionalSeconds,
      out ulong largeFractionalSecondTicks)
    {
      largeFractionalSecondTicks = 0UL;
      // With the invariant culture the pattern becomes ^(.+)(\.\d{8,})$, which splits
      // "1.02:03:04.123456789" into "1.02:03:04" and ".123456789"; the point in "1.02" is skipped
      // because only two digits follow it.
      Regex regex = new Regex(string.Format(formatProvider, PrecisionTimingFormatter._durationSeparatorPattern, new object[2]
      {
        PrecisionTimingFormatter.getDecimalSeparator(formatProvider),
        PrecisionTimingFormatter._numberOfDigitsBeforeIntegerOverflow
      }));
      Match match = regex.Match(timeSpanString);
      // Retries with "." and switches the local provider to the invariant culture, so the digits
      // are later parsed with the separator that matched; the caller still uses its own provider
      // for TimeSpan.Parse.
      if (!match.Success)
      {
        formatProvider = CultureInfo.InvariantCulture;
        regex = new Regex(string.Format(formatProvider, PrecisionTimingFormatter._durationSeparatorPattern, new object[2]
        {
          PrecisionTimingFormatter.getDecimalSeparator(formatProvider),
          PrecisionTimingFormatter._numberOfDigitsBeforeIntegerOverflow
        }));
        match = regex.Match(timeSpanString);
      }
      string fractionalSeconds;
      if (match.Success)
      {
        noFractionalSeconds = match.Groups[1].Value;
        fractionalSeconds = match.Groups[2].Value;
      }
      else
      {
        noFractionalSeconds = timeSpanString;
        fractionalSeconds = string.Empty;
      }
      if (string.IsNullOrEmpty(fractionalSeconds))
        return;
      // Group 2 still carries the separator, which the conversion parses as part of the number.
      largeFractionalSecondTicks = PrecisionTimingFormatter.femptosecondsStringToTicks(fractionalSeconds, formatProvider);
    }

    /// <summary>
    /// Returns the seconds value of the ticks as text below one, starting with the separator and
    /// without a leading zero.
    /// </summary>
    private static string femptosecondsTicksToString(
      ulong ticksToStringify,
      IFormatProvider formatProvider,
      int maxDecimalPlaces)
    {
      // Zero ticks skip the arithmetic, giving ".0" under a "." culture.
      if (ticksToStringify == 0UL)
        return PrecisionTimingFormatter.getDecimalSeparator(formatProvider) + "0";
      // ulong.ToString writes plain digits that PreciseFloat can parse; ToString(maxDecimalPlaces)
      // caps the digits written.
      return new PrecisionTimingFormatter.PreciseFloat(ticksToStringify.ToString(formatProvider), formatProvider).Multiply(PrecisionTimingFormatter._femptosecondsPerWholeSecond).ToString(maxDecimalPlaces);
    }

    private static string getDecimalSeparator(IFormatProvider formatProvider)
    {
      return PrecisionTimingFormatter.generateDefaultFormatProviderIfNecessary(formatProvider).NumberFormat.NumberDecimalSeparator;
    }

    /// <summary>
    /// Providers that are not a CultureInfo, including a bare NumberFormatInfo, are replaced by the
    /// current culture. Each call builds a new CultureInfo by name with user overrides off.
    /// </summary>
    private static CultureInfo generateDefaultFormatProviderIfNecessary(IFormatProvider formatProvider)
    {
      CultureInfo cultureInfo = formatProvider as CultureInfo ?? CultureInfo.CurrentCulture;
      return new CultureInfo(cultureInfo.Name, false);
    }

    /// <summary>
    /// The input is a fraction string with its leading separator, such as ".123456789012".
    /// </summary>
    private static ulong femptosecondsStringToTicks(
      string femptosecondsAsString,
      IFormatProvider formatProvider)
    {
      // Strings of up to sixteen characters, separator included, take the double path: the value
      // is divided by the per-tick seconds and truncated by the cast. A double holds about 15 to
      // 17 significant digits, so longer strings use PreciseFloat.
      if (femptosecondsAsString.Length <= 16)
        return (ulong) (double.Parse(femptosecondsAsString, formatProvider) / 5.421010862427522E-20);
      string wholeTicks = new PrecisionTimingFormatter.PreciseFloat(femptosecondsAsString, formatProvider).Multiply(PrecisionTimingFormatter._minSecondsToFemptoSecondsRatio).ToString();
      string decimalSeparator = PrecisionTimingFormatter.getDecimalSeparator(formatProvider);
      // Keeping only the text before the separator truncates the product to whole ticks.
      if (wholeTicks.Contains(decimalSeparator))
        wholeTicks = wholeTicks.Substring(0, wholeTicks.IndexOf(decimalSeparator, StringComparison.OrdinalIgnoreCase));
      // A product below one prints as separator then digits, leaving an empty string here, which
      // counts as zero ticks.
      return string.IsNullOrEmpty(wholeTicks) ? 0UL : ulong.Parse(wholeTicks, formatProvider);
    }

    /// <summary>
    /// Exact decimal: _digits holds one digit per entry, least significant first, and the value is
    /// the sign times those digits read as an integer times ten to the power _decimalPointIndex.
    /// For example 12.5 is stored as [5,2,1] with index -1.
    /// </summary>
    private class PreciseFloat
    {
      /// <summary>
      /// Each entry is 0 to 9 once parsing finishes; -1 marks the separator only inside fromString.
      /// </summary>
      private readonly List<sbyte> _digits;
      /// <summary>
      /// Zero is always positive, since normalize resets the sign when no digits remain.
      /// </summary>
      private bool _isPositive;
      /// <summary>
      /// Power of ten of _digits[0]; parsing leaves it zero or negative.
      /// </summary>
      private int _decimalPointIndex;
      private IFormatProvider _formatProvider;
      /// <summary>
      /// Supplies the separator and sign symbols for parsing and ToString.
      /// </summary>
      private NumberFormatInfo numberFormat;

      /// <summary>
      /// An instance with no digits stands for zero.
      /// </summary>
      public PreciseFloat(IFormatProvider formatProvider)
      {
        this._digits = new List<sbyte>();
        this._isPositive = true;
        this._formatProvider = formatProvider;
        CultureInfo cultureInfo = formatProvider as CultureInfo ?? CultureInfo.CurrentCulture;
        this.numberFormat = cultureInfo.NumberFormat;
      }

      public PreciseFloat(string value, IFormatProvider formatProvider)
        : this(formatProvider)
      {
        this.fromString(value);
      }

      /// <summary>
      /// Reads right to left: "12.5" yields [5,-1,2,1], the marker at position 1 is removed and the
      /// index becomes -1, giving [5,2,1]. A sign anywhere in the text sets the sign, and any other
      /// non-digit character makes sbyte.Parse throw.
      /// </summary>
      private void fromString(string value)
      {
        this._digits.Clear();
        value = value.Trim();
        for (int index = value.Length - 1; index >= 0; --index)
        {
          if (value[index].ToString() == this.numberFormat.NumberDecimalSeparator)
            this._digits.Add((sbyte) -1);
          else if (value[index].ToString() == this.numberFormat.PositiveSign)
            this._isPositive = true;
          else if (value[index].ToString() == this.numberFormat.NegativeSign)
            this._isPositive = false;
          else
            this._digits.Add(sbyte.Parse(value[index].ToString(), this._formatProvider));
        }
        // The marker's position equals the number of digits after the separator.
        int index1 = this._digits.IndexOf((sbyte) -1);
        if (index1 != -1)
        {
          this._digits.RemoveAt(index1);
          this._decimalPointIndex -= index1;
        }
        this.normalize();
      }

      private int Length
      {
        get
        {
          return this._digits.Count;
        }
      }

      private sbyte this[int index]
      {
        get
        {
          return this._digits[index];
        }
      }

      public bool Sign
      {
        get
        {
          return this._isPositive;
        }
      }

      /// <summary>
      /// The digit list is copied entry by entry, so changing the clone leaves the original alone;
      /// the number format object is shared.
      /// </summary>
      public PrecisionTimingFormatter.PreciseFloat Clone()
      {
        PrecisionTimingFormatter.PreciseFloat clone = new PrecisionTimingFormatter.PreciseFloat(this._formatProvider);
        clone._isPositive = this._isPositive;
        clone._decimalPointIndex = this._decimalPointIndex;
        clone._digits.AddRange(this._digits);
        clone.numberFormat = this.numberFormat;
        return clone;
      }

      /// <summary>
      /// Drops high-order zeros, then low-order zeros right of the point: "012.50" goes from
      /// [0,5,2,1,0] with index -2 to [5,2,1] with index -1. Zeros at the point or left of it stay,
      /// so 100 keeps [0,0,1].
      /// </summary>
      private void normalize()
      {
        for (int index = this.Length - 1; index >= 0 && this._digits[index] == 0; --index)
          this._digits.RemoveAt(index);
        while (this._decimalPointIndex < 0 && this.Length > 0 && this._digits[0] == 0)
        {
          this._digits.RemoveAt(0);
          ++this._decimalPointIndex;
        }
        if (this.Length != 0)
          return;
        this._isPositive = true;
      }

      /// <summary>
      /// Pads low-order zeros until this exponent is no larger than the other's; calling it both
      /// ways aligns both, e.g. 1.5 ([5,1], -1) and 2 ([2], 0) become [5,1] and [0,2] at -1.
      /// </summary>
      private void normalizeIndices(PrecisionTimingFormatter.PreciseFloat other)
      {
        while (this._decimalPointIndex > other._decimalPointIndex)
        {
          --this._decimalPointIndex;
          this._digits.Insert(0, (sbyte) 0);
        }
      }

      private void changeSign()
      {
        this._isPositive = !this._isPositive;
      }

      private PrecisionTimingFormatter.PreciseFloat absoluteValue()
      {
        PrecisionTimingFormatter.PreciseFloat preciseFloat = this.Clone();
        preciseFloat._isPositive = true;
        return preciseFloat;
      }

      public PrecisionTimingFormatter.PreciseFloat Multiply(PrecisionTimingFormatter.PreciseFloat value)
      {
        return PrecisionTimingFormatter.PreciseFloat.Multiply(this, value);
      }

      /// <summary>
      /// Schoolbook multiplication on clones, so the arguments are not changed. Swapping makes b
      /// the shorter number, so fewer partial rows are built. Example: 1.2 × 3 gives one row [6,3]
      /// with exponent -1, i.e. 3.6.
      /// </summary>
      public static PrecisionTimingFormatter.PreciseFloat Multiply(
        PrecisionTimingFormatter.PreciseFloat a,
        PrecisionTimingFormatter.PreciseFloat b)
      {
        a = a.Clone();
        b = b.Clone();
        IFormatProvider formatProvider = a._formatProvider;
        if (b.Length > a.Length)
        {
          PrecisionTimingFormatter.PreciseFloat preciseFloat = a;
          a = b;
          b = preciseFloat;
        }
        PrecisionTimingFormatter.PreciseFloat product = new PrecisionTimingFormatter.PreciseFloat(formatProvider);
        List<PrecisionTimingFormatter.PreciseFloat> floatList = new List<PrecisionTimingFormatter.PreciseFloat>();
        // Equal signs give a positive product.
        product._isPositive = a.Sign == b.Sign;
        // Exponents add, as in 10^-1 × 10^0 = 10^-1.
        product._decimalPointIndex = a._decimalPointIndex + b._decimalPointIndex;
        for (int index = 0; index < b.Length; ++index)
        {
          PrecisionTimingFormatter.PreciseFloat preciseFloat = new PrecisionTimingFormatter.PreciseFloat(formatProvider);
          preciseFloat._decimalPointIndex = product._decimalPointIndex;
          int carry = 0;
          // Row i is shifted by i low-order zeros, like moving one place left in long
          // multiplication.
          for (int index1 = 0; index1 < index; ++index1)
            preciseFloat._digits.Add((sbyte) 0);
          for (int index1 = 0; index1 < a.Length; ++index1)
          {
            // A digit product plus carry is at most 9 × 9 + 8 = 89, so the carry never exceeds 8.
            int digitProduct = a[index1] * b[index] + carry;
            carry = digitProduct / 10;
            int digit = digitProduct % 10;
            preciseFloat._digits.Add((sbyte) digit);
          }
          while (carry > 0)
          {
            int digit = carry % 10;
            carry /= 10;
            preciseFloat._digits.Add((sbyte) digit);
          }
          floatList.Add(preciseFloat);
        }
        // All rows share the product's exponent, so Add sums them directly.
        foreach (PrecisionTimingFormatter.PreciseFloat preciseFloat in floatList)
          product = product.Add(preciseFloat);
        product.normalize();
        return product;
      }

      public PrecisionTimingFormatter.PreciseFloat Add(PrecisionTimingFormatter.PreciseFloat value)
      {
        return PrecisionTimingFormatter.PreciseFloat.Add(this, value);
      }

      /// <summary>
      /// Both arguments are normalized in place before cloning, so callers see their objects
      /// normalized with the value unchanged. Mixed signs are sent to Subtract with the negative
      /// operand's sign flipped.
      /// </summary>
      public static PrecisionTimingFormatter.PreciseFloat Add(
        PrecisionTimingFormatter.PreciseFloat a,
        PrecisionTimingFormatter.PreciseFloat b)
      {
        a.normalize();
        b.normalize();
        a = a.Clone();
        b = b.Clone();
        IFormatProvider formatProvider = a._formatProvider;
        if (a.Sign && !b.Sign)
        {
          b.changeSign();
          return PrecisionTimingFormatter.PreciseFloat.Subtract(a, b);
        }
        if (!a.Sign && b.Sign)
        {
          a.changeSign();
          return PrecisionTimingFormatter.PreciseFloat.Subtract(b, a);
        }
        // Aligning exponents lets digits at equal positions be added.
        a.normalizeIndices(b);
        b.normalizeIndices(a);
        PrecisionTimingFormatter.PreciseFloat sum = new PrecisionTimingFormatter.PreciseFloat(formatProvider);
        sum._decimalPointIndex = a._decimalPointIndex;
        // Swapping puts the longer list in a, whose extra high digits then only take the carry.
        if (b.Length > a.Length)
        {
          PrecisionTimingFormatter.PreciseFloat swap = a;
          a = b;
          b = swap;
        }
        sbyte carry = 0;
        int index;
        for (index = 0; index < b.Length; ++index)
        {
          sbyte digit = (sbyte) ((a[index] + b[index] + carry) % 10);
          carry = (sbyte) ((a[index] + b[index] + carry) / 10);
          sum._digits.Add(digit);
        }
        for (int index1 = b.Length; index1 < a.Length; ++index1)
        {
          sbyte digit = (sbyte) ((a[index1] + carry) % 10);
          carry = (sbyte) ((a[index1] + carry) / 10);
          sum._digits.Add(digit);
        }
        // The final carry is at most 1 and becomes a new high digit, e.g. 9 + 1 gives [0,1].
        if (carry > 0)
          sum._digits.Add(carry);
        // Both signs agree here, so the sum is negative only when both operands are.
        sum._isPositive = a.Sign && b.Sign;
        sum.normalize();
        return sum;
      }

      /// <summary>
      /// Mixed signs turn into an addition: a - (-b) = a + b and -a - b = -(a + b).
      /// </summary>
      public static PrecisionTimingFormatter.PreciseFloat Subtract(
        PrecisionTimingFormatter.PreciseFloat a,
        PrecisionTimingFormatter.PreciseFloat b)
      {
        a.normalize();
        b.normalize();
        a = a.Clone();
        b = b.Clone();
        IFormatProvider formatProvider = a._formatProvider;
        if (a.Sign && !b.Sign)
        {
          b.changeSign();
          return PrecisionTimingFormatter.PreciseFloat.Add(a, b);
        }
        if (!a.Sign && b.Sign)
        {
          a.changeSign();
          PrecisionTimingFormatter.PreciseFloat sum = PrecisionTimingFormatter.PreciseFloat.Add(a, b);
          sum.changeSign();
          return sum;
        }
        PrecisionTimingFormatter.PreciseFloat difference = new PrecisionTimingFormatter.PreciseFloat(formatProvider);
        a.normalizeIndices(b);
        b.normalizeIndices(a);
        difference._decimalPointIndex = a._decimalPointIndex;
        bool swapped = false;
        // After normalizing and aligning, the longer digit list has the larger magnitude, so it
        // becomes the minuend and the sign flips.
        if (b.Length > a.Length)
        {
          PrecisionTimingFormatter.PreciseFloat swap = a;
          a = b;
          b = swap;
          swapped = true;
        }
        else
        {
          PrecisionTimingFormatter.PreciseFloat absoluteA = a.absoluteValue();
          PrecisionTimingFormatter.PreciseFloat absoluteB = b.absoluteValue();
          // Equal magnitudes return zero at once.
          if (absoluteA < absoluteB)
          {
            PrecisionTimingFormatter.PreciseFloat swap = a;
            a = b;
            b = swap;
            swapped = true;
          }
          else if (!(absoluteA > absoluteB))
            return new PrecisionTimingFormatter.PreciseFloat(formatProvider);
        }
        // Example 10 - 9: [0,1] minus [9] gives 0 - 9, stored as 1 with borrow 1, then 1 - 1 = 0,
        // so [1,0]. The difference is not normalized, so high-order zeros like this one can
        // remain.
        sbyte borrow = 0;
        int index;
        for (index = 0; index < b.Length; ++index)
        {
          sbyte digit = (sbyte) (a[index] - b[index] - borrow);
          if (digit < 0)
          {
            borrow = (sbyte) 1;
            digit = (sbyte) (10 + digit);
          }
          else
            borrow = (sbyte) 0;
          difference._digits.Add(digit);
        }
        for (int index1 = b.Length; index1 < a.Length; ++index1)
        {
          sbyte digit = (sbyte) (a[index1] - borrow);
          if (digit < 0)
          {
            borrow = (sbyte) 1;
            digit = (sbyte) (10 + digit);
          }
          else
            borrow = (sbyte) 0;
          difference._digits.Add(digit);
        }
        // Both positive gives a positive result unless swapped; both negative gives a negative
        // result unless swapped.
        difference._isPositive = a.Sign && b.Sign ? !swapped : swapped;
        return difference;
      }

      /// <summary>
      /// Equals is not overridden here, so the early zero comes only for the same instance. Both
      /// operands are aligned in place. For the absolute values Subtract passes in, the result
      /// comes from comparing the highest digit positions and then digits from the most significant
      /// down.
      /// </summary>
      public int CompareTo(PrecisionTimingFormatter.PreciseFloat preciseFloat)
      {
        if (this.Equals(preciseFloat))
          return 0;
        if (this.Sign && !preciseFloat.Sign)
          return 1;
        if (!this.Sign && !preciseFloat.Sign)
          return -1;
        this.normalizeIndices(preciseFloat);
        preciseFloat.normalizeIndices(this);
        int magnitudeDifference = this._decimalPointIndex + this._digits.Count - (preciseFloat._decimalPointIndex + preciseFloat._digits.Count);
        if (magnitudeDifference > 0)
          return 1;
        if (magnitudeDifference < 0)
          return -1;
        for (int index = this.Length - 1; index >= 0; --index)
        {
          if (this[index] > preciseFloat[index])
            return 1;
          if (this[index] < preciseFloat[index])
            return -1;
        }
        return 0;
      }

      /// <summary>
      /// Two nulls compare false; a null left operand returns true, and a null right operand
      /// returns false.
      /// </summary>
      public static bool operator <(
        PrecisionTimingFormatter.PreciseFloat a,
        PrecisionTimingFormatter.PreciseFloat b)
      {
        if (a == null && b == null)
          return false;
        if (a == null)
          return true;
        return b != null && a.CompareTo(b) == -1;
      }

      public static bool operator >(
        PrecisionTimingFormatter.PreciseFloat a,
        PrecisionTimingFormatter.PreciseFloat b)
      {
        if (a == null && b == null)
          return false;
        if (a == null)
          return true;
        return b != null && b.CompareTo(a) == -1;
      }

      public override string ToString()
      {
        return this.ToString(int.MaxValue);
      }

      /// <summary>
      /// maxDecimalPlaces counts every digit written, integer or fractional, including zeros after
      /// the point: 12.5 prints "12.5" in full but "12" with a limit of 2, and 0.05 prints ".05"
      /// with no leading zero.
      /// </summary>
      public string ToString(int maxDecimalPlaces)
      {
        StringBuilder stringBuilder = new StringBuilder(this._digits.Count);
        if (!this.Sign)
          stringBuilder.Append(this.numberFormat.NegativeSign);
        int index = this.Length - 1;
        bool separatorAppended = false;
        // Values below 0.1 first get the separator and zeros up to the highest digit.
        if (index + this._decimalPointIndex + 1 < 0)
        {
          separatorAppended = true;
          stringBuilder.Append(this.numberFormat.NumberDecimalSeparator);
          while (index + this._decimalPointIndex + 1 < 0 && maxDecimalPlaces > 0)
          {
            if (maxDecimalPlaces == 1 && index + this._decimalPointIndex + 1 == 0 && this._digits[index] >= 5)
              stringBuilder.Append('1');
            else
              stringBuilder.Append('0');
            ++index;
            --maxDecimalPlaces;
          }
        }
        for (int index1 = this.Length - 1; index1 >= 0 && maxDecimalPlaces > 0; --index1)
        {
          // The separator goes right before the digit at exponent -1.
          if (!separatorAppended && index1 + this._decimalPointIndex + 1 == 0)
          {
            stringBuilder.Append(this.numberFormat.NumberDecimalSeparator);
            separatorAppended = true;
          }
          stringBuilder.Append(this._digits[index1].ToString(CultureInfo.InvariantCulture));
          --maxDecimalPlaces;
        }
        // Zero, with no digits, prints as "0".
        if (this.Length == 0)
          stringBuilder.Append('0');
        return stringBuilder.ToString();
      }
    }
  }
}
