/*
 * Keeps both license kinds in one Hashtable keyed by string; they share one key space, so adding
 * under an existing key replaces its entry.
 */
using System;
using System.Collections;

namespace NationalInstruments.Internal
{
	internal class LicenseStore
	{
		private Hashtable m_licenseStore;
		public LicenseStore()
		{
			m_licenseStore = new Hashtable();
		}

		public bool HasLicense(string key)
		{
			return m_licenseStore.Contains(key);
		}

		public void AddLicense(string key, FileLicense license)
		{
			this.m_licenseStore[key] = license;
		}

		public FileLicense GetLicense(string key)
		{
			// Null when the key is absent or maps to an LMLicense.
			return this.m_licenseStore[key] as FileLicense;
		}
		#region LM license
		public void AddLMLicense(string key, LMLicense feature)
		{
			this.m_licenseStore[key] = feature;
		}

		public LMLicense GetLMLicense(string key)
		{
			return this.m_licenseStore[key] as LMLicense;
		}
		#endregion
	}
}
