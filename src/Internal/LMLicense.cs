using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Web;

using NationalInstruments.Restricted;

namespace NationalInstruments.Internal
{
	#region License Manager
	internal sealed class LMLicense
	{
		private Version m_version;
		private string m_component;	
		private string m_prefix;
		private string m_key;
		private LicenseManagerFeatureInfo m_featureInfo;
		
		#region Private Constructor
		private LMLicense(string licenseString)
		{
			m_component = m_prefix = string.Empty;
			m_key = licenseString;

			m_version = new Version(0, 0, 0, 0);

			// The assumption here is that the licence string will be custom xxxxp9.9 where 
			// xxxx is component string
			// p is custom or express prefix - change to lowercase to ignore
			// and 9.9. is major minor version string
			string[] licenseParts = Regex.Split(licenseString, ","); 
			if (licenseParts.Length > 0)
			{
				// The prefix is at the fronnt of the string : ignore case
				m_prefix = licenseParts[0];
				
				Match match = Regex.Match(licenseParts[0], @"(\D+)(\d+\.\d+)");
				if (match.Success)
				{
					m_version = new Version(match.Groups[2].Value);		
					m_component = match.Groups[1].Value;
				}
			}		
		}

		private LMLicense(string licenseString, LicenseManagerFeatureInfo featureInfo)
		{
			m_component = m_prefix = string.Empty;
			m_key = licenseString;

			m_version = new Version(0, 0, 0, 0);
			m_featureInfo = featureInfo;
			// The assumption here is that the licence string will be custom xxxxp9.9 where 
			// xxxx is component string
			// p is custom or express prefix - change to lowercase to ignore
			// and 9.9. is major minor version string
			string[] licenseParts = Regex.Split(licenseString, ","); 
			if (licenseParts.Length > 0)
			{
				// The prefix is at the fronnt of the string : ignore case
				m_prefix = licenseParts[0];
				
				Match match = Regex.Match(licenseParts[0], @"(\D+)(\d+\.\d+)");
				if (match.Success)
				{
					m_version = new Version(match.Groups[2].Value);		
					m_component = match.Groups[1].Value;
				}
			}		
		}
		#endregion

		#region Properties

		public LicenseManagerFeatureInfo FeatureInfo
		{
			get {return m_featureInfo;}
			set {m_featureInfo = value;}
		}
		public Version Version { get { return m_version; } }

		public string License { get { return m_key; } }

		public string Component { get { return m_component; } }

		public string Prefix { get { return m_prefix; } }

		#endregion

		#region static Methods
		public static LMLicense GetBase64FromLMManger(MSLicenseManager lmManager,LicenseManagerFeature feature, Version majorMinorAssemblyVersion, bool isDesignTime)
		{						
			string demoExpiration = string.Empty;
			bool inUse = false;
			LicenseManagerFeatureInfo featureInfo;
			try
			{
				inUse = lmManager.CheckoutStartupFeature(feature, false, false, isDesignTime);
				if (inUse)
					featureInfo = lmManager.GetFeatureInfo(feature, isDesignTime);
				else return null;
			}
			catch (Exception) 
			{
				return null;
			}
			if (featureInfo.LicenseStatus == NiLmResultDLL.Status.FullDemoSuccess
				|| featureInfo.LicenseStatus == NiLmResultDLL.Status.DemoSuccess)
				demoExpiration = "[" + featureInfo.Expiration.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "]";

			string licenseString = featureInfo.LicenseType.ToString() + feature.ToString() + majorMinorAssemblyVersion.ToString() + demoExpiration+ ",NationalInstruments,MeasurementStudio";
			return new LMLicense(licenseString, featureInfo);
		}

		public static LMLicense GetBase64FromEncryptedString(string encryptedString)
		{
			string decryptedString;
			try
			{
				decryptedString = LicenserHelper.DecryptBase64(encryptedString);
			}
			catch (Exception e)
			{
				if (e.InnerException != null && e.InnerException is InvalidOperationException)
					throw ExceptionBuilder.FipsCompliance(e.InnerException);
				throw;
			}

			// Get rid of any extra junk in the string
			decryptedString = decryptedString.Trim(new char[] { '*' });		
			
			return new LMLicense(decryptedString);
		}
		#endregion
	}
#endregion
}
