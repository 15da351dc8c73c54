using System.IO;
using System.Xml;
using BelvoRo.Core.Resources;

namespace BelvoRo.Core.Models
{
	/// <summary>
	/// Class that represents an XML document with information for all data items in the LECM data interface.
	/// </summary>
	public sealed class LECMDataInterfaceDefinitionModel
	{
		#region Instance members

		private XmlDocument mDocument;

		#endregion
		#region Constructor

		/// <summary>
		/// Create a new BelvoRo.Core.Models.LECMDataInterfaceDefinitionModel instance using a known resource.
		/// </summary>
		/// <param name="resource">The resource to use as the definition data document.</param>
		public LECMDataInterfaceDefinitionModel( ResourceItems resource )
		{
			mDocument = LoadResource( LECMAuxResourceManager.GetResourceName( resource ) );
		}

		/// <summary>
		/// Create a new BelvoRo.Core.Models.LECMDataInterfaceDefinitionModel instance using a file name.
		/// </summary>
		/// <param name="fileName">The file name of the file to use as the definition data document.</param>
		public LECMDataInterfaceDefinitionModel( string fileName )
		{
			mDocument = LoadFromFile( fileName );
		}

		#endregion
		#region Stream loader

		private XmlDocument LoadResource( string resourceName )
		{
			var document = new XmlDocument();
			// With no resolver, external entities and DTDs referenced by the document are not
			// fetched.
			document.XmlResolver = null;
			using( var stream = LECMAuxResourceManager.GetStream( resourceName ) )
				document.Load( stream );
			return document;
		}

		#endregion
		#region Xml Node loader

		private XmlDocument LoadFromFile( string fileName )
		{
			var document = new XmlDocument();
			// Same as for resources: external references are not resolved.
			document.XmlResolver = null;
			document.Load( fileName );
			return document;
		}

		#endregion
		#region Queries

		internal DataItemMetadata GetMetadataForDataItem( string name )
		{
			// The name is quoted through ToXPathLiteral so quotes in it cannot break the query;
			// only the first matching DataItem is used.
			var elem = mDocument.DocumentElement.SelectSingleNode( "./DataItems/DataItem[@Name=" + ToXPathLiteral( name ) + "]" ) as XmlElement;
			if ( elem == null )
				return null;

			string ecuName = elem.GetAttribute( "ECUName" );
			// A missing attribute reads as an empty string, so missing and empty ECUName both give
			// null.
			if ( string.IsNullOrEmpty( ecuName ) )
				return null;

			return new DataItemMetadata( name, ecuName );
		}

		private static string ToXPathLiteral( string value )
		{
			// Null is treated as an empty name.
			value = value ?? string.Empty;
			if ( !value.Contains( "'" ) )
				return "'" + value + "'";
			if ( !value.Contains( "\"" ) )
				return "\"" + value + "\"";
			// A value with both quote kinds is split, e.g. It's "a" becomes concat('It', "'", 's
			// "a"').
			return "concat('" + value.Replace( "'", "', \"'\", '" ) + "')";
		}

		#endregion
	}
}
