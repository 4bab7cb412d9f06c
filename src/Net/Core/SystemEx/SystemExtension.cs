/*
 * Declares a handler type that receives a sender and a message string.
 */
namespace Net.Core.SystemEx
{
    public delegate void ExceptionThrownEventHandler(object sender, string message);
}
