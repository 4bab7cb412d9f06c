/*
 * Event data carrying one read-only string key, fixed when the object is constructed.
 */
using System;

namespace NationalInstruments.Internal
{
	internal class ExtendedPropertyChangedEventArgs : EventArgs
	{
		private string m_key;

		public ExtendedPropertyChangedEventArgs(string key)
		{
			m_key = key;
		}

		public string Key
		{
			get 
			{ 
				return this.m_key;
			}
		}
	}
}
