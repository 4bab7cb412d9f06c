/*
 * Turns a negative VISA status into an exception: it asks viStatusDesc for a description, passing
 * the session handle or IntPtr.Zero when none is given. A successful lookup yields a described
 * VisaError; otherwise an unknown-error exception is thrown. Zero and positive statuses return
 * without effect.
 */
using System;
using System.Text;

using NationalInstruments.Restricted;

namespace NationalInstruments.VisaNS.Internal
{
	internal sealed class ErrorChecker
	{
		private ErrorChecker()
		{
		}

		#region Fields
		private static readonly int MaxStatusStringLength = 256;
		private const int FirstStringElementIndex = 0;
		private const int VisaStatusSuccessUnknownStatus = 0x3FFF0085;
		#endregion                    

		#region Methods
		public static void CheckStatusAndThrow(int status, VisaHandle visaObject)
		{
			if (status < 0)
			{
				// The builder's capacity gives the description buffer its size.
				StringBuilder errorStringBuilder = new StringBuilder(MaxStatusStringLength);
                int eventErrorStatus = 0;
                if (visaObject == null)
                {
                    eventErrorStatus = VisaDll.viStatusDesc(IntPtr.Zero, status, errorStringBuilder);
                }
                else
                {
                    eventErrorStatus = VisaDll.viStatusDesc((IntPtr)visaObject, status, errorStringBuilder);
                }
				// The text is used only if the lookup neither fails nor returns
				// VisaStatusSuccessUnknownStatus.
				if ((eventErrorStatus < 0) || (eventErrorStatus == VisaStatusSuccessUnknownStatus))
				{
					throw ExceptionBuilder.UnknownVisaError((VisaStatusCode)status); 
				}
				else
				{
                    throw ExceptionBuilder.VisaError((VisaStatusCode)status, errorStringBuilder);
				}
			}
		}
		#endregion
	}
}
