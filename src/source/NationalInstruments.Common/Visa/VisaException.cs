using System;
using System.Runtime.Serialization;
using NationalInstruments.Restricted;
namespace NationalInstruments.VisaNS
{
	/// <summary>
	/// Represents errors from VISA.
	/// </summary>
	[Serializable]
	public class VisaException : SystemException
	{
		private static readonly string ErrorCodeKey = "_errorCode";
		private VisaStatusCode _errorCode;

		/// <summary>
		/// Initializes a new instance of the VisaException class with no parameters specified.
		/// </summary>
		public VisaException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the VisaException class with a message specified.
		/// </summary>
		/// <param name="message">The message to display for this exception.</param>
		public VisaException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the VisaException class with a user specified message and inner exception.
		/// </summary>
		/// <param name="message">The message to display for this exception.</param>
		/// <param name="inner">The inner exception to associate with this one.</param>
		public VisaException(string message, Exception inner)
			: base(message, inner)
		{
		}

		/// <summary>
		/// Initializes a new instance of the VisaException class with a user specified message and a VISA status code.
		/// </summary>
		/// <param name="message">The message to display for this exception.</param>
		/// <param name="errorCode">A VISA status code for this exception that defines the underlying problem.</param>
		public VisaException(string message, VisaStatusCode errorCode)
			: this(message, null, errorCode)
		{
		}

		/// <summary>
		/// Initializes a new instance of the VisaException class with a user specified message, a VISA status
		/// code, and an inner exception.
		/// </summary>
		/// <param name="message">The message to display for this exception.</param>
		/// <param name="inner">The inner exception to associate with this one.</param>
		/// <param name="errorCode">A VISA status code for this exception that defines the underlying problem.</param>
		public VisaException(string message, Exception inner, VisaStatusCode errorCode)
			: base(message, inner)
		{
			this._errorCode = errorCode;
		}

		/// <summary>
		/// Initializes a new instance of the VisaException class with serialization info and context specified.
		/// </summary>
		/// <param name="info">Serialization info for this instance.</param>
		/// <param name="context">Streaming context for serialization.</param>
		protected VisaException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			if (info == null)
				throw ExceptionBuilderBase.ArgumentNull("info");

			this._errorCode = (VisaStatusCode)info.GetValue(ErrorCodeKey, typeof(VisaStatusCode));
		}

		/// <summary>
		/// Gets serialization information with all the objects needed to reconstruct this instance of VisaException.
		/// </summary>
		/// <param name="info">Serialization info container.</param>
		/// <param name="context">Streaming context for serialization.</param>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

			if (info == null)
				throw ExceptionBuilderBase.ArgumentNull("info");

			info.AddValue(ErrorCodeKey, this._errorCode);
		}

		/// <summary>
		/// Gets a VISA status code for this exception that defines the underlying problem.
		/// </summary>
		public VisaStatusCode ErrorCode
		{
			get { return _errorCode; }
		}
	}
}
