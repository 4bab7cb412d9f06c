using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.ComponentModel.Design.Serialization;
using System.Reflection.Emit;
using System.Resources;

using NationalInstruments.Internal;

namespace NationalInstruments.Restricted
{
	/// <summary>
	/// Base class for exception builders.
	/// </summary>
	/// <remarks>
	/// This class is inherited by ExceptionBuilders in each assembly.
	/// This is not a supported part of the base architecture, but it
	/// is restricted to hide all these utility methods from the public.
	/// </remarks>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class ExceptionBuilderBase
	{
		// Do not instantiate this class
		protected ExceptionBuilderBase()
		{
		}

		protected const int StackFramesToSkip = 2;

		/// <summary>
		/// Traces a NationalInstruments.Exception - all types.
		/// </summary>
		protected static Exception Trace(System.Exception e)
		{
			Log.Error(e);
			return e;
		}

		public static Exception LicenseException(Type type, object instance, string message)
		{
			return Trace(new LicenseException(type, instance, message));
		}

		/// <summary>This exception is thrown when an argument passed into a method is null, containing a default error description as specified by ExceptionParadigm. Should not be used for following, but similar, situations: 1) when preconditions can't be satisfied, 2) when an argument is an empty string - those situations should be handled by one of the InvalidOperaion family of methods.</summary>
		public static Exception ArgumentNull(string argumentName)
		{
			return Trace(new ArgumentNullException(argumentName));
		}

		/// <summary>This exception is thrown when an argument passed into a method is null, containing a description, as specified by ExceptionParadigm. Should not be used for following, but similar, situations: 1) when preconditions can't be satisfied, 2) when an argument is an empty string - those situations should be handled by one of the InvalidOperaion family of methods.</summary>
		public static Exception ArgumentNull(string argumentName, string message)
		{
			return Trace(new ArgumentNullException(argumentName, message));
		}

		/// <summary>This exception is thrown when an argument passed into a method is not argumentAllowedRange or might result in an invalid value.  A more specific description of the error will be contained in the string message.</summary>
		public static Exception ArgumentOutOfRange(string argumentName, string message)
		{
			return Trace(new ArgumentOutOfRangeException(argumentName, message));
		}

		/// <summary>This exception is thrown when an argument passed into a method is out of range.</summary>
		public static Exception ArgumentOutOfRange(string argumentName)
		{
			return Trace(new ArgumentOutOfRangeException(argumentName));
		}

		public static Exception ArgumentOutOfRangeNaNOrInfinity(string argumentName)
		{
			// it would be nice to specify a range for the message, but none of the other range constructors apply here
			return ArgumentOutOfRange(argumentName, "The value cannot be NaN, NegativeInfinity, or PositiveInfinity.");
		}

		public static Exception ArgumentOutOfRangeInfinity(string argumentName)
		{
			return ArgumentOutOfRange(argumentName, "The value cannot be NegativeInfinity, or PositiveInfinity.");
		}

		public static Exception ArgumentOutOfRangeNaN(string argumentName)
		{
			// it would be nice to specify a range for the message, but none of the other range constructors apply here
			return ArgumentOutOfRange(argumentName, "The value cannot be NaN.");
		}

		/// <summary>This exception is thrown when an argument passed into a method is an empty string ("").</summary>
		public static Exception EmptyString(string argumentName)
		{
			string message = string.Format(CultureInfo.InvariantCulture, "The parameter '{0}' cannot be an empty string.", argumentName);

			return Trace(new ArgumentException(message, argumentName));
		}

		/// <summary>Thrown when enum argument is outside range.</summary>
		public static Exception InvalidEnumArgument(string argumentName, int invalidValue, Type enumType)
		{
			return Trace(new InvalidEnumArgumentException(argumentName, invalidValue, enumType));
		}

		public static Exception InvalidArgument(string argumentName, string message, System.Exception innerException)
		{
			return Trace(new ArgumentException(message, argumentName, innerException));
		}

		public static Exception InvalidArgument(string argumentName, string message)
		{
			return Trace(new ArgumentException(message, argumentName));
		}

		public static Exception InvalidArgument(string message)
		{
			return Trace(new ArgumentException(message));
		}

		public static Exception IndexOutOfRange()
		{
			return IndexOutOfRange("Value must be non-negative and less than the size of the collection.");
		}

		public static Exception IndexOutOfRange(string message)
		{
			return Trace(new IndexOutOfRangeException(message));
		}

		public static Exception NotFiniteNumber(string message, double offendingNumber)
		{
			return Trace(new NotFiniteNumberException(message, offendingNumber));
		}

		public static Exception ObjectDisposed(string typeName)
		{
			return Trace(new ObjectDisposedException(typeName));
		}

		public static Exception ObjectDisposed(object obj)
		{
			return Trace(new ObjectDisposedException(obj != null ? obj.GetType().FullName : String.Empty));
		}

		public static Exception NotSupported(string message)
		{
			return Trace(new NotSupportedException(message));
		}

		public static Exception NotSupported()
		{
			return Trace(new NotSupportedException());
		}

		/// <summary>This exception is thrown when a method is wrongly called under certain situation (eg wrong property setting or battery is empty etc.)</summary>
		public static Exception InvalidOperation(string message, System.Exception innerException)
		{
			return Trace(new InvalidOperationException(message, innerException));
		}

		/// <summary>This exception is thrown when a method is wrongly called under certain situation (eg wrong property setting or battery is empty etc.)</summary>
		public static Exception InvalidOperation(string message)
		{
			return Trace(new InvalidOperationException(message));
		}

		/// <summary>This exception is thrown when a method is wrongly called under certain situation (eg wrong property setting or battery is empty etc.)</summary>
		public static Exception InvalidOperation()
		{
			return Trace(new InvalidOperationException());
		}
		
		/// <summary>This exception is thrown when an invalid object is passed into a strongly typed collection.</summary>
		/// <param name="collectionType">The collection type that is throwing the exception.</param>
		/// <param name="invalidObject">The invalid object that is extracted.</param>
		public static Exception TypedCollectionDoesNotSupportType(System.Type collectionType, object invalidObject)
		{
			string message = string.Format(CultureInfo.InvariantCulture, "The strongly typed collection {0} does not support objects of type {1}.", collectionType == null ? "(Unknown)" : collectionType.Name, (invalidObject == null) ? "(Unknown)" : invalidObject.GetType().Name);
			return Trace(new NotSupportedException(message));
		}

		/// <summary>This exception is thrown when the specified string does not conform to the format specification.</summary>
		public static Exception Format()
		{
			return Trace(new FormatException());
		}

		public static Exception Format(string message)
		{
			return Trace(new FormatException(message));
		}

		public static Exception Format(string message, Exception innerException)
		{
			return Trace(new FormatException(message, innerException));
		}

		public static Exception Serialization()
		{
			return Trace(new SerializationException());
		}

		public static Exception Serialization(string message)
		{
			return Trace(new SerializationException(message));
		}

		public static Exception NotImplemented()
		{
			return Trace(new NotImplementedException());
		}

		public static Exception NotImplemented(string message)
		{
			return Trace(new NotImplementedException(message));
		}

		public static Exception DllNotFound(string message)
		{
			return Trace(new DllNotFoundException(message));
		}

		/// <summary>The entry point could not be found.</summary>
		public static Exception EntryPointNotFound(string message)
		{
			return Trace(new EntryPointNotFoundException(message));
		}
	
		/// <summary>This exception is thrown when a casting failed.</summary>
		/// <param name="argumentName">specify object to be casted</param>
		/// <param name="typeToCastFrom">specify type that object was casted from</param>
		/// <param name="typeToCastTo">specify type that object was casted to</param>
		public static Exception InvalidCast(string argumentName, Type typeToCastFrom, Type typeToCastTo)
		{
			string message = string.Format(CultureInfo.InvariantCulture, "Cannot cast {0} from {1} to {2}.", argumentName, typeToCastFrom.Name, typeToCastTo.Name);
			return Trace(new InvalidCastException(message));
		}
	}
}
