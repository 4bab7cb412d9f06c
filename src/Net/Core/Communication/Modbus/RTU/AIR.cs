namespace Net.Core.Communication.Modbus.RTU{
	using Net.Core.Data;
}
