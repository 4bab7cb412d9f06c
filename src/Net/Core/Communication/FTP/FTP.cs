/*
 * Declares a handler type that receives only a message string, without a sender.
 */
namespace Net.Core.Communication.FTP{
	using Net.Core.SystemEx;
	using Net.Core.Time;
	using System.Windows.Forms;
	
	
public delegate void ExceptionThrownEventHandler(string message);
}
