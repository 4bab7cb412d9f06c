namespace NationalInstruments.Internal
{
	/// <summary>
	/// Used to easily save registry key path and name pair.
	/// </summary>
	internal class RegistryPathEntry
	{
		private string registryPath;
		private string keyName;
		private string appendFilePath;

		/// <summary>
		/// Create a new instance of <see cref="RegistryPathEntry"/>.
		/// </summary>
		/// <param name="registryPath">Specify registry path where needed data has stored.</param>
		public	RegistryPathEntry( string registryPath )
			: this( registryPath, string.Empty ) 
		{
		}

		/// <summary>
		/// Create a new instance of <see cref="RegistryPathEntry"/>.
		/// </summary>
		/// <param name="registryPath">Specify registry path where needed data has stored.</param>
		/// <param name="keyName">
		///		if null , actual value has stored at regsrty path.
		///		else  data has stored as this key in registry path..
		///	</param>
		public	RegistryPathEntry( string registryPath, string keyName )
			: this( registryPath, keyName, string.Empty )
		{
		}

		/// <summary>
		/// Create a new instance of <see cref="RegistryPathEntry"/>.
		/// </summary>
		/// <param name="registryPath">Specify registry path where needed data has stored. </param>
		/// <param name="keyName">
		///		If null, actual value has stored at regsrty path.
		///		Else  data has stored as this key in registry path.
		///	</param>
		/// <param name="appendFilePath">File path has to append in data read from registry.</param>
		public RegistryPathEntry( string registryPath, string keyName, string appendFilePath )
		{
			this.registryPath = registryPath;
			this.keyName = keyName;
			this.appendFilePath = appendFilePath;
		}
	

		/// <summary>
		/// Gets registry path to record to the registry.
		/// </summary>
		public string RegistryPath
		{
			get
			{
				return registryPath;
			}
		}

		/// <summary>
		/// Gets the registry key name for registry path.
		/// </summary>
		public string KeyName
		{
			get
			{
				return keyName;
			}
		}

		/// <summary>
		/// Gets file path to be appended to value/data read from registry.
		/// </summary>
		public string AppendFilePath
		{
			get
			{
				return appendFilePath;
			}
		}
	}
}
