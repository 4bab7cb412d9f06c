/*
 * Declares a handler type that delivers a terminal response as a string.
 */
namespace Net.Core.Communication.Serial.Async.Terminal{
public delegate void TerminalResponsedEventHandler(string message);
}
