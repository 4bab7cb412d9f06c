/*
 * Declares a handler type that receives a sender and a message string.
 */
namespace Net.Core.Communication.GPIB.NI{
	using Net.Core.SystemEx;
	using NationalInstruments.VisaNS;
	
	
public delegate void ExceptionThrownEventHandler(object sender, string message);
}
