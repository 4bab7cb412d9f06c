/*
 * Structs and byte-backed enums that hold a CAN adapter library's data in managed form: frames,
 * controller setup and status, error details, baud and bit-timing parameters, and board
 * information. C# structs lay out their fields sequentially by default, so the field order here is
 * the memory order and must not be rearranged. Fixed-size inline arrays come either from nested
 * structs with an explicit Size or from ByValArray marshaling.
 */
namespace Net.Core.Communication.CAN.CANalyst2{
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System.Security.Permissions;
	
	
public struct CanFrame{
		// 消息帧ID
		public uint ID;
		// 接收时为装置硬件时间标识，缺省为0，发送忽略此标识
		public uint TimeStamp;
		// 发送时是否使用自动装置发送报文  0－否　1－是(USBCAN使用此变量)
		public byte TimeStampEnable;
		// 发送类型  
		//		0 - 正常发送（发送失败则一直等待，直到超过指定发送时间）
		//		1 - 单次发送（发送失败不会重发）
		//		2 - 自发自收（用于测试CAN通道健康状态，发送前需将CAN通道设置为自发自收模式）
		public byte SendType;
		// 发送为远程帧标志位，如果为1，则发送为远程帧(发送时使用)
		public byte RemoteEnable;
		// 接收时是否帧为扩展帧，0、标准帧  1、扩展帧(发送时，即使是标准帧，也会按照扩展帧发送)
		public byte ExternEnable;
		// 发送或接收时数据长度
		public byte DataLength;
		// 数据，length>8时，只取前8字节
		public DataBuffer Data;
		/// <summary>
		/// The nested ReservedBuffer's Size=3 makes this three inline bytes.
		/// </summary>
		public ReservedBuffer Reserved;
/// <summary>
/// Size=8 makes this struct eight bytes long although it declares a single byte field. This gives
/// CanFrame an inline eight-byte data area whose first byte is FixedElementField. UnsafeValueType
/// marks the struct as holding a buffer that unsafe code reads past that field.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=8), UnsafeValueType]
		public struct DataBuffer{
			public byte FixedElementField;
		}
	
[StructLayout(LayoutKind.Sequential, Size=3), UnsafeValueType]
		public struct ReservedBuffer{
			public byte FixedElementField;
		}
	}
		
public struct CanInit{
		// 验收代码
		public uint AcceptCode;
		// 屏蔽代码
		public uint AcceptMask;
		/// <summary>
		/// Holds its place so that FilterType and the timing bytes stay at their expected offsets.
		/// </summary>
		public uint Reserved;
		// 滤波方式
		public FilterType FilterType;
		//【BTR0】：SJW,BRP
		public byte Timing0;
		// 【TBR1】：SAM,TESG1,TESG2
		public byte Timing1;
		// 换算模式
		public ModeType ModeType;
	}
	
public struct CanStatus{
		public byte ErrorInterrupt;
		// 模式寄存器值
		public byte ModeRegister;
		// 状态寄存器
		public byte StatusRegister;
		// 仲裁丢失捕捉寄存器
		public byte AlCaptureRegister;
		// 错误代码捕捉寄存器
		public byte EcCaptureRegister;
		// 错误警告限制寄存器
		public byte EwLimitRegister;
		// RXERR寄存值
		public byte ReCounterRegister;
		// TXERR寄存值
		public byte TeCounterRegister;
		// 保留
		public uint Reserved;
	}
	
public struct ErrorInfo{
		// 错误码
		public uint ErrorCode;
		// 错误类型为ERROR_BUS_ERR时，被动错误数据1
		public byte PassiveErrorData1;
		//被动错误数据2
		public byte PassiveErrorData2;
		//被动错误数据3
		public byte PassiveErrorData3;
		//仲裁丢失错误数据
		public byte ArLostErrorData;
	}
	
public struct GeneralParameter{
		// 模式类型
		public ModeType ModeType;
		// 滤波方式
		public FilterType FilterType;
		// 验收代码
		public uint AcceptCode;
		// 屏蔽代码
		public uint AcceptMask;
		// 波特率类型
		public BaudRateType BaudRateType;
		//【BTR0】
		public byte Timing0;
		// 【BTR1】
		public byte Timing1;
		// CAN接收允许1/禁止0，accept接收数组
		public byte CanRxEnable;
		// 串口波特率
		public byte UartBauD;
	}
	
/// <summary>
/// Byte-backed, like FilterType and BaudRateType, so each takes one byte where it is a struct
/// field.
/// </summary>
public enum ModeType : byte{
		Normal = 0,
		Listen = 1,
		SelfTest = 2,
	}
	
/// <summary>
/// Members start at 1, so a zero-initialized CanInit or GeneralParameter holds a FilterType that
/// matches no member.
/// </summary>
public enum FilterType : byte{
		AllPass = 0x1,
		Standard = 0x2,
		Extend = 0x3,
	}
	
/// <summary>
/// Self_Define is zero, the value a zero-initialized GeneralParameter holds; the other eighteen
/// members run from 0x1 to 0x12 in declaration order.
/// </summary>
public enum BaudRateType : byte{
		Self_Define = 0,
		_5K = 0x1,
		_10K = 0x2,
		_20K = 0x3,
		_40K = 0x4,
		_50K = 0x5,
		_80K = 0x6,
		_100K = 0x7,
		_125K = 0x8,
		_200K = 0x9,
		_250K = 0xA,
		_400K = 0xB,
		_500K = 0xC,
		_666K = 0xD,
		_800K = 0xE,
		_1000K = 0xF,
		_33P33K = 0x10,
		_66P66K = 0x11,
		_83P33K = 0x12,
	}
	
public struct Reference{
		// 标准波特率
		public GeneralParameter General;
		// 保留
		public byte Reserved;
		public ReferenceType ReferenceType;
	}
	
public struct ReferenceType{
		public uint Baud;
		public byte SJW;
		public byte BRP;
		public byte SAM;
		public byte PhaseSegment2_SEL;
		public byte PropagationSegment;
		public byte PhaseSegment1;
		public byte PhaseSegment2;
	}
	
/// <summary>
/// ByValArray with SizeConst embeds each array inline, so the marshaled struct holds 20 serial
/// bytes, 40 type bytes and 4 reserved bytes. Create the managed arrays with exactly those lengths
/// before marshaling the struct out.
/// </summary>
public struct BoardInfo{
		// 硬件版本号
		public ushort HardwareVersion;
		// 固件版本号
		public ushort FirmwareVersion;
		// 函数库版本号
		public ushort DriverVersion;
		public ushort InVersion;
		// 板卡IRQ号
		public ushort IrqNumber;
		public byte CanNumber;
		// 序列号
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=20)]
		public byte[] SerialNumberArray;
		// 硬件类型
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=40)]
		public byte[] HardwareTypeArray;
		// 系统保留
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=4)]
		public byte[] Reserved;
	}
	
/// <summary>
/// Matches BoardInfo up to CanNumber, then has a reserved byte and shorter inline arrays of 8, 16
/// and 4 bytes, so the two layouts are not interchangeable.
/// </summary>
public struct BoardInfo1{
		// 硬件版本号
		public ushort HardwareVersion;
		// 固件版本号
		public ushort FirmwareVersion;
		// 函数库版本号
		public ushort DriverVersion;
		public ushort InVersion;
		// 板卡IRQ号
		public ushort IrqNumber;
		public byte CanNumber;
		// 系统保留
		public byte Reserved;
		// 序列号
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=8)]
		public byte[] SerialNumberArray;
		// 硬件类型
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=16)]
		public byte[] HardwareTypeArray;
		// USB接口序列号
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=4)]
		public byte[] UsbSerialArray;
	}
}
