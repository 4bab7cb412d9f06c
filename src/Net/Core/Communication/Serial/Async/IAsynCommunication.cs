/*
 * Defines an event-driven serial port: callers open it, send bytes or text and close it, while
 * status changes, received bytes with their length and error messages arrive through events.
 */
namespace Net.Core.Communication.Serial.Async{
	// 状态改变事件
public delegate void CommStatusChangedEventHandler(bool isOpen);
	
	// 数据接收
public delegate void DataReceivedEventHandler(byte[] buffer, int length);
	
	// 异常事件
public delegate void ExceptionThrownEventHandler(string message);
	
/// <summary>
/// Open takes the baud rate first, the reverse of ISyncCommunication.Open.
/// </summary>
public interface IAsynCommunication{
		
		// 状态改变事件
		event CommStatusChangedEventHandler StatusChanged;
		
		// 数据接收事件
		event DataReceivedEventHandler DataReceived;
		
		// 异常事件
		event ExceptionThrownEventHandler ExceptionThrown;
		
		// 打开
		void Open(int baudRate, string portName);
		
		// 关闭Ccomm
		void Close();
		
		// 发送
		void Send(byte[] sendBuffer, int length);
		
		// 发字符串，StandardParity=None
		void Send(string text);
	}
}
