namespace BelvoRo.Core.Models
{
	/// <summary>
	/// Class that holds the ECU name of a data item in the LECM data interface.
	/// </summary>
	internal sealed class DataItemMetadata
	{
		#region Instance members

		/// <summary>
		/// Get the name of the data item.
		/// </summary>
		public string Name
		{
			get;
			private set;
		}

		/// <summary>
		/// Get the name the ECU uses for the data item.
		/// </summary>
		public string ECUName
		{
			get;
			private set;
		}

		#endregion
		#region Constructor

		/// <summary>
		/// Create a new BelvoRo.Core.Models.DataItemMetadata instance.
		/// </summary>
		/// <param name="name">The name of the data item.</param>
		/// <param name="ecuName">The name the ECU uses for the data item.</param>
		public DataItemMetadata( string name, string ecuName )
		{
			// No checks here; GetMetadataForDataItem only builds one with a non-empty ECUName.
			Name = name;
			ECUName = ecuName;
		}

		#endregion
		#region Overrides

		public override string ToString()
		{
			// Gives e.g. "Speed --> SPD" for a name and its ECU name.
			return Name + " --> " + ECUName;
		}

		#endregion
	}
}
