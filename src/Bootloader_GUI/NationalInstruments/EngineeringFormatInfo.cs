namespace NationalInstruments {
  using System;
  using System.Collections;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.Diagnostics.CodeAnalysis;
  using System.Globalization;
  using System.Runtime.Serialization;
  using System.Security;
  using System.Security.Permissions;
  using System.Text;
  using System.Text.RegularExpressions;

  using NationalInstruments.Internal;
  using NationalInstruments.Restricted;

  /// <summary>
  /// Objects of this type supply culture-specific engineering format information. 
  /// </summary>
  [Serializable]
  public sealed class EngineeringFormatInfo : IFormatProvider, ICustomFormatter, ICloneable, ISerializable {
    //**************************************************************************
    // Format-string related fields.
    //**************************************************************************
    private static readonly string[] FormatBases = {
                                                     FormatBaseEngineeringAbbreviatedLower,
                                                     FormatBaseEngineeringAbbreviatedUpper,
                                                     FormatBaseEngineeringLower,
                                                     FormatBaseEngineeringUpper,
                                                     FormatBaseSIPrefixAbbreviated,
                                                     FormatBaseSISymbolAbbreviated,
                                                     FormatBaseSIPrefix,
                                                     FormatBaseSISymbol
    };

    //**************************************************************************
    // Serialization-related fields.
    //**************************************************************************
    private const string FormatBaseEngineeringAbbreviatedLower = "ee";
    private const string FormatBaseEngineeringAbbreviatedUpper = "EE";
    private const string FormatBaseEngineeringLower = "eee";
    private const string FormatBaseEngineeringUpper = "EEE";
    private const string FormatBaseSIPrefixAbbreviated = "ss";
    private const string FormatBaseSISymbolAbbreviated = "s";
    private const string FormatBaseSIPrefix = "SS";
    private const string FormatBaseSISymbol = "S";
    /// <summary>
    /// These key names must match between GetObjectData and the serialization constructor.
    /// </summary>
    private const string IsReadOnlyKey = "IsReadOnly";
    private const string UnitsKey = "Units";

    /// <summary>
    /// An enumeration of the exponents for SI units.
    /// </summary>
    private enum SIExponent {
      /// <summary>
      /// Each member's value is the power of ten it stands for. FormatRest casts a computed
      /// exponent straight to this type for lookup, so values must stay equal to their exponents.
      /// There is no member for 0.
      /// </summary>
      Yotta = 24,
      Zetta = 21,
      Exa = 18,
      Peta = 15,
      Tera = 12,
      Giga = 9,
      Mega = 6,
      Kilo = 3,
      Milli = -3,
      Micro = -6,
      Nano = -9,
      Pico = -12,
      Femto = -15,
      Atto = -18,
      Zepto = -21,
      Yocto = -24,
    }

    /// <summary>
    /// An SI unit is modeled as a prefix, symbol, and exponent.
    /// </summary>
    [Serializable]
    private sealed class SIUnit : IComparable, ISerializable, ICloneable {
      //**************************************************************************
      // Serialization related fields.
      //**************************************************************************
      private const string PrefixKey = "Prefix";
      private const string SymbolKey = "Symbol";
      private const string ExponentKey = "Exponent";

      private string _prefix;
      private string _symbol;
      private readonly int _exponent;

      /// <summary>
      /// Initializes a new instance of the EngineeringFormatInfo.SIUnit class.
      /// </summary>
      /// <param name="prefix">The prefix.</param>
      /// <param name="symbol">The symbol.</param>
      /// <param name="exponent">The exponent.</param>
      public SIUnit(string prefix, string symbol, int exponent) {
        _prefix = prefix;
        _symbol = symbol;
        _exponent = exponent;
      }

      // *************************************************************************
      // Serialization related constructor.
      // *************************************************************************

      /// <summary>
      /// Initializes a new instance of the EngineeringFormatInfo.SIUnit class.
      /// </summary>
      /// <param name="info">The <see cref="SerializationInfo"/> to populate with data.</param>
      /// <param name="context">The destination for this serialization.</param>
      private SIUnit(SerializationInfo info, StreamingContext context) {
        if (info == null)
          throw ExceptionBuilderBase.ArgumentNull("info");

        // Keys must match those written by GetObjectData.
        _prefix = info.GetString(PrefixKey);
        _symbol = info.GetString(SymbolKey);
        _exponent = info.GetInt32(ExponentKey);
      }

      // *************************************************************************
      // Serialization related methods.
      // *************************************************************************

      /// <summary>
      /// Gets data to serialize.
      /// </summary>
      /// <param name="info">The holder for the serialized data.</param>
      /// <param name="context">The context of the serialized data.</param>
      [SecurityCritical]
      void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) {
        if (info == null)
          throw ExceptionBuilderBase.ArgumentNull("info");

        info.AddValue(PrefixKey, _prefix);
        info.AddValue(SymbolKey, _symbol);
        info.AddValue(ExponentKey, _exponent);
      }

      // *************************************************************************
      // Public methods.
      // *************************************************************************

      /// <summary>
      /// Creates a copy of this SIUnit for the renderer.
      /// </summary>
      /// <returns>A copy of the SIUnit.</returns>
      public object Clone() {
        return new SIUnit(_prefix, _symbol, _exponent);
      }

      /// <summary>
      /// Compares this instance with a specified System.Object and indicates whether this 
      /// instance precedes, follows, or appears in the same position as the specified 
      /// System.Object in the sort order.  
      /// </summary>
      /// <param name="obj">The object to compare this instance to.</param>
      /// <returns>
      /// A 32-bit signed integer indicating the relative order of this instance and value.
      /// </returns>
      public int CompareTo(object obj) {
        // Only the exponent is compared; prefix and symbol are ignored. A null or non-SIUnit
        // argument throws.
        if (!(obj is SIUnit))
          throw ExceptionBuilderBase.InvalidArgument("obj");

        return Exponent.CompareTo(((SIUnit)obj).Exponent);
      }

      // *************************************************************************
      // Public accessors.
      // *************************************************************************

      /// <summary>
      /// Gets or sets Prefix.
      /// </summary>
      public string Prefix {
        get {
          return _prefix;
        }
        set {
          _prefix = value;
        }
      }

      /// <summary>
      /// Gets or sets the Symbol text.
      /// </summary>
      public string Symbol {
        get {
          return _symbol;
        }
        set {
          _symbol = value;
        }
      }

      /// <summary>
      /// Gets the exponent.
      /// </summary>
      public int Exponent {
        get {
          return _exponent;
        }
      }
    }

    private bool _isReadOnly;
    /// <summary>
    /// Keys are boxed SIExponent values and values are SIUnit. A lookup with an int key of the same
    /// number does not find the entry.
    /// </summary>
    private readonly Hashtable _units;

    /// <summary>
    /// Initializes a new instance of the EngineeringFormatInfo class.
    /// </summary>
    public EngineeringFormatInfo() {
      _isReadOnly = false;
      _units = new Hashtable();

      // GetPrefix, GetSymbol and their setters cast the lookup result directly, so every
      // SIExponent member must be added here.
      AddSIUnit(SIExponent.Yotta, "yotta", "Y");
      AddSIUnit(SIExponent.Zetta, "zetta", "Z");
      AddSIUnit(SIExponent.Exa, "exa", "E");
      AddSIUnit(SIExponent.Peta, "peta", "P");
      AddSIUnit(SIExponent.Tera, "tera", "T");
      AddSIUnit(SIExponent.Giga, "giga", "G");
      AddSIUnit(SIExponent.Mega, "mega", "M");
      AddSIUnit(SIExponent.Kilo, "kilo", "k");
      AddSIUnit(SIExponent.Milli, "milli", "m");
      AddSIUnit(SIExponent.Micro, "micro", "µ");
      AddSIUnit(SIExponent.Nano, "nano", "n");
      AddSIUnit(SIExponent.Pico, "pico", "p");
      AddSIUnit(SIExponent.Femto, "femto", "f");
      AddSIUnit(SIExponent.Atto, "atto", "a");
      AddSIUnit(SIExponent.Zepto, "zepto", "z");
      AddSIUnit(SIExponent.Yocto, "yocto", "y");
    }

    // *************************************************************************
    // Serialization related methods.
    // *************************************************************************

    /// <summary>
    /// Initializes a new instance of the EngineeringFormatInfo class.
    /// </summary>
    /// <param name="info">The <see cref="SerializationInfo"/> to populate with data.</param>
    /// <param name="context">The destination for this serialization.</param>
    private EngineeringFormatInfo(SerializationInfo info, StreamingContext context) {
      if (info == null)
        throw ExceptionBuilderBase.ArgumentNull("info");

      // The saved read-only flag is restored as is, so a serialized read-only instance stays
      // read-only.
      _isReadOnly = info.GetBoolean(IsReadOnlyKey);
      _units = (Hashtable)info.GetValue(UnitsKey, typeof(Hashtable));
    }

    /// <summary>
    /// Copies this instance.
    /// </summary>
    /// <param name="efi">The source object.</param>
    private EngineeringFormatInfo(EngineeringFormatInfo efi) {
      // A copy always starts writable, even from Default. Units are cloned, so setters on the copy
      // never change the source.
      _isReadOnly = false;
      _units = new Hashtable();
      foreach (SIExponent key in efi._units.Keys) {
        _units.Add(key, ((SIUnit)efi._units[key]).Clone());
      }
    }
    /// <summary>
    /// Gets data to serialize.
    /// </summary>
    /// <param name="info">The holder for the serialized data.</param>
    /// <param name="context">The context of the serialized data.</param>
    [SecurityCritical]
    void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) {
      if (info == null)
        throw ExceptionBuilderBase.ArgumentNull("info");

      info.AddValue(IsReadOnlyKey, _isReadOnly);
      info.AddValue(UnitsKey, _units, typeof(Hashtable));
    }

    // *************************************************************************
    // Private helpers
    // *************************************************************************

    /// <summary>
    /// Private helper that adds an SIUnit along with its prefix, symbol, and exponent.
    /// </summary>
    /// <param name="exponent">The exponent.</param>
    /// <param name="prefix">The prefix.</param>
    /// <param name="symbol">The symbol.</param>
    private void AddSIUnit(SIExponent exponent, string prefix, string symbol) {
      // Hashtable.Add throws if the same exponent is added twice.
      _units.Add(exponent, new SIUnit(prefix, symbol, (int)exponent));
    }

    /// <summary>
    /// Private helper for returning the prefix associated with an index.
    /// </summary>
    /// <param name="exponent">SIExponent of the SIUnit in question.</param>
    /// <returns>The prefix.</returns>
    private string GetPrefix(SIExponent exponent) {
      return ((SIUnit)_units[exponent]).Prefix;
    }

    /// <summary>
    /// Private helper for setting the prefix associated with an index.
    /// </summary>
    /// <param name="exponent">SIExponent of the SIUnit in question.</param>
    /// <param name="value">Prefix of the SIUnit index.</param>
    private void SetPrefix(SIExponent exponent, string value) {
      // The read-only check comes first, so a null value on a read-only instance reports the
      // read-only error. An empty string is accepted.
      CheckReadOnly();
      if (value == null)
        throw ExceptionBuilderBase.ArgumentNull("value");

      ((SIUnit)_units[exponent]).Prefix = value;
    }

    /// <summary>
    /// Private helper for returning the symbol associated with an index.
    /// </summary>
    /// <param name="exponent">SIExponent of the SIUnit in question.</param>
    /// <returns>The symbol.</returns>
    private string GetSymbol(SIExponent exponent) {
      return ((SIUnit)_units[exponent]).Symbol;
    }

    /// <summary>
    /// Private helper for setting the symbol associated with an index.
    /// </summary>
    /// <param name="exponent">SIExponent of the SIUnit in question.</param>
    /// <param name="value">Symbol of the SIUnit index.</param>
    private void SetSymbol(SIExponent exponent, string value) {
      CheckReadOnly();
      if (value == null)
        throw ExceptionBuilderBase.ArgumentNull("value");

      ((SIUnit)_units[exponent]).Symbol = value;
    }

    // *************************************************************************
    // Public accessors.
    // *************************************************************************

    /// <summary>
    /// Gets a value indicating whether this format collection is read-only.
    /// </summary>
    public bool IsReadOnly {
      get {
        return _isReadOnly;
      }
    }

    /// <summary>
    /// Gets or sets the yotta prefix.
    /// </summary>
    public string YottaPrefix {
      get {
        return GetPrefix(SIExponent.Yotta);
      }
      set {
        SetPrefix(SIExponent.Yotta, value);
      }
    }

    /// <summary>
    /// Gets or sets the yotta symbol.
    /// </summary>
    public string YottaSymbol {
      get {
        return GetSymbol(SIExponent.Yotta);
      }
      set {
        SetSymbol(SIExponent.Yotta, value);
      }
    }

    /// <summary>
    /// Gets or sets the zetta prefix.
    /// </summary>
    public string ZettaPrefix {
      get {
        return GetPrefix(SIExponent.Zetta);
      }
      set {
        SetPrefix(SIExponent.Zetta, value);
      }
    }

    /// <summary>
    /// Gets or sets the zetta symbol.
    /// </summary>
    public string ZettaSymbol {
      get {
        return GetSymbol(SIExponent.Zetta);
      }
      set {
        SetSymbol(SIExponent.Zetta, value);
      }
    }

    /// <summary>
    /// Gets or sets the exa prefix.
    /// </summary>
    public string ExaPrefix {
      get {
        return GetPrefix(SIExponent.Exa);
      }
      set {
        SetPrefix(SIExponent.Exa, value);
      }
    }

    /// <summary>
    /// Gets or sets the exa symbol.
    /// </summary>
    public string ExaSymbol {
      get {
        return GetSymbol(SIExponent.Exa);
      }
      set {
        SetSymbol(SIExponent.Exa, value);
      }
    }

    /// <summary>
    /// Gets or sets the peta prefix.
    /// </summary>
    public string PetaPrefix {
      get {
        return GetPrefix(SIExponent.Peta);
      }
      set {

        SetPrefix(SIExponent.Peta, value);
      }
    }

    /// <summary>
    /// Gets or sets the peta symbol.
    /// </summary>
    public string PetaSymbol {
      get {
        return GetSymbol(SIExponent.Peta);
      }
      set {

        SetSymbol(SIExponent.Peta, value);
      }
    }

    /// <summary>
    /// Gets or sets the tera prefix.
    /// </summary>
    public string TeraPrefix {
      get {
        return GetPrefix(SIExponent.Tera);
      }
      set {

        SetPrefix(SIExponent.Tera, value);
      }
    }

    /// <summary>
    /// Gets or sets the tera symbol.
    /// </summary>
    public string TeraSymbol {
      get {
        return GetSymbol(SIExponent.Tera);
      }
      set {

        SetSymbol(SIExponent.Tera, value);
      }
    }

    /// <summary>
    /// Gets or sets the giga prefix.
    /// </summary>
    public string GigaPrefix {
      get {
        return GetPrefix(SIExponent.Giga);
      }
      set {

        SetPrefix(SIExponent.Giga, value);
      }
    }

    /// <summary>
    /// Gets or sets the giga symbol.
    /// </summary>
    public string GigaSymbol {
      get {
        return GetSymbol(SIExponent.Giga);
      }
      set {

        SetSymbol(SIExponent.Giga, value);
      }
    }

    /// <summary>
    /// Gets or sets the mega prefix.
    /// </summary>
    public string MegaPrefix {
      get {
        return GetPrefix(SIExponent.Mega);
      }
      set {

        SetPrefix(SIExponent.Mega, value);
      }
    }

    /// <summary>
    /// Gets or sets the mega symbol.
    /// </summary>
    public string MegaSymbol {
      get {
        return GetSymbol(SIExponent.Mega);
      }
      set {

        SetSymbol(SIExponent.Mega, value);
      }
    }

    /// <summary>
    /// Gets or sets the kilo prefix.
    /// </summary>
    public string KiloPrefix {
      get {
        return GetPrefix(SIExponent.Kilo);
      }
      set {

        SetPrefix(SIExponent.Kilo, value);
      }
    }
    /// <summary>
    /// Gets or sets the kilo symbol.
    /// </summary>
    public string KiloSymbol {
      get {
        return GetSymbol(SIExponent.Kilo);
      }
      set {

        SetSymbol(SIExponent.Kilo, value);
      }
    }

    /// <summary>
    /// Gets or sets the milli prefix.
    /// </summary>
    public string MilliPrefix {
      get {
        return GetPrefix(SIExponent.Milli);
      }
      set {

        SetPrefix(SIExponent.Milli, value);
      }
    }

    /// <summary>
    /// Gets or sets the milli symbol.
    /// </summary>
    public string MilliSymbol {
      get {
        return GetSymbol(SIExponent.Milli);
      }
      set {

        SetSymbol(SIExponent.Milli, value);
      }
    }

    /// <summary>
    /// Gets or sets the micro prefix.
    /// </summary>
    public string MicroPrefix {
      get {
        return GetPrefix(SIExponent.Micro);
      }
      set {

        SetPrefix(SIExponent.Micro, value);
      }
    }

    /// <summary>
    /// Gets or sets the micro symbol.
    /// </summary>
    public string MicroSymbol {
      get {
        return GetSymbol(SIExponent.Micro);
      }
      set {

        SetSymbol(SIExponent.Micro, value);
      }
    }

    /// <summary>
    /// Gets or sets the nano prefix.
    /// </summary>
    public string NanoPrefix {
      get {
        return GetPrefix(SIExponent.Nano);
      }
      set {

        SetPrefix(SIExponent.Nano, value);
      }
    }

    /// <summary>
    /// Gets or sets the nano symbol.
    /// </summary>
    public string NanoSymbol {
      get {
        return GetSymbol(SIExponent.Nano);
      }
      set {

        SetSymbol(SIExponent.Nano, value);
      }
    }

    /// <summary>
    /// Gets or sets the pico prefix.
    /// </summary>
    public string PicoPrefix {
      get {
        return GetPrefix(SIExponent.Pico);
      }
      set {

        SetPrefix(SIExponent.Pico, value);
      }
    }

    /// <summary>
    /// Gets or sets the pico symbol.
    /// </summary>
    public string PicoSymbol {
      get {
        return GetSymbol(SIExponent.Pico);
      }
      set {

        SetSymbol(SIExponent.Pico, value);
      }
    }

    /// <summary>
    /// Gets or sets the femto prefix.
    /// </summary>
    public string FemtoPrefix {
      get {
        return GetPrefix(SIExponent.Femto);
      }
      set {

        SetPrefix(SIExponent.Femto, value);
      }
    }

    /// <summary>
    /// Gets or sets the femto symbol.
    /// </summary>
    public string FemtoSymbol {
      get {
        return GetSymbol(SIExponent.Femto);
      }
      set {

        SetSymbol(SIExponent.Femto, value);
      }
    }

    /// <summary>
    /// Gets or sets the atto prefix.
    /// </summary>
    public string AttoPrefix {
      get {
        return GetPrefix(SIExponent.Atto);
      }
      set {

        SetPrefix(SIExponent.Atto, value);
      }
    }

    /// <summary>
    /// Gets or sets the atto symbol.
    /// </summary>
    public string AttoSymbol {
      get {
        return GetSymbol(SIExponent.Atto);
      }
      set {

        SetSymbol(SIExponent.Atto, value);
      }
    }

    /// <summary>
    /// Gets or sets the zepto prefix.
    /// </summary>
    public string ZeptoPrefix {
      get {
        return GetPrefix(SIExponent.Zepto);
      }
      set {

        SetPrefix(SIExponent.Zepto, value);
      }
    }

    /// <summary>
    /// Gets or sets the zepto symbol.
    /// </summary>
    public string ZeptoSymbol {
      get {
        return GetSymbol(SIExponent.Zepto);
      }
      set {

        SetSymbol(SIExponent.Zepto, value);
      }
    }

    /// <summary>
    /// Gets or sets the yocto prefix.
    /// </summary>
    public string YoctoPrefix {
      get {
        return GetPrefix(SIExponent.Yocto);
      }
      set {

        SetPrefix(SIExponent.Yocto, value);
      }
    }

    /// <summary>
    /// Gets or sets the yocto symbol.
    /// </summary>
    public string YoctoSymbol {
      get {
        return GetSymbol(SIExponent.Yocto);
      }
      set {

        SetSymbol(SIExponent.Yocto, value);
      }
    }

    /// <summary>
    /// Gets a read-only engineering-format info that formats numbers
    /// using the current culture.
    /// </summary>
    public static EngineeringFormatInfo Default {
      get {
        // The flag is set before the instance is published, so no caller ever sees a writable
        // shared Default.
        if (_defaultFormat == null) {
          EngineeringFormatInfo efi = new EngineeringFormatInfo();
          efi._isReadOnly = true;
          _defaultFormat = efi;
        }

        return _defaultFormat;
      }
    }

    // *************************************************************************
    // Public methods
    // *************************************************************************

    /// <summary>
    /// Gets the EngineeringFormatInfo instance for the specified format provider.
    /// </summary>
    /// <param name="provider">The provider.</param>
    /// <returns>The EngineeringFormatInfo instance.</returns>
    [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "efi", Justification = "There is unreachable code.")]
    public static EngineeringFormatInfo GetInstance(IFormatProvider provider) {
      EngineeringFormatInfo efi = null;
      // Providers that do not know this type, such as CultureInfo, return null, and Default is
      // used instead.
      if (provider != null)
        efi = provider.GetFormat(typeof(EngineeringFormatInfo)) as EngineeringFormatInfo;
      if (efi == null)
        efi = EngineeringFormatInfo.Default;
      return efi;
    }

    /// <summary>
    /// Creates a read-only EngineeringFormatInfo from the specified instance.
    /// </summary>
    /// <param name="efi">The instance to control.</param>
    /// <returns>A read-only version of the instance.</returns>
    public static EngineeringFormatInfo ReadOnly(EngineeringFormatInfo efi) {
      if (efi == null)
        throw ExceptionBuilderBase.ArgumentNull("efi");

      EngineeringFormatInfo efiReadOnly;

      // An instance that is already read-only is returned as is; otherwise a clone is made so the
      // original stays writable.
      if (efi.IsReadOnly) {
        efiReadOnly = efi;
      } else {
        //Clone the instance and set the clone read only
        efiReadOnly = efi.Clone() as EngineeringFormatInfo;
        efiReadOnly._isReadOnly = true;
      }
      return efiReadOnly;
    }

    /// <summary>
    /// Gets the format according to the formatType.
    /// </summary>
    /// <param name="formatType">The format we want to get.</param>
    /// <returns>An object that corresponds to the format we requested, or null if there is no corresponding format.</returns>
    public object GetFormat(Type formatType) {
      // Answering ICustomFormatter with this instance is what lets String.Format(efi, "{0:S}", x)
      // call Format.
      if (formatType == typeof(ICustomFormatter) || formatType == typeof(EngineeringFormatInfo))
        return this;
      else
        return CultureInfo.CurrentCulture.GetFormat(formatType);
    }

    /// <summary>
    /// Copies the instance.
    /// </summary>
    /// <returns>A copy of the instance.</returns>
    public object Clone() {
      return new EngineeringFormatInfo(this);
    }

    /// <summary>
    /// Converts the specified string representation of a number to its double-precision floating-point number equivalent. A return value indicates whether the operation succeeded.
    /// </summary>
    /// <param name="format">A format string.</param>
    /// <param name="s">A string containing a number to convert.</param>
    /// <param name="formatProvider">An object that supplies culture-specific parsing information about s.</param>
    /// <param name="value">When the method returns, contains the double-precision floating-point number equivalent of the numeric value or symbol contained in s, if the conversion succeeded, or zero if the conversion failed. The conversion fails if the s parameter is Nothing, is not of the correct format, or represents a number less than <see cref="Double.MinValue"/> or greater than <see cref="Double.MaxValue"/>. This parameter is passed uninitialized; any value originally supplied in result will be overwritten.</param>
    /// <returns>true if s is successfully converted; otherwise, false.</returns>
    public bool TryParse(string format, string s, IFormatProvider formatProvider, out double value) {
      bool success = false;
      value = 0;
      // A null s or an unsupported format, including null, yields false and 0 without throwing.
      if (s != null && FormatDescriptor.IsSupportedFormat(format)) {
        FormatDescriptor descriptor = new FormatDescriptor(format);
        if (descriptor.IsEngineeringNotation()) {
          //Try parsing the engineering notation
          success = TryParseEngineeringNotation(descriptor, s, formatProvider, out value);
        } else {
          //Try parsing the SI-prefix notation
          success = TryParseSIPrefixNotation(descriptor, s, formatProvider, out value);
        }
      }
      return success;
    }

    /// <summary>
    /// Converts the string representation of a number to its double-precision floating-point number equivalent.
    /// </summary>
    /// <param name="format">A format string.</param>
    /// <param name="s">A string containing a number to convert.</param>
    /// <returns>A double-precision floating point number that is equivalent to the  specified numeric value or symbol s.</returns>
    public double Parse(string format, string s) {
      // Default is not a CultureInfo, so the current culture's separators and Default's unit table
      // are used.
      return Parse(format, s, EngineeringFormatInfo.Default);
    }

    /// <summary>
    /// Converts the string representation of a number in a specified style and culture-specific format to its double-precision floating-point number equivalent.
    /// </summary>
    /// <param name="format">A format string.</param>
    /// <param name="s">A string containing a number to convert.</param>
    /// <param name="formatProvider">An object that supplies culture-specific parsing information about s.</param>
    /// <returns>A double-precision floating point number that is equivalent to the  specified numeric value or symbol s, in the format specified by style and provider.</returns>
    public double Parse(string format, string s, IFormatProvider formatProvider) {
      if (format == null)
        throw ExceptionBuilderBase.ArgumentNull("format");
      if (s == null)
        throw ExceptionBuilderBase.ArgumentNull("s");
      // Checked here so that an unsupported format raises its own exception and not a parse
      // failure for s.
      if (FormatDescriptor.IsSupportedFormat(format) == false)
        throw ExceptionBuilder.InvalidEngineeringFormatString();
      double value;
      if (TryParse(format, s, formatProvider, out value) == false)
        throw ExceptionBuilder.InvalidEngineeringFormat(s);

      return value;
    }

    /// <summary>
    /// Parses the string that is formatted using engineering notation.
    /// </summary>
    /// <param name="format">The format descriptor.</param>
    /// <param name="s">The string to parse.</param>
    /// <param name="formatProvider">The format provider.</param>
    /// <param name="value">The value that has been parsed.</param>
    /// <returns>false if the parsing fails.</returns>
    private bool TryParseEngineeringNotation(FormatDescriptor format, string s, IFormatProvider formatProvider, out double value) {
      bool success = false;
      value = 0;

      //Determine the the number format information
      CultureInfo culture = formatProvider as CultureInfo ?? CultureInfo.CurrentCulture;
      // Any provider that is not a CultureInfo, including an EngineeringFormatInfo, makes the
      // pattern use the current culture's signs and decimal separator. Double.Parse still receives
      // formatProvider itself.
      NumberFormatInfo numberFormat = culture.NumberFormat ?? NumberFormatInfo.CurrentInfo;

      //Set the regular expression of the engineering-notation string
      Regex regex;
      if (format.LiteralSuffix.Length > 0) {
        // The value class allows digits, signs, the separator and e/E in any order; Double.Parse
        // decides whether they form a number. The literal is optional and matches any leading part
        // of the suffix. For example, with "ee'V'", the inputs "12.5e3 V", "12.5e3 " and "12.5e3"
        // all parse as 12500.
        regex = new Regex(String.Format(CultureInfo.InvariantCulture, "^\\s*(?<Value>[0-9{0}{1}{2}eE]*)\\s*(?<Literal>({3})?)\\s*$",
          Regex.Escape(numberFormat.PositiveSign),
          Regex.Escape(numberFormat.NegativeSign),
          Regex.Escape(numberFormat.NumberDecimalSeparator),
          RegexEscape(format.LiteralSuffix)));
      } else {
        regex = new Regex(String.Format(CultureInfo.InvariantCulture, "^\\s*(?<Value>[0-9{0}{1}{2}eE]*)\\s*$",
          Regex.Escape(numberFormat.PositiveSign),
          Regex.Escape(numberFormat.NegativeSign),
          Regex.Escape(numberFormat.NumberDecimalSeparator)));
      }

      //Match the engineering-notation string
      Match match = regex.Match(s);
      if (match.Success) {
        //Extract the matched value part of the string and parse it as a Double 
        string valueString = match.Groups["Value"].Value;
        try {
          // An empty value part, such as blank input or only the literal, still succeeds and
          // yields 0.
          if (valueString.Length > 0) {
            // A dangling exponent marker is dropped, with or without a trailing sign, so "6.02e",
            // "6.02e+" and "6.02e-" all parse as 6.02.
            if (valueString.ToUpperInvariant().EndsWith("E", StringComparison.Ordinal))
              valueString = valueString.Remove(valueString.Length - 1, 1); //handle the "6.02e" case

            if (valueString.ToUpperInvariant().EndsWith(String.Format(CultureInfo.InvariantCulture, "E{0}", numberFormat.PositiveSign), StringComparison.Ordinal) ||
                valueString.ToUpperInvariant().EndsWith(String.Format(CultureInfo.InvariantCulture, "E{0}", numberFormat.NegativeSign), StringComparison.Ordinal)) {
              valueString = valueString.Remove(valueString.Length - 2, 2); //handle the "6.02e+" and "6.02e-" cases
            }

            // A lone decimal separator parses as 0 instead of failing in Double.Parse.
            if (valueString == String.Format(CultureInfo.InvariantCulture, "{0}", numberFormat.NumberDecimalSeparator))
              value = 0;  //handle the "." case
            else
              value = Double.Parse(valueString, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite |
  NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent,
  formatProvider);
          }
          //Mark it as success
          success = true;
        } catch (FormatException) {
          // Only FormatException is turned into a false result.
          success = false;
        }
      }
      return success;
    }

    /// <summary>
    /// Parses the string that is formatted using standard SI-prefix notation.
    /// </summary>
    /// <param name="format">The format descriptor.</param>
    /// <param name="s">The string to parse.</param>
    /// <param name="formatProvider">The format provider.</param>
    /// <param name="value">The value that has been parsed.</param>
    /// <returns>false if the parsing fails.</returns>
    private bool TryParseSIPrefixNotation(FormatDescriptor format, string s, IFormatProvider formatProvider, out double value) {
      bool success = false;
      value = 0;

      // Prefixes and symbols come from the table of formatProvider, or from Default when the
      // provider has none, not from this instance.
      EngineeringFormatInfo efi = GetInstance(formatProvider);

      //Determine the number format information
      CultureInfo culture = formatProvider as CultureInfo ?? CultureInfo.CurrentCulture;
      NumberFormatInfo numberFormat = culture.NumberFormat ?? NumberFormatInfo.CurrentInfo;

      //Build up the SI-unit string for regular expression 
      bool isFirst = true;
      StringBuilder sb = new StringBuilder();
      // Each unit adds every leading part of its prefix and symbol to the alternation. For kilo
      // this is "k|ki|kil|kilo|k". The order of the alternatives follows Hashtable enumeration.
      foreach (SIExponent key in efi._units.Keys) {
        SIUnit arg = efi._units[key] as SIUnit;
        if (arg != null) {
          if (isFirst == false)
            sb.Append("|");
          sb.Append(RegexEscape(arg.Prefix));
          sb.Append("|");
          sb.Append(RegexEscape(arg.Symbol));
          isFirst = false;
        }
      }

      //Set the regular expression of the SI-prefix string, one for both SI-unit appendable, and another for SI-unit non-appendable
      Regex reg1 = new Regex(String.Format(CultureInfo.InvariantCulture, "^\\s*(?<Value>({0}|{1})?[0-9{2}]*)\\s*(?<SIUnit>({3})?)\\s*(?<Literal>({4}))\\s*$",
        Regex.Escape(numberFormat.PositiveSign),
        Regex.Escape(numberFormat.NegativeSign),
        Regex.Escape(numberFormat.NumberDecimalSeparator),
        sb,
        RegexEscape(format.LiteralSuffix)));

      // The value part is an optional sign followed by digits and separators. Unlike engineering
      // parsing, no exponent marker is accepted.
      Regex reg2 = new Regex(String.Format(CultureInfo.InvariantCulture, "^\\s*(?<Value>({0}|{1})?[0-9{2}]*)\\s*(?<SIUnit>({3})?)\\s*$",
        Regex.Escape(numberFormat.PositiveSign),
        Regex.Escape(numberFormat.NegativeSign),
        Regex.Escape(numberFormat.NumberDecimalSeparator),
        sb));

      //Match the string and try to parse the SI-prefix string
      Match reg2Match;
      // When a suffix exists, reg1, which needs at least the first character of the literal, is
      // tried first. Input without any literal falls back to reg2. For example, with "S'V'", "4.7
      // kV" matches reg1 and "4.7 k" matches reg2.
      if (format.LiteralSuffix.Length > 0) {
        //Match using regex which SI-unit is appendable
        reg2Match = reg1.Match(s);
        if (reg2Match.Success == false) {
          //Match using regex which SI-unit is not appendable
          reg2Match = reg2.Match(s);
        }
      } else
        //Match using regex which SI-unit is not appendable
        reg2Match = reg2.Match(s);
      if (reg2Match.Success) {
        string valueString = reg2Match.Groups["Value"].Value;
        string siUnitString = reg2Match.Groups["SIUnit"].Value;
        try {
          // An empty value part leaves 0, and scaling keeps it 0, so a bare "k" parses as 0.
          if (valueString.Length > 0) {
            //To parse regularly
            if (valueString == String.Format(CultureInfo.InvariantCulture, "{0}", numberFormat.NumberDecimalSeparator))
              value = 0;  //handle the "." case
            else
              value = Double.Parse(valueString, NumberStyles.Number, formatProvider);
          }

          //To find embedded exponent in SI-unit  
          int exponent = ParseSIExponent(siUnitString, formatProvider);
          // Example: "4.7" with "k" gives 4.7 * 10^3 = 4700. A partial unit such as "kil" matches
          // the pattern but has exponent 0, so the value is left unscaled.
          value = value * Math.Pow(10, exponent);

          success = true;
        } catch (FormatException) {
          success = false;
        }
      }
      return success;
    }
    /// <summary>
    /// Parse the string that is made up of the prefix or symbol for the SI-units only and return the exponent for the SI-unit.
    /// </summary>
    /// <param name="siUnitValueString">The string to parse.</param>
    /// <param name="formatProvider">The format provider.</param>
    /// <returns>The exponent for the SI-unit.</returns>
    private int ParseSIExponent(string siUnitValueString, IFormatProvider formatProvider) {
      int exponent = 0;

      // No unit text means exponent 0, i.e. the value is used as parsed.
      if (siUnitValueString.Length > 0) {
        //SIUnit should be in the string so trying to parse the exponent embedded in the SI-unit.
        EngineeringFormatInfo efi = GetInstance(formatProvider);
        foreach (SIExponent key in efi._units.Keys) {
          SIUnit currentSIUnit = (SIUnit)efi._units[key];
          // The comparison is an exact, case-sensitive ordinal match, so "m" selects milli and "M"
          // selects mega. Every entry is checked; if two units share a text, the last one in
          // Hashtable enumeration order wins.
          if (currentSIUnit.Prefix == siUnitValueString || currentSIUnit.Symbol == siUnitValueString) {
            //Found the matching exponent embedded in the SI-unit.
            exponent = currentSIUnit.Exponent;
          }
        }
      }

      return exponent;
    }

    /// <summary>
    /// Returns a regular-expression alternation of every leading substring of the string.
    /// </summary>
    /// <param name="s">The string to convert.</param>
    /// <returns>The leading substrings of s, separated by "|".</returns>
    private string RegexEscape(string s) {
      StringBuilder sb = new StringBuilder();
      // Example: "Hz" gives "H|Hz", and an empty string gives "". Characters are copied as they
      // are.
      for (int i = 0; i < s.Length; i++) {
        if (i > 0)
          sb.Append("|");
        sb.Append(s.Substring(0, i + 1));
      }
      return sb.ToString();
    }
    /// <summary>
    /// Formats an object.
    /// </summary>
    /// <param name="format">A format string.</param>
    /// <param name="arg">The object to format.</param>
    /// <param name="formatProvider">The format provider.</param>
    /// <returns>
    /// The formatted value.
    /// </returns>
    [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "1", Justification = "arg is intentionally handled here")]
    public string Format(string format, object arg, IFormatProvider formatProvider) {
      // Unsupported formats and non-numeric arguments use the argument's own ToString(format,
      // provider) or ToString(). A null argument returns null.
      string result = null;

      //See if the arg is number
      if (DataConverter.CanConvert(arg, typeof(double))
          && FormatDescriptor.IsSupportedFormat(format)
        && !Double.IsNaN((double)DataConverter.Convert(arg, typeof(double)))
        && !Double.IsInfinity((double)DataConverter.Convert(arg, typeof(double)))) {
        //The arg is a number and the format string is supported
        StringBuilder sb = new StringBuilder();
        // NaN and infinities were sent to the fallback above, since the descriptor takes Log10 of
        // the magnitude.
        FormatDescriptor descriptor = new FormatDescriptor(format, (double)DataConverter.Convert(arg, typeof(double)));

        //Format the first part of the notation the value and up to base and decimal palces
        FormatBase(formatProvider, sb, descriptor);

        //Format the rest part of the notation from the base
        FormatRest(formatProvider, sb, descriptor);

        //Append the literal if there is specified in the end of the notation
        AppendLiteral(sb, descriptor);

        result = sb.ToString();
      } else
        if (arg is IFormattable)
          result = ((IFormattable)arg).ToString(format, formatProvider);
        else if (arg != null)
          result = arg.ToString();

      return result;
    }

    /// <summary>
    /// Formats the value and up to base part of the notation.
    /// </summary>
    /// <param name="formatProvider">The format provider.</param>
    /// <param name="sb">The StringBulder object that is formatted.</param>
    /// <param name="descriptor">The FormatDescriptor object.</param>
    private void FormatBase(IFormatProvider formatProvider, StringBuilder sb, FormatDescriptor descriptor) {
      // Base holds the magnitude, so the sign is written here. It is always the ASCII '-' whatever
      // the culture's NegativeSign is.
      if (descriptor.Value < 0) sb.Append('-');

      StringBuilder formatString = new StringBuilder();
      formatString.Append("{0");  //format the base
      // The pattern is "{0:0.000}" for 3 places. A count of 0 leaves the plain "{0}" pattern, so
      // the base then prints in its default string form rather than with no decimals.
      if (descriptor.DecimalPlaces > 0) { //To support a precision specifier
        formatString.Append(":0.");
        formatString.Append(new String('0', descriptor.DecimalPlaces));
      }
      formatString.Append("}");

      // When formatProvider is this instance, AppendFormat asks it for an ICustomFormatter and
      // routes the base back through Format. "0.000" is not an engineering format, so that call
      // falls through to double.ToString, which gets the current culture's NumberFormatInfo from
      // GetFormat.
      sb.AppendFormat(formatProvider, formatString.ToString(), descriptor.Base);
    }

    /// <summary>
    /// Format everything after base part of the notation.
    /// </summary>
    /// <param name="formatProvider">The format provider.</param>
    /// <param name="sb">The StringBulder object that is formatted.</param>
    /// <param name="descriptor">The FormatDescriptor object.</param>
    private void FormatRest(IFormatProvider formatProvider, StringBuilder sb, FormatDescriptor descriptor) {
      // Worked example for 12345 (base 12.345, exponent 3): "ee" gives "12.345e+3", "EE" gives
      // "12.345E+3", "eee" gives "12.345e+003" and "EEE" gives "12.345E+003".
      switch (descriptor.FormatBase) {
        case FormatBaseEngineeringAbbreviatedLower:
          AppendExponentPart(formatProvider, sb, descriptor.Exponent, true, true);
          break;
        case FormatBaseEngineeringAbbreviatedUpper:
          AppendExponentPart(formatProvider, sb, descriptor.Exponent, false, true);
          break;
        case FormatBaseEngineeringLower:
          AppendExponentPart(formatProvider, sb, descriptor.Exponent, true, false);
          break;
        case FormatBaseEngineeringUpper:
          AppendExponentPart(formatProvider, sb, descriptor.Exponent, false, false);
          break;
        case FormatBaseSIPrefixAbbreviated:
        case FormatBaseSISymbolAbbreviated:
        case FormatBaseSIPrefix:
        case FormatBaseSISymbol:
          // The table has no entry for exponent 0 or for anything beyond ±24. In those cases SI
          // formats print no unit for 0 and fall back to short lower-case engineering notation
          // otherwise. For example, with "S", 1.5 gives "1.500" and 2e27 gives "2.000e+27". The
          // cast to SIExponent is required because the table keys are boxed SIExponent values.
          if (this._units.ContainsKey((SIExponent)descriptor.Exponent)) {
            SIUnit siUnit = (SIUnit)this._units[(SIExponent)descriptor.Exponent];
            switch (descriptor.FormatBase) {
              case FormatBaseSIPrefixAbbreviated:
                AppendSILiteralString(sb, siUnit.Prefix, true);
                break;
              case FormatBaseSISymbolAbbreviated:
                AppendSILiteralString(sb, siUnit.Symbol, true);
                break;
              case FormatBaseSIPrefix:
                AppendSILiteralString(sb, siUnit.Prefix, false);
                break;
              case FormatBaseSISymbol:
                AppendSILiteralString(sb, siUnit.Symbol, false);
                break;
              default:
                //Should never apply.
                break;
            }
          } else {
            //SIUnit cannot be specified by the exponent
            //Only engineering-notation can be supported
            if (descriptor.Exponent != 0)
              AppendExponentPart(formatProvider, sb, descriptor.Exponent, true, true);
          }
          break;
        default:
          //Should never apply.
          break;
      }
    }

    /// <summary>
    /// Append the string that is literal and can be included in the end of the formatted value.
    /// </summary>
    /// <param name="sb">The StringBulder object that is formatted.</param>
    /// <param name="descriptor">The FormatDescriptor object.</param>
    private void AppendLiteral(StringBuilder sb, FormatDescriptor descriptor) {
      // The literal follows the unit text with no space. For example, 4700 with "S'V'" gives
      // "4.700 kV" and with "s'V'" gives "4.700kV".
      string literal = descriptor.LiteralSuffix;
      if (literal != null)
        if (descriptor.LiteralSuffix.Length > 0)
          sb.Append(literal);
    }

    /// <summary>
    /// Append the exponent part of the engineering-notation on the StringBuilder object.
    /// </summary>
    /// <param name="formatProvider">The format provider.</param>
    /// <param name="sb">The StringBulder object to format.</param>
    /// <param name="exp">The exponent that should be formatted.</param>
    /// <param name="lower">If true, the notation should have lowercase "e", else uppercase "E".</param>
    /// <param name="appendable">If true, the notation should be appendable as describled by the term "appendable".</param>
    private void AppendExponentPart(IFormatProvider formatProvider, StringBuilder sb, int exp, bool lower, bool appendable) {
      sb.Append(lower ? 'e' : 'E');

      // Exponents of 0 or more carry the current culture's positive sign, taken from
      // NumberFormatInfo.CurrentInfo and not from formatProvider. For example, 5 with "ee" gives
      // "5.000e+0".
      if (0 <= exp)
        sb.Append(String.Format(CultureInfo.InvariantCulture, "{0}", NumberFormatInfo.CurrentInfo.PositiveSign));

      // Short forms print the exponent unpadded. Long forms pad it to three digits, so -6 prints
      // as "-006".
      if (appendable)
        sb.Append(exp);
      else
        sb.AppendFormat(formatProvider, "{0:000}", exp);
    }
    /// <summary>
    /// Append the SI-units part of the SI-prefix on the StringBulder object.
    /// </summary>
    /// <param name="sb">The StringBulder object to format.</param>
    /// <param name="text">The SI-units string.</param>
    /// <param name="appendable">If true, the notation should be appendable as describled by the term "appendable".</param>
    private void AppendSILiteralString(StringBuilder sb, string text, bool appendable) {
      // Only the full forms ("S", "SS") separate the number from the unit text.
      if (appendable == false)
        //Append a white space between the value and the SI-units
        sb.Append(' ');

      sb.Append(text);
    }

    //**************************************************************************
    // Private helpers
    //**************************************************************************

    /// <summary>
    /// Throw an exception if this EngineeringFormatInfo is read-only.
    /// </summary>
    private void CheckReadOnly() {
      if (IsReadOnly)
        throw ExceptionBuilder.EngineeringFormatInfoReadOnly();
    }

    //**************************************************************************
    // Nested types
    //**************************************************************************
    private class FormatDescriptor {
      //**************************************************************************
      // Format-string related private fields.
      //**************************************************************************
      private const string FormatString = @"Format";
      private const string DecimalPlacesString = @"DecimalPlaces";
      private const string LiteralString = @"Literal";

      private readonly double _value;
      private readonly double _base;
      private readonly int _exponent;
      private readonly string _formatBase;
      private readonly int _decimalPlaces;
      private readonly string _literalSuffix;

      /// <summary>
      /// Regular expression representing the format string description.
      /// </summary>
      private const int DefaultDecimalPlaces = 3;
      /// <summary>
      /// Grammar: one of the FormatBases, then optional digits giving the decimal count, then an
      /// optional literal in single or double quotes. A single-quoted literal needs at least one
      /// character; a double-quoted one may be empty. The pattern is anchored at both ends, so
      /// "eee" and "EEE" still match by backtracking past the shorter "ee"/"EE" alternatives.
      /// Example: "ss2'V'" gives base "ss", 2 decimals and literal "V".
      /// </summary>
      private static readonly Regex _regex = new Regex(
          String.Format(CultureInfo.InvariantCulture, @"^\s*(?<{1}>{0})(?<{2}>\d+)?('(?<{3}>[^']+)'|""(?<{3}>[^""]*)"")?\s*$", String.Join("|", FormatBases), FormatString, DecimalPlacesString, LiteralString));

      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="format">The format string.</param>
      /// <param name="value">The value.</param>
      public FormatDescriptor(string format, double value) {
        this._value = value;
        //Let's calculate the exponent from the value
        if (!this._value.Equals(0))
          EngineeringFormatInfo.FormatDescriptor.CalculateBaseAndExponent(Math.Abs(this._value), out this._base, out this._exponent);
        //Parse the format string
        Match m = _regex.Match(format);
        // Callers check IsSupportedFormat first. On a string that does not match, every group is
        // empty, so FormatBase and LiteralSuffix become "" and DecimalPlaces becomes 3.
        this._formatBase = m.Groups[FormatString].Value;
        string decimalPlaceString = m.Groups[DecimalPlacesString].Value;
        // Digits after the base set the decimal count; with no digits, 3 is used.
        this._decimalPlaces = decimalPlaceString.Length > 0 ? Int32.Parse(decimalPlaceString, CultureInfo.CurrentCulture) : DefaultDecimalPlaces;
        this._literalSuffix = m.Groups[LiteralString].Value;
      }
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="format">The format string.</param>
      public FormatDescriptor(string format) {
        //Parse the format string
        Match m = _regex.Match(format);
        // This parse-only form leaves Value, Base and Exponent at 0. Only FormatBase,
        // DecimalPlaces and LiteralSuffix are read on the parse path.
        this._formatBase = m.Groups[FormatString].Value;
        string decimalPlaceString = m.Groups[DecimalPlacesString].Value;
        this._decimalPlaces = decimalPlaceString.Length > 0 ? Int32.Parse(decimalPlaceString, CultureInfo.CurrentCulture) : DefaultDecimalPlaces;
        this._literalSuffix = m.Groups[LiteralString].Value;
      }

      /// <summary>
      /// Determines whether a format string is supported.
      /// </summary>
      /// <param name="format">The format string.</param>
      /// <returns>True if the format string is supported.</returns>
      public static bool IsSupportedFormat(string format) {
        if (format != null)
          return _regex.IsMatch(format);
        else
          return false;
      }

      /// <summary>
      /// Gets the value to format.
      /// </summary>
      public double Value {
        get {
          return this._value;
        }
      }

      /// <summary>
      /// Gets the base to format.
      /// </summary>
      public double Base {
        get {
          return this._base;
        }
      }

      /// <summary>
      /// Gets the exponent to format.
      /// </summary>
      public int Exponent {
        get {
          return this._exponent;
        }
      }

      /// <summary>
      /// Gets the format base string
      /// </summary>
      public string FormatBase {
        get {
          return this._formatBase;
        }
      }

      /// <summary>
      /// Gets the decimal places string
      /// </summary>
      public int DecimalPlaces {
        get {
          return this._decimalPlaces;
        }
      }

      /// <summary>
      /// Gets the suffix part of the literal string
      /// </summary>
      public string LiteralSuffix {
        get {
          return this._literalSuffix;
        }
      }

      /// <summary>
      /// Return true if the notation type of the descriptor is the engineering-notation
      /// </summary>
      /// <returns>True if the notation type of the descriptor is the engineering-notation</returns>
      public bool IsEngineeringNotation() {
        // Any other base is treated as SI notation by the callers, including the four SI bases and
        // an empty base.
        if (this._formatBase != null)
          if (this._formatBase == FormatBaseEngineeringAbbreviatedLower ||
              this._formatBase == FormatBaseEngineeringAbbreviatedUpper ||
              this._formatBase == FormatBaseEngineeringLower ||
              this._formatBase == FormatBaseEngineeringUpper)
            return true;

        return false;
      }

      //**************************************************************************
      // Private helpers
      //**************************************************************************

      /// <summary>
      /// Calculate the exponent of given value and base the base on the exponent
      /// </summary>
      /// <param name="value">The value that is positive</param>
      /// <param name="newvalue">The new value based on exponent</param>
      /// <param name="exp">The expoenent</param>
      private static void CalculateBaseAndExponent(double value, out double newvalue, out int exp) {
        Debug.Assert(value >= 0);

        // exp is a number that is a multiple of 3 such that the value is
        // greater than or equal 1 and less than 1000.
        int exponent = (int)Math.Floor(Math.Log10(value));
        // For exponents of 0 or more, subtracting the remainder rounds down, e.g. 4 becomes 3. For
        // negative ones, C# % keeps the sign of the left operand, so -exponent % 3 is 0, 1 or 2
        // and is moved further below zero. For example, -2 has remainder 2, so 2 - 3 = -1 is
        // added, giving -3; -1 becomes -3; -3 stays -3.
        if (0 <= exponent)
          exponent -= exponent % 3;
        else
          exponent += (-exponent % 3 == 0) ? 0 : -exponent % 3 - 3;

        // This scales the magnitude into the range [1, 1000). For example, 12345 gives 12.345 with
        // exponent 3, 0.0456 gives 45.6 with exponent -3, and 0.5 gives 500 with exponent -3.
        double newValue = value * Math.Pow(10, -exponent);

        newvalue = newValue;
        exp = exponent;
      }

    }

    /// <summary>
    /// The variable for the default EngineeringFormatInfo
    /// </summary>
    private static EngineeringFormatInfo _defaultFormat;
  }
}
