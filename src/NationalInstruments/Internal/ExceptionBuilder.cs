/*
 * Builds, but does not throw, exceptions for waveform, spectrum, complex-number, timing,
 * formatting and licensing errors, and callers throw the returned value, as in throw
 * ExceptionBuilder.FipsCompliance(...). Every message that embeds a name or value is formatted
 * with the invariant culture, so it reads the same on any locale. Every method except
 * FipsCompliance hands its new exception to helpers inherited from the base builder. Those helpers
 * pass it through Trace, so it is logged via Log.Error before being returned.
 */
using System;
using System.Globalization;

namespace NationalInstruments.Internal
{
	internal sealed class ExceptionBuilder : Restricted.ExceptionBuilderBase
	{
		/// <summary>
		/// Private so the class cannot be instantiated; every member is static and is reached
		/// through the type name.
		/// </summary>
		private ExceptionBuilder()
		{
		}
	
		/// <summary>
		/// Unlike BetaExpiredException, names no type and yields a plain InvalidOperationException
		/// rather than a LicenseException.
		/// </summary>
		public static Exception HardwareBetaExpiredException()
		{
			return InvalidOperation("The beta period has expired.");
		}	
	
		/// <summary>
		/// The message is prefixed with the type's full name, so a type Foo.Bar gives 'Foo.Bar beta
		/// period has expired.'. The type and instance are also handed to the LicenseException that
		/// the base builder creates.
		/// </summary>
		public static Exception BetaExpiredException(Type type, object instance)
		{	
			string BetaExpiredMessage = string.Format(CultureInfo.InvariantCulture, "{0} beta period has expired.", type.FullName);
			return LicenseException(type, instance, BetaExpiredMessage);
		}
		
		/// <summary>
		/// Same shape as BetaExpiredException, differing only in the message wording.
		/// </summary>
		public static Exception EvalExpiredException(Type type, object instance)
		{
			string EvalExpiredMessage = string.Format(CultureInfo.InvariantCulture, "{0} evaluation period has expired.", type.FullName);
			return LicenseException(type, instance, EvalExpiredMessage);
		}
		
		/// <summary>
		/// Also a traced LicenseException; type.FullName is read before anything is built, so a
		/// null type throws NullReferenceException instead.
		/// </summary>
		public static Exception UnlicensedException(Type type, object instance)
		{
			string UnlicensedMessage = string.Format(CultureInfo.InvariantCulture, "{0} is unlicensed.", type.FullName); 
			return LicenseException(type, instance, UnlicensedMessage);
		}
		
		/// <summary>
		/// Uses full type names, so System.String to System.Int32 reads 'Cannot convert an object
		/// of type System.String to an object of type System.Int32.'
		/// </summary>
		public static Exception InvalidCast(Type sourceType, Type targetType)
		{
			string message = string.Format(CultureInfo.InvariantCulture, "Cannot convert an object of type {0} to an object of type {1}.", sourceType.FullName, targetType.FullName);
			return Trace(new InvalidCastException(message));
		}
		
		/// <summary>
		/// No custom message here or in Overflow below: the framework's default text is kept, and
		/// only the logging through Trace is added.
		/// </summary>
		public static Exception DivideByZero()
		{
			return Trace(new DivideByZeroException());
		}
		
		public static Exception Overflow()
		{
			return Trace(new OverflowException());
		}
		
		
		/// <summary>
		/// This form leaves ParamName unset; the overload below records which argument was at
		/// fault.
		/// </summary>
		public static Exception ArrayLengthsNotEqual()
		{
			return Trace(new System.ArgumentException("The input arrays must have the same length."));
		}
		
		public static Exception ArrayLengthsNotEqual(string argumentName)
		{
			return Trace(new System.ArgumentException("The input arrays must have the same length.", argumentName));
		}
		
		/// <summary>
		/// The argument name is both set as ParamName and embedded in the message, e.g. 'samples'
		/// gives 'The number of elements in samples is zero.'
		/// </summary>
		public static Exception ArrayLengthZero(string argumentName)
		{
			string arrayLengthZero = string.Format(CultureInfo.InvariantCulture, "The number of elements in {0} is zero.", argumentName);
			return InvalidArgument(argumentName, arrayLengthZero);
		}
		
		/// <summary>
		/// Reported as ArgumentOutOfRangeException rather than a plain ArgumentException, with the
		/// name leading the message.
		/// </summary>
		public static Exception ArgumentLessThanZero(string argumentName)
		{
			string argumentLessThanZero = string.Format(CultureInfo.InvariantCulture, "{0} is less than zero.", argumentName);
			return ArgumentOutOfRange(argumentName, argumentLessThanZero);
		}
		
		/// <summary>
		/// ParamName is the count argument, not startIndex, since count is what overshoots.
		/// Example: ("startIndex", "count", "samples", "waveform") gives 'startIndex plus count is
		/// greater than the total number of samples in waveform.'
		/// </summary>
		public static Exception ArrayCapacityOverflow(string startIndex, string count, string dimension, string waveform)
		{
			string message = string.Format(CultureInfo.InvariantCulture, "{0} plus {1} is greater than the total number of {2} in {3}.", startIndex, count, dimension, waveform);
			return ArgumentOutOfRange(count, message);
		}
		
		/// <summary>
		/// Same as the four-argument overload, but without the trailing 'in ...' container name.
		/// </summary>
		public static Exception ArrayCapacityOverflow(string startIndex, string count, string dimension)
		{
			string message = string.Format(CultureInfo.InvariantCulture, "{0} plus {1} is greater than the total number of {2}.", startIndex, count, dimension);
			return ArgumentOutOfRange(count, message);
		}
 
		/// <summary>
		/// Builds '&lt;startIndex&gt; plus &lt;count&gt; is greater than the &lt;buffer&gt;
		/// count.', again attributed to count.
		/// </summary>
		public static Exception BufferOverflow(string startIndex, string count, string buffer)
		{
			string message = string.Format(CultureInfo.InvariantCulture, "{0} plus {1} is greater than the {2} count.", startIndex, count, buffer);
			return ArgumentOutOfRange(count, message);
		}
		
		/// <summary>
		/// The name appears only in the message, because the InvalidArgument overload used sets no
		/// ParamName.
		/// </summary>
		public static Exception ArgumentGreaterThanLength(string argumentName)
		{
			string argumentGreaterThanLength = string.Format(CultureInfo.InvariantCulture, "{0} is greater than array length.", argumentName);
			return InvalidArgument(argumentGreaterThanLength);
		}
		
		public static Exception SignalCountNotEqual()
		{
			return InvalidArgument("The signal count of both digital waveforms must be equal.");
		}
		
		public static Exception WaveformMaskNotEqual()
		{
			return InvalidArgument("Dimension 0 of the samples array must be equal to the length of the mask array.");
		}
		
		/// <summary>
		/// The three waveform range builders share one pattern: the argument is ParamName and leads
		/// the message, e.g. 'startSignal' gives 'startSignal was outside the range of valid
		/// signals.'
		/// </summary>
		public static Exception WaveformSignalsOutOfRange(string argument)
		{
			string argumentSignalOutOfRange = string.Format(CultureInfo.InvariantCulture, "{0} was outside the range of valid signals.", argument);
			return ArgumentOutOfRange(argument, argumentSignalOutOfRange);
		}
		
		public static Exception WaveformSampleOutOfRange(string argument)
		{
			string argumentSampleOutOfRange = string.Format(CultureInfo.InvariantCulture, "{0} was outside the range of valid samples.", argument);
			return ArgumentOutOfRange(argument, argumentSampleOutOfRange);
		}
		
		public static Exception WaveformStatesOutOfRange(string argument)
		{
			string argumentSampleOutOfRange = string.Format(CultureInfo.InvariantCulture, "{0} was outside the range of valid states.", argument);
			return ArgumentOutOfRange(argument, argumentSampleOutOfRange);
		}
		
		public static Exception SignalNotFound()
		{
			return InvalidArgument("The signal name specified was not found.");
		}
		
		public static Exception NotEnoughCapacity()
		{
			return InvalidArgument("The number of elements in the source array is greater than the space available in the destination array.");
		}
		
		/// <summary>
		/// The raw input is quoted so the unparsable text is visible, e.g. '1+x' gives "The format
		/// of ComplexDouble value '1+x' is unsupported." The Single and Int16 builders below differ
		/// only in the type name.
		/// </summary>
		public static Exception InvalidComplexDoubleFormat(string s)
		{
			string message = string.Format(CultureInfo.InvariantCulture, "The format of ComplexDouble value '{0}' is unsupported.", s);
			return Format(message);
		}
		
		public static Exception InvalidComplexSingleFormat(string s)
		{
			string message = string.Format(CultureInfo.InvariantCulture, "The format of ComplexSingle value '{0}' is unsupported.", s);
			return Format(message);
		}
		
		public static Exception InvalidComplexInt16Format(string s)
		{
			string message = string.Format(CultureInfo.InvariantCulture, "The format of ComplexInt16 value '{0}' is unsupported.", s);
			return Format(message);
		}
		
		/// <summary>
		/// ParamName is fixed to timeOffset rather than taken from the caller.
		/// </summary>
		public static Exception InvalidStartTime()
		{
			return ArgumentOutOfRange("timeOffset", "The timeStamp plus the timeOffset must be between DateTime.MinValue and DateTime.MaxValue.");
		}
		
		public static Exception NoTimeStamp()
		{
			return InvalidOperation("The waveform timing does not have a time stamp.");
		}
		
		public static Exception NoSampleInterval()
		{
			return InvalidOperation("The waveform timing does not have a sample interval.");
		}
		
		/// <summary>
		/// The digital variant leaves out the irregular-timing option from its advice, matching
		/// IrregularTimingNotSupported below, which rejects irregular timing for digital waveforms.
		/// </summary>
		public static Exception CannotGenerateDigitalTimeStamps()
		{
			return InvalidOperation("The waveform timing does not have valid time stamp information. To obtain time stamps, the waveform must be initialized with a valid time stamp and sample interval.");
		}
		
		public static Exception CannotGenerateTimeStamps()
		{
			return InvalidOperation("The waveform timing does not have valid time stamp information. To obtain time stamps, the waveform must be irregular or must be initialized with a valid time stamp and sample interval.");
		}
		
		public static Exception IrregularTimingNotSupported()
		{
			return NotSupported("The digital waveform does not support irregular timing.");
		}
		
		public static Exception SampleTimeStampOverflow()
		{
			return InvalidOperation("The sample time stamps are greater than DateTime.MaxValue.");
		}
		
		public static Exception InvalidIrregularTimeStampLength()
		{
			return InvalidOperation("The number of irregular time stamps is not equal to the number of samples in the waveform.");
		}
		
		public static Exception Unordered(string argumentName)
		{
			string unordered = string.Format(CultureInfo.InvariantCulture, "The {0} must be in ascending or descending order.", argumentName);
			return InvalidArgument(argumentName, unordered);
		}
		
		/// <summary>
		/// The upper bound in the message comes from DataConverter.MaxDoubleDateTimeValue,
		/// formatted with the invariant culture, so the text follows that constant.
		/// </summary>
		public static Exception CannotConvertDoubleToDateTime(string argumentName)
		{
			string unordered = string.Format(CultureInfo.InvariantCulture, "Only double values within a range of 0, or DateTime.MinValue, to {0}, or DateTime.MaxValue, can be converted to DateTime.", DataConverter.MaxDoubleDateTimeValue);
			return ArgumentOutOfRange(argumentName, unordered);
		}

		/// <summary>
		/// This builder and the two EnumObject builders after it produce an ArgumentException with
		/// the given ParamName and a fixed message.
		/// </summary>
		public static Exception TypeMustBeEnumObject(string argumentName)
		{
			return InvalidArgument(argumentName, "The specified type must be an EnumObject.");
		}
		
		public static Exception ObjectMustBeEnumObject(string argumentName)
		{
			return InvalidArgument(argumentName, "The specified object must be an EnumObject.");
		}
		
		public static Exception EnumObjectNotFound(string argumentName)
		{
			return InvalidArgument(argumentName, "Cannot find the requested value.");
		}
		
		public static Exception EngineeringFormatInfoReadOnly()
		{
			return InvalidOperation("The EngineeringFormatInfo object is read-only and cannot be changed.");
		}
		
		/// <summary>
		/// The unsupported type arrives as a string, so the caller decides how it is named in the
		/// message.
		/// </summary>
		public static Exception InvalidAnalogWaveformType(string argumentName, string type)
		{
			string unsupportedInputType = string.Format(CultureInfo.InvariantCulture, "The analog waveform does not support objects of type {0}.", type);
			return InvalidArgument(argumentName, unsupportedInputType);
		}
		
		public static Exception InvalidComplexWaveformType(string argumentName, string type)
		{
			string unsupportedInputType = string.Format(CultureInfo.InvariantCulture, "The complex waveform does not support objects of type {0}.", type);
			return InvalidArgument(argumentName, unsupportedInputType);
		}
		
		public static Exception InvalidEngineeringFormatString()
		{
			return Format("The format string specified is not a valid format.");
		}
		
		public static Exception InvalidEngineeringFormat(string argumentName)
		{
			string message = string.Format(CultureInfo.InvariantCulture, "{0} has an invalid format.", argumentName);
			return Format(message);
		}

		/// <summary>
		/// The license loaders call this when base64 decryption throws with an
		/// InvalidOperationException inner exception; wrapping that inner exception keeps its
		/// detail. It is constructed directly rather than through Trace, so it is not logged here.
		/// </summary>
		public static Exception FipsCompliance(Exception innerException)
		{
			return new InvalidOperationException("The component failed to license. This may be because the current version of " +
				"Measurement Studio is not FIPS-compliant.  See http://digital.ni.com/express.nsf/bycode/rd86ki for more information.", innerException);
		}

		public static Exception MethodNotSupported()
		{
			return NotSupported("The method or operation is not supported.");
		}

		/// <summary>This exception is thrown when the NILM Client dll is not found.</summary>
		public static Exception NILMClientNotCreated()
		{
			// Produces a DllNotFoundException through the base builder, so it is logged like the
			// others.
			return DllNotFound("The NI License Manager client DLL was not found.  Reinstall NI License Manager.");
		}

		/// <summary>
		/// The numeric code is the only detail, e.g. 5 gives a message ending in 'error code: 5';
		/// the exception type is FormatException.
		/// </summary>
		public static Exception NILMError(int errorCode)
		{
			string NILMErrorMessage = string.Format(CultureInfo.InvariantCulture, "NI License Manager error code: {0}", errorCode);
			return Format(NILMErrorMessage);
		}

		public static Exception InvalidLicenseFeature()
		{
			return InvalidArgument("Unknown License Manager feature.");
		}
	
		public static Exception WaveformTimingDoesNotMatch(string argumentName)
		{
			return InvalidArgument(argumentName, "The timing of one or more waveforms does not match the timing of the current waveform.");
		}
		
		/// <summary>
		/// Capacity below the sample count is reported as out of range on the named argument; the
		/// last spectrum builder does the same for spectra.
		/// </summary>
		public static Exception CapacityLessThanNumberOfSamples(string argumentName)
		{
			return ArgumentOutOfRange(argumentName, "The capacity must be equal to or greater than the number of samples in the waveform.");
		}
		
		public static Exception NotEnoughWaveformCapacity()
		{
			return InvalidArgument("The total number of samples is greater than the maximum waveform capacity.");
		}
		
		/// <summary>
		/// Both timing-mode builders report InvalidOperationException, which ties the fault to the
		/// waveform's existing timing rather than to a parameter.
		/// </summary>
		public static Exception TimingMustBeRegularOrNoneForAppend()
		{
			return InvalidOperation("The sample interval mode of the timing of the waveform must be regular or none.");
		}
		
		public static Exception TimingMustBeIrregular()
		{
			return InvalidOperation("The sample interval mode of the timing of the waveform must be irregular.");
		}

		/// <summary>
		/// Paired with the next builder: each message names the active license kind and the
		/// assemblies it needs.
		/// </summary>
		public static Exception BetaLicenseTypeMismatch()
		{
			return InvalidOperation("Beta assemblies must be used with a Beta license.  If you are using a Release license, update to Release assemblies.");
		}

		public static Exception ReleaseLicenseTypeMismatch()
		{
			return InvalidOperation("Evaluation and Release assemblies must be used with a Release license.  A Beta license is currently activated.");
		}
		
		public static Exception ComplexInt16PolarValuesNotSupported()
		{
			return NotSupported("Polar values are not supported for the ComplexInt16 data type.");
		}
		
		/// <summary>
		/// The date-time and time-span builders name the argument only inside a FormatException
		/// message.
		/// </summary>
		public static Exception DateTimeInvalidFormat(string argumentName)
		{
			string message = string.Format(CultureInfo.InvariantCulture, "{0} does not contain a valid string representation of a date and time.", argumentName);
			return Format(message);
		}
		
		public static Exception TimeSpanInvalidFormat(string argumentName)
		{
			string message = string.Format(CultureInfo.InvariantCulture, "{0} has an invalid time span format.", argumentName);
			return Format(message);
		}
		
		/// <summary>
		/// The spectrum builders mirror the analog waveform ones, with 'spectrum' in place of
		/// 'waveform' and the same exception types.
		/// </summary>
		public static Exception InvalidSpectrumType(string argumentName, string type)
		{
			string unsupportedInputType = string.Format(CultureInfo.InvariantCulture, "The spectrum does not support objects of type {0}.", type);
			return InvalidArgument(argumentName, unsupportedInputType);
		}
		
		public static Exception NotEnoughSpectrumCapacity()
		{
			return InvalidArgument("The total number of samples is greater than the maximum spectrum capacity.");
		}
		
		public static Exception CapacityLessThanNumberOfSpectrumSamples(string argumentName)
		{
			return ArgumentOutOfRange(argumentName, "The capacity must be equal to or greater than the number of samples in the spectrum.");
		}
	}
}
