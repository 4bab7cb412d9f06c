/*
 * Contracts for Modbus RTU register blocks with an address and quantity; read-write blocks add
 * comparison and array output to parsing and copying.
 */
namespace Net.Core.Communication.Modbus.RTU{
public interface IReadOnlyRegister{
		
		ushort ADDRESS { get; }
		
		ushort QUANTITY { get; }
		
		bool Parse(ushort[] dataArray);
		
		void Copy(object param);
	}
	
public interface IReadWriteRegister{
		
		ushort ADDRESS { get; }
		
		ushort QUANTITY { get; }
		
		bool EqualTo(object cmd);
		
		ushort[] ToArray();
		
		bool Parse(ushort[] dataArray);
		
		void Copy(object param);
	}
}
