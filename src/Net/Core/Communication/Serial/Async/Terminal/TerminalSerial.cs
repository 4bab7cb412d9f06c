namespace Net.Core.Communication.Serial.Async.Terminal{
	using Net.Core.Communication.Serial.Async;
	using Net.Core.Data;
	using Net.Core.SystemEx;
	using System.Runtime.CompilerServices;
}
