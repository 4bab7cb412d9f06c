/*
 * Turns a VISA resource name into a ResourceIdentifier. GetResourceIdentifier opens the default
 * resource manager, has VISA parse the name into an interface type, interface number and class
 * string, then maps the type and class to a session type through SessionTypeOf. The resource
 * manager handle is disposed before the call returns, including when parsing throws. Pairs that
 * SessionTypeOf does not list end in an invalid-resource-type exception, so no identifier is built
 * for them. ResourceIdentifier keeps the four results fixed once constructed.
 */
using System;
using System.Text;

using NationalInstruments.VisaNS.Internal;

namespace NationalInstruments.VisaNS
{
	/// <summary>
	/// Gives the information VISA parses out of a resource name.
	/// </summary>
	internal sealed class ResourceManager
	{
		/// <summary>
		/// Capacity of each of the three StringBuilders that VISA fills while parsing.
		/// </summary>
		private const int MaxResourceStringLength = 256;

		/// <summary>
		/// No instances: everything is reached through the static method.
		/// </summary>
		private ResourceManager()
		{
		}

		/// <summary>
		/// Parses a resource name and identifies the session class that stands for it.
		/// </summary>
		/// <param name="resourceName">The resource name to parse.</param>
		/// <returns>The identifier of the resource.</returns>
		public static ResourceIdentifier GetResourceIdentifier(string resourceName)
		{
			VisaHandle resourceManager;
			// The open status is checked before the using block, with the returned handle passed
			// to the error checker.
			ErrorChecker.CheckStatusAndThrow(VisaDll.viOpenDefaultRM(out resourceManager), resourceManager);
			using (resourceManager)
			{
				HardwareInterfaceType interfaceType;
				short interfaceNumber;
				StringBuilder resourceClass = new StringBuilder(MaxResourceStringLength);
				StringBuilder expandedName = new StringBuilder(MaxResourceStringLength);
				StringBuilder alias = new StringBuilder(MaxResourceStringLength);
				// Fills the interface type and number and the three string buffers; only the class
				// string feeds the result.
				ErrorChecker.CheckStatusAndThrow(VisaDll.viParseRsrcEx(resourceManager, resourceName,
					out interfaceType, out interfaceNumber, resourceClass, expandedName, alias), resourceManager);
				return new ResourceIdentifier(interfaceType, interfaceNumber, resourceClass.ToString(),
					SessionTypeOf(interfaceType, resourceClass.ToString()));
			}
		}

		/// <summary>
		/// Class strings are compared exactly and case-sensitively: (Tcpip, "SOCKET") gives
		/// TcpipSocket, while (Serial, "RAW") breaks out of the switch and throws.
		/// </summary>
		private static Type SessionTypeOf(HardwareInterfaceType interfaceType, string resourceClass)
		{
			switch (interfaceType)
			{
				case HardwareInterfaceType.Gpib:
					if (resourceClass == "INSTR")
						return typeof(GpibSession);
					if (resourceClass == "INTFC")
						return typeof(GpibInterface);
					break;
				case HardwareInterfaceType.Vxi:
				// GPIB-VXI resources follow the same class rules as VXI.
				case HardwareInterfaceType.GpibVxi:
					if (resourceClass == "INSTR")
						return typeof(VxiSession);
					if (resourceClass == "MEMACC")
						return typeof(VxiMemory);
					if (resourceClass == "BACKPLANE")
						return typeof(VxiBackplane);
					break;
				case HardwareInterfaceType.Serial:
					if (resourceClass == "INSTR")
						return typeof(SerialSession);
					break;
				case HardwareInterfaceType.Pxi:
					if (resourceClass == "INSTR")
						return typeof(PxiSession);
					break;
				case HardwareInterfaceType.Tcpip:
					if (resourceClass == "INSTR")
						return typeof(TcpipSession);
					if (resourceClass == "SOCKET")
						return typeof(TcpipSocket);
					break;
				case HardwareInterfaceType.Usb:
					if (resourceClass == "INSTR")
						return typeof(UsbSession);
					if (resourceClass == "RAW")
						return typeof(UsbRaw);
					break;
				case HardwareInterfaceType.Firewire:
					if (resourceClass == "INSTR")
						return typeof(FirewireSession);
					break;
			}
			// Reached by any interface type not listed, or any class string a listed type does not
			// match.
			throw ExceptionBuilder.InvalidResourceTypeUnknown();
		}
	}

	/// <summary>
	/// Identifies a resource: its hardware interface and the session class that stands for it.
	/// </summary>
	internal sealed class ResourceIdentifier
	{
		private readonly HardwareInterfaceType _interfaceType;
		private readonly short _interfaceNumber;
		private readonly string _resourceClass;
		private readonly Type _resourceType;

		/// <summary>
		/// Stores the values as given, without checking them.
		/// </summary>
		public ResourceIdentifier(HardwareInterfaceType interfaceType, short interfaceNumber, string resourceClass, Type resourceType)
		{
			_interfaceType = interfaceType;
			_interfaceNumber = interfaceNumber;
			_resourceClass = resourceClass;
			_resourceType = resourceType;
		}

		public HardwareInterfaceType InterfaceType
		{
			get { return _interfaceType; }
		}

		public short InterfaceNumber
		{
			get { return _interfaceNumber; }
		}

		public string ResourceClass
		{
			get { return _resourceClass; }
		}

		public Type ResourceType
		{
			get { return _resourceType; }
		}
	}
}
