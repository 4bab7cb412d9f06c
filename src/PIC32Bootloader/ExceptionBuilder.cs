using System;
using System.Globalization;

namespace NationalInstruments.VisaNS.Internal
{
    /// <summary>
    /// Provides factory methods that create new instances of exceptions that are thrown by this
    /// assembly.
    /// </summary>
	internal sealed class ExceptionBuilder : NationalInstruments.Restricted.ExceptionBuilderBase
	{
		private const int FirstStringElementIndex = 0;

		/// <summary>
		/// Constructor marked private to prevent instantiation of this class
		/// </summary>
		private ExceptionBuilder() { }
        
		// So that we only have to write the description once for all the exceptions
		// that have this issue:
		//
		/// <summary>The session does not support formatted I/O operations.</summary>
        private static readonly string FormattedIoNotSupportedDescription = 
			"The session does not support formatted I/O operations.";
		/// <summary>Create an exception indicating that a session does not support formatted I/O operations.</summary>
		/// <param name="paramName">The name of the offending parameter.</param>
		public static Exception FormattedIoNotSupported(string paramName)
		{
			return Trace(new ArgumentException(FormattedIoNotSupportedDescription, paramName));
		}

		/// <summary>An error occured in the VISA driver, but the error description cannot be obtained.</summary>
		private static readonly string CannotGetErrorDescription = 
			"An error occured in the VISA driver, but the error description cannot be obtained.";
		/// <summary>  VISA error code {0} (0x{0:X}), </summary>
		private static readonly string ErrorCodeFormatString = 
			"  VISA error code {0} (0x{0:X}), ";
		/// <summary>
		/// Create an exception indicating that something unexpected happened within the driver.
		/// </summary>
		/// <param name="errorCode">The corresponding VisaStatusCode.</param>
		/// <returns>An exception indicating an unknown driver error occurred.</returns>
		public static Exception UnknownVisaError(VisaStatusCode errorCode)
		{
			// The code string is built first and the fixed message is inserted at index 0, so the
			// text reads "An error occured ... obtained." and then "  VISA error code 255 (0xFF),
			// " and then the code's name.
			System.Text.StringBuilder errorDescription = ExceptionBuilder.MakeErrorCodeString(errorCode);
			errorDescription.Insert(0, CannotGetErrorDescription);

			// Translation runs before Trace, so the exception handed back may be a framework type.
			// The VisaException is kept as its inner exception, so ErrorCode can still be read.
			return Trace(TranslateVisaException(new VisaException(errorDescription.ToString(), errorCode)));
		}

		/// <summary>
		/// Create an exception for an error reported by the driver, using the driver's description.
		/// </summary>
		/// <param name="errorCode">The corresponding VisaStatusCode.</param>
		/// <param name="visaErrorDescription">The description of the error obtained from the driver.</param>
		/// <returns>An exception describing the driver error.</returns>
		public static Exception VisaError(VisaStatusCode errorCode, System.Text.StringBuilder visaErrorDescription)
		{
			// The caller's builder is modified in place and not copied. If the same builder is
			// passed twice, the code suffix is appended twice.
			System.Text.StringBuilder errorDescription = visaErrorDescription;
			// The driver's own description comes first and the numeric code goes at the end. The
			// leading two spaces in ErrorCodeFormatString separate the two parts.
			errorDescription.Append(MakeErrorCodeString(errorCode));

			return Trace(TranslateVisaException(new VisaException(errorDescription.ToString(), errorCode)));
		}

		/// <summary>An invalid resource type was passed into the resourceName parameter.  The resource name is valid for your system, but it is not of type </summary>
		private static readonly string InvalidResourceTypeMessage1 = 
			"An invalid resource type was passed into the resourceName parameter.  The resource name is valid for your system, but it is not of type ";
		/// <summary>.  Either provide a resource name with the correct resource type, or set the checkResourceType parameter to false.</summary>
		private static readonly string InvalidResourceTypeMessage2 =
			".  Either provide a resource name with the correct resource type, or set the checkResourceType parameter to false.";
		/// <summary>
		/// Create an exception indicating an invalid resource type was specified to the constructor of a session.
		/// </summary>
		/// <param name="expectedResourceType">The expected resource identifier type.</param>
		/// <returns>An exception indicating the invalid resource type parameter.</returns>
		public static Exception InvalidResourceTypeInConstructor(string expectedResourceType)
		{
			// The message is prefix + type + suffix. For "GPIB" it reads "...but it is not of type
			// GPIB.  Either provide...". A null type appends nothing, which leaves "of type .".
			System.Text.StringBuilder errorDescription = new System.Text.StringBuilder();
			errorDescription.Append(InvalidResourceTypeMessage1);
			errorDescription.Append(expectedResourceType);
			errorDescription.Append(InvalidResourceTypeMessage2);
			
			// The parameter name is fixed to "resourceName", the name used inside the message
			// text, whatever the caller's parameter is called.
			return Trace(new ArgumentException(errorDescription.ToString(), InvalidResourceTypeParameterName));
		}

		/// <summary>The VISA driver library cannot be found.  Either VISA is not installed, or VISA is improperly installed.</summary>
		private static readonly string VisaNotFoundMessage = 
			"The VISA driver library cannot be found.  Either VISA is not installed, or VISA is improperly installed.";
		/// <summary>
		/// Create an exception indicating that the VISA driver library cannot be found.
		/// </summary>
		/// <returns>An exception indicating the missing VISA dynamic link library.</returns>
		public static Exception VisaNotFound(DllNotFoundException inner)
		{
			// The loader's exception is kept as the inner exception, so the original missing
			// library name stays available.
			return Trace(new DllNotFoundException(VisaNotFoundMessage, inner));
		}

		/// <summary>A required operation cannot be located in the VISA driver library.  Please verify that you have the latest version of the NI-VISA library installed.</summary>
		private static readonly string VisaOperationNotFoundMessage =
			"A required operation cannot be located in the VISA driver library.  Please verify that you have the latest version of the NI-VISA library installed.";
		/// <summary>
		/// Create an exception indicating that the VISA driver library does not contain a needed entry point (probably because a function is out of date).
		/// </summary>
		/// <returns>An exception indicating the entry point was not found.</returns>
		public static Exception VisaOperationNotFound(EntryPointNotFoundException inner)
		{
			// The original exception is kept as the inner exception, so the name of the missing
			// entry point is not lost.
			return Trace(new EntryPointNotFoundException(VisaOperationNotFoundMessage, inner));
		}

		/// <summary>An unknown resource type was encountered.  Ensure that the syntax of your resource string is correct and that the resource type is valid.</summary>
		private static readonly string InvalidResourceTypeUnknownMessage = 
			"An unknown resource type was encountered.  Ensure that the syntax of your resource string is correct and that the resource type is valid.";
		/// <summary>Name of the resource name parameter.</summary>
		private static readonly string InvalidResourceTypeParameterName =
			"resourceName";
		/// <summary>
		/// Create an exception indicating that the instrument type returned by the VISA driver was unknown.
		/// </summary>
		/// <returns>An exception indicating that the resource type is unknown.</returns>
		public static Exception InvalidResourceTypeUnknown()
		{
			return Trace(new ArgumentException(InvalidResourceTypeUnknownMessage, InvalidResourceTypeParameterName));
		}

		/// <summary>The asynchronous operation associated with the asynchronous result has already been ended or the asynchronous result is invalid.</summary>
		private static readonly string AsyncResultEndedMessage =
			"The asynchronous operation associated with the asynchronous result has already been ended or the asynchronous result is invalid.";
		/// <summary>
		/// Create an exception indicating that the asynchronous operation has already ended.
		/// </summary>
		/// <returns>An exception.</returns>
		public static Exception AsyncResultEnded()
		{
			// This is built by the base class helper, not wrapped in Trace like the VISA driver
			// errors above.
			return Restricted.ExceptionBuilderBase.InvalidArgument(AsyncResultEndedMessage);
		}
		
		/// <summary>The given asynchronous result is invalid for this method.</summary>
		private static readonly string InvalidAsyncResultMessage =
			"The given asynchronous result is invalid for this method.";
		/// <summary>
		/// Create an exception state that the provided async result is not an acceptable value.
		/// </summary>
		/// <returns>An exception.</returns>
		public static Exception InvalidAsyncResult()
		{
			return Restricted.ExceptionBuilderBase.InvalidArgument(InvalidAsyncResultMessage);
		}

		/// <summary>This property is only supported when a callback is given to BeginRead or BeginWrite.</summary>
		private static readonly string IsCompletedNotSupportedMessage =
			"This property is only supported when a callback is given to BeginRead or BeginWrite.";
		/// <summary>
		/// Create an exception indicating that a given asynchronous model event and 
		/// it's associated behavior is not supported for the given session.
		/// </summary>
		/// <returns>On exception.</returns>
		public static Exception IsCompletedNotSupported()
		{
			return Restricted.ExceptionBuilderBase.NotSupported(IsCompletedNotSupportedMessage);
		}

		/// <summary>Cannot enable the IO Completion event directly.  Please use BeginRead, BeginWrite, EndReadString, EndReadByteArray, and EndWrite.</summary>
		private static readonly string CannotEnableIOCompletionMessage =
			"Cannot enable the IO Completion event directly.  Please use BeginRead, BeginWrite, EndReadString, EndReadByteArray, and EndWrite.";
		/// <summary>
		/// Create an exception indicating that the IO Completion event cannot be enabled directly.
		/// </summary>
		/// <returns>An exception indicating the IO Completion event cannot be enabled directly.</returns>
		public static Exception CannotEnableIOCompletion()
		{
			return Restricted.ExceptionBuilderBase.InvalidArgument(CannotEnableIOCompletionMessage);
		}

		/// <summary>The asynchronous operation associated with the asychronous result is no longer in progress.</summary>
		private static readonly string AsyncResultNotInProgressMessage =
			"The asynchronous operation associated with the asychronous result is no longer in progress.";
		/// <summary>
		/// Create an exception indicating that the operation associated with an async result is no longer in progress.
		/// </summary>
		/// <param name="argumentName">The name of the parameter to associate with this exception.</param>
		/// <param name="innerException">The exception being wrapped.</param>
		/// <returns>An exception indicating that the operation associated with an async result is no longer in progress.</returns>
		public static Exception AsyncResultNotInProgress(string argumentName, VisaException innerException)
		{
			// The VisaException that reported the state mismatch stays reachable as the inner
			// exception.
			return Restricted.ExceptionBuilderBase.InvalidArgument(argumentName, AsyncResultNotInProgressMessage, innerException);
		}

		/// <summary>No asynchronous operation is in progress.</summary>
		private static readonly string NoAsyncOperationsInProgressMessage =
			"No asynchronous operation is in progress.";
		/// <summary>
		/// Create an exception indicating that no asynchronous operation is in progress.
		/// </summary>
		/// <param name="innerException">The inner exception describing the state mismatch.</param>
		/// <returns>An exception indicating there are no pending asynchronous I/O operations.</returns>
		public static Exception NoAsyncOperationInProgress(VisaException innerException)
		{
			return Restricted.ExceptionBuilderBase.InvalidOperation(NoAsyncOperationsInProgressMessage, innerException);
		}

		/// <summary>The buffer is too long for this operation.  It must have a length &lt;= {0}</summary>
		private static readonly string BufferTooLongMessage =
			"The buffer is too long for this operation.  It must have a length <= {0}";
		/// <summary>
		/// Create an exception indicating that the given buffer is too long.
		/// </summary>
		/// <param name="maximumLength">The maximum length.</param>
		/// <param name="argumentName">The name of the parameter that is too long.</param>
		/// <returns>An exception indicating that the buffer is too long.</returns>
		public static Exception BufferTooLong(string argumentName, long maximumLength)
		{
			// Invariant culture keeps the limit free of culture-specific digit grouping. For
			// example, 65536 gives "It must have a length <= 65536".
			return Restricted.ExceptionBuilderBase.ArgumentOutOfRange(
				argumentName, 
				string.Format(CultureInfo.InvariantCulture, BufferTooLongMessage, maximumLength));
		}

		/// <summary>The indefinite length encoding is not supported.</summary>
		private static readonly string IndefiniteLengthFormatNotSupportedMessage = 
			"The indefinite length encoding is not supported.";
		/// <summary>
		/// Create an exception indicating that the given data format is unsupported for serialization.
		/// </summary>
		/// <param name="argumentName">The name of the offending argument.</param>
		/// <returns>An exception indicating that the given data format is unsupported for serialization.</returns>
		public static Exception IndefiniteLengthFormatNotSupported(string argumentName)
		{
			return Restricted.ExceptionBuilderBase.InvalidArgument(argumentName, IndefiniteLengthFormatNotSupportedMessage);
		}

		/// <summary>{0} is zero or negative.</summary>
		private static readonly string SizeOutOfRangeFormatString =
			"{0} is zero or negative.";
		/// <summary>
		/// Create an exception indicating that the specified size is zero or negative.
		/// </summary>
		/// <param name="argumentName">The name of the argument to associate with this exception.</param>
		/// <returns>An exception indicating the input size is out of range.</returns>
		public static Exception SizeOutOfRange(string argumentName)
		{
			// The same name serves as the parameter name and as the message subject. For example,
			// "count" gives "count is zero or negative.".
			return Restricted.ExceptionBuilderBase.ArgumentOutOfRange(
				argumentName, 
				string.Format(CultureInfo.InvariantCulture, SizeOutOfRangeFormatString, argumentName));
		}

		/// <summary>{0} plus {1} is greater than the buffer length.</summary>
		private static readonly string BadSubArrayFormatString =
			"{0} plus {1} is greater than the buffer length.";
		/// <summary>
		/// Create an exception indicating that the given index and count are non-sensical with the given buffer.
		/// </summary>
		/// <param name="indexParamName">The name of the index parameter.</param>
		/// <param name="countParamName">The name of the count parameter.</param>
		/// <returns>An exception indicating that the index and count are non-sensical with the given buffer.</returns>
		public static Exception BadSubArray(string indexParamName, string countParamName)
		{
			// Two parameters share the blame, so no single parameter name is attached. Only the
			// message names both, e.g. "index plus count is greater than the buffer length.".
			return Restricted.ExceptionBuilderBase.InvalidArgument(
				string.Format(CultureInfo.InvariantCulture, BadSubArrayFormatString, indexParamName, countParamName));
		}

		/// <summary>This property is not supported when running in 64-bit mode.</summary>
		private static readonly string NotSupportedIn64bitModeFormatString =
			"This property is not supported when running in 64-bit mode.";
		/// <summary>
		/// Create an exception indicating that the property or operation is not supported in 64-bit.
		/// </summary>
		/// <returns>An exception indicating that the property or operation is not supported in 64-bit.</returns>
		public static Exception NotSupportedIn64bitMode()
		{
			return Restricted.ExceptionBuilderBase.NotSupported(NotSupportedIn64bitModeFormatString);
		}

		/// <summary>
		/// Builds the text that describes the given error code numerically and by name.
		/// </summary>
		/// <param name="errorCode">The error code to describe.</param>
		/// <returns>A builder holding the error code description.</returns>
		private static System.Text.StringBuilder MakeErrorCodeString(VisaStatusCode errorCode)
		{
			System.Text.StringBuilder errorCodeString = new System.Text.StringBuilder();
			// The cast to int makes {0} print the decimal value instead of the enum name, and
			// {0:X} print the same value in hex. For example, 255 gives "255 (0xFF)". A negative
			// code prints in two's complement, e.g. -1 gives "(0xFFFFFFFF)".
			errorCodeString.AppendFormat(CultureInfo.InvariantCulture, ErrorCodeFormatString, (int)errorCode);
			// Enum.ToString gives the member name. For a value with no defined member, it gives
			// the decimal number again.
			errorCodeString.Append(errorCode.ToString());
			return errorCodeString;
		}

		/// <summary>
		/// Maps a driver exception onto the matching framework exception type, wrapping the original.
		/// </summary>
		/// <param name="exp">The driver exception.</param>
		/// <returns>The translated exception, or the original one when no translation applies.</returns>
		private static Exception TranslateVisaException(VisaException exp)
		{
			// Codes for operations the session's state or type cannot do map to
			// InvalidOperationException. Codes for bad values, names or modes map to
			// ArgumentException. A missing library maps to DllNotFoundException. In every mapped
			// case the VisaException becomes the inner exception.
			switch (exp.ErrorCode)
			{
				case VisaStatusCode.ErrorNonsupportedAttribute:
				case VisaStatusCode.ErrorAttributeReadOnly:
				case VisaStatusCode.ErrorHandlerNotInstalled:
				case VisaStatusCode.ErrorNotEnabled:
				case VisaStatusCode.ErrorInProgress:
				case VisaStatusCode.ErrorInvalidSetup:
				case VisaStatusCode.ErrorLineInUse:
				case VisaStatusCode.ErrorNonsupportedOperation:
				case VisaStatusCode.ErrorNonimplementedOperation:
					return new InvalidOperationException(exp.Message, exp);

				case VisaStatusCode.ErrorInvalidObject:
				case VisaStatusCode.ErrorInvalidExpression:
				case VisaStatusCode.ErrorResourceNotFound:
				case VisaStatusCode.ErrorInvalidResourceName:
				case VisaStatusCode.ErrorInvalidAccessMode:
				case VisaStatusCode.ErrorInvalidDegree:
				case VisaStatusCode.ErrorInvalidJobID:
				case VisaStatusCode.ErrorNonsupportedAttributeState:
				case VisaStatusCode.ErrorInvalidLockType:
				case VisaStatusCode.ErrorInvalidAccessKey:
				case VisaStatusCode.ErrorInvalidEvent:
				case VisaStatusCode.ErrorInvalidMechanism:
				case VisaStatusCode.ErrorInvalidHandlerReference:
				case VisaStatusCode.ErrorInvalidContext:
				case VisaStatusCode.ErrorInvalidMask:
				case VisaStatusCode.ErrorInvalidFormat:
				case VisaStatusCode.ErrorNonsupportedFormat:
				case VisaStatusCode.ErrorNonsupportedMode:
				case VisaStatusCode.ErrorInvalidAddressSpace:
				case VisaStatusCode.ErrorInvalidOffset:
				case VisaStatusCode.ErrorInvalidWidth:
				case VisaStatusCode.ErrorNonsupportedOffset:
				case VisaStatusCode.ErrorNonsupportedVaryingWidths:
				case VisaStatusCode.ErrorNonsupportedOffsetAlignment:
				case VisaStatusCode.ErrorInvalidParameter:
				case VisaStatusCode.ErrorInvalidProtocol:
				case VisaStatusCode.ErrorInvalidSize:
				case VisaStatusCode.ErrorInvalidLength:
				case VisaStatusCode.ErrorInvalidMode:
				case VisaStatusCode.ErrorNonsupportedInterrupt:
				case VisaStatusCode.ErrorInvalidLine:
				case VisaStatusCode.ErrorNonsupportedLine:
				case VisaStatusCode.ErrorNonsupportedMechanism:
				case VisaStatusCode.ErrorInterfaceNumberNotConfigured:
					return new ArgumentException(exp.Message, exp);

				case VisaStatusCode.ErrorLibraryNotFound:
					return new DllNotFoundException(exp.Message, exp);

				default:
					// Codes not listed above surface as the VisaException itself, still carrying
					// ErrorCode.
					return exp;
			}
		}
	}
}
