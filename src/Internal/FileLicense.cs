using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

using NationalInstruments.Restricted;

namespace NationalInstruments.Internal
{
	internal sealed class FileLicense
	{
		private Version m_version;
		private string m_component;	
		private string m_prefix;
		private string m_key;
		
		private FileLicense(string licenseString)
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

		public Version Version { get { return m_version; } }

		public string License { get { return m_key; } }

		public string Component { get { return m_component; } }

		public string Prefix { get { return m_prefix; } }

		private static string GetInstrumentLicenseFilePath(string fileName)
		{
			string filePath = null;
			if(HttpContext.Current != null && !HttpContext.Current.Request.IsLocal)
				filePath = HttpRuntime.BinDirectory + fileName;
			else if (HttpContext.Current != null && HttpContext.Current.Request.IsLocal)
			{
				// WebForm in design-time 
				filePath = LicenserHelper.GetPathFromRegistry(fileName);
				if (filePath == null)
					filePath = HttpRuntime.BinDirectory + fileName;
			}
			else
				filePath = LicenserHelper.GetPathFromRegistry(fileName);
			return filePath;
		}

		public static FileLicense GetBase64FromFileName(string fileName)
		{						
			string fileFullName = GetInstrumentLicenseFilePath(fileName);

			if (fileFullName == null)	
				return null;			
			
			string licenseString;
			try
			{
				using (StreamReader file = new StreamReader(fileFullName, Encoding.ASCII))
				{
					licenseString = file.ReadToEnd();

					// Filter out new line characters
					licenseString = licenseString.Replace(Environment.NewLine, string.Empty);

					licenseString = LicenserHelper.DecryptBase64(licenseString);
				}
			}
			catch (Exception)
			{
				return null;
			}

			return new FileLicense(licenseString);
		}

		public static FileLicense GetBase64FromEncryptedString(string encryptedString)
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
			
			return new FileLicense(decryptedString);
		}
	}
}
