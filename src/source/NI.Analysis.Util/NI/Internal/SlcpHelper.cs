using System;
using Microsoft.Win32;
using System.Diagnostics;
using System.ComponentModel;
using System.Reflection;
using System.Security;

namespace NationalInstruments.Internal
{
	/// <summary>
	/// Provide methods to help send MStudio user information to SLCP.
	/// </summary>
	[SecuritySafeCritical]
	internal static class SlcpHelper
	{
		private static bool IsEnabledSendSlcpData { get { return sw; } }
		private static bool sw = true;
		/// <summary>
		/// Mstudio registry path in registry.
		/// </summary>
		internal const string MstudioRegistryPath = @"SOFTWARE\National Instruments\Measurement Studio";
		
		/// <summary>
		/// Mstudio serial number registry path.
		/// </summary>
		internal const string MstudioSerialNumberRegistryPath = @"SOFTWARE\National Instruments\Measurement Studio\{0}\User Info";
		
		/// <summary>
		/// Registry value to serial number.
		/// </summary>
		internal const string SerialNumberRegistryValue = "SerialNumber";
		
		/// <summary>
		/// SLCP client name.
		/// </summary>
		internal const string ClientName = "MStudio";
		
		/// <summary>
		/// Mstudio UID
		/// </summary>
		internal const string MStudioUid = @"\Z^dKS^";
		
		/// <summary>
		/// Installer Builder NameSpace
		/// </summary>
		internal const string InstallerBuilderNameSpace = @"NationalInstruments.InstallerBuilder";

		/// <summary>
		/// Get max version of mstudio in registry.
		/// </summary>
		/// <returns>Version string.</returns>
		private static string GetMstudioRegistryKeyName()
		{
				RegistryKey mstudioRegKey = Registry.LocalMachine.OpenSubKey( MstudioRegistryPath );
				string[] mstudioKeyNames = mstudioRegKey.GetSubKeyNames();
				string mstudioVerstion = "15.0";
				double maxVersion = 0;
				foreach( string keyName in mstudioKeyNames )
				{
					double currVer = 0.0;
					if( double.TryParse( keyName, out currVer ) && maxVersion < currVer )
					{
						maxVersion = currVer;
						mstudioVerstion = keyName;
					}
				}

				return mstudioVerstion;
		}

		/// <summary>
		/// Send mstudio last version user information to SLCP server.
		/// </summary>
		internal static void SendSlcpData()
		{
			try
			{
				// Check Enable
				if( !IsEnabledSendSlcpData )
					return ;
				// filter designSurface.
				if( IsDesktopVisualStudioDesignerSurface() || IsSilverlightVisualStudioDesignerSurface() )
					DoSendSlcpMessage();
			}
			catch 
			{
			}
		}

		/// <summary>
		/// Send SLCP message.
		/// </summary>
		private static void DoSendSlcpMessage()
		{
			if( !IsEnabledSendSlcpData )
				return ;
			// Disable Send
			sw = false;
			
			// check
			try
			{
				string mstudioVerstion = GetMstudioRegistryKeyName();
				string snRegPath = string.Format( MstudioSerialNumberRegistryPath, mstudioVerstion );
				if( NISlcpLibDll.IsTAPInstalled() == 0 )
					return ;
				
				string serialNumber = string.Format( "{0}", Registry.LocalMachine.OpenSubKey( snRegPath ).GetValue( SerialNumberRegistryValue ) );
				if( serialNumber == null || serialNumber.Length == 0 )
					serialNumber = "Evaluation";

				NISlcpLibDll.TAPSaveDataValidated( ClientName, mstudioVerstion, MStudioUid, serialNumber, "" );
				
				NISlcpLibDll.TAPLaunchIOProcess();

			}
			catch 
			{
			}
		}

		/// <summary>
		/// Check whether sender is designer surface.
		/// </summary>
		private static bool IsDesktopVisualStudioDesignerSurface()
		{
			if( !IsEnabledSendSlcpData )
				return false;
			
			StackTrace stackTrace = new StackTrace();
			for( int i = 0; i < stackTrace.FrameCount - 1; i++ )
			{
				StackFrame stackFrame = stackTrace.GetFrame( i );
				Type declaringType = stackFrame.GetMethod().DeclaringType;
				if( declaringType != null && declaringType.FullName.Contains( InstallerBuilderNameSpace ) )
					return true;
			}

			return false;
		}

		/// <summary>
		/// Ask the stack trace if a silverlight designer is running.
		/// </summary>
		/// <returns>true if a silverlight designer is running.</returns>
		private static bool IsSilverlightVisualStudioDesignerSurface()
		{
			if( !IsEnabledSendSlcpData )
				return false;
			
			StackTrace stackTrace = new StackTrace();
			for( int i = 0; i < stackTrace.FrameCount; i++ )
			{
				StackFrame stackFrame = stackTrace.GetFrame( i );
				if( IsBlendFrame( stackFrame ) || IsVisualStudioFrame( stackFrame ) )
					return true;
			}

			return false;
		}

		/// <summary>
		/// Is a blend frame.
		/// </summary>
		private static bool IsBlendFrame( StackFrame stackFrame )
		{
			if( !IsEnabledSendSlcpData )
				return false;
			
			Type declaringType = stackFrame.GetMethod().DeclaringType;
			if( declaringType != null )
			{
				string declaringTypeFullName = declaringType.FullName;
				if( declaringTypeFullName.Equals( "System.ComponentModel.Design.DesignerHost" ) ||
					declaringTypeFullName.Equals( "System.Web.UI.Design.ControlParser" ) ||
					declaringTypeFullName.Equals( "System.Web.UI.Design.ControlDesigner" ) ||
					declaringTypeFullName.Equals( "MS.Internal.Host.Designer" ) ||
					declaringTypeFullName.Equals( "Microsoft.Windows.Design.Interaction.DesignerView" ) ||
					declaringTypeFullName.Equals( "Microsoft.Expression.DesignSurface.Tools.EventRouter" ) ||
					declaringTypeFullName.Equals( "Microsoft.Expression.DesignModel.InstanceBuilders.ViewNodeManager" ) ||
					declaringTypeFullName.Equals( "Microsoft.VisualStudio.Shell.Package" ) )
					return true;
			}
			return false;
		}

		/// <summary>
		/// Is a visual studio frame.
		/// </summary>
		private static bool IsVisualStudioFrame( StackFrame stackFrame )
		{
			if( !IsEnabledSendSlcpData )
				return false;
			
			Type declaringType = stackFrame.GetMethod().DeclaringType;
			if( declaringType != null )
			{
				string methodName = stackFrame.GetMethod().Name;
				if( declaringType.FullName.Contains( "System.ComponentModel.LicenseManager" ) && methodName.Contains( "CreateWithContext" ) )
				{
					return true;
				}
			}
			return false;
		}
	}
}
