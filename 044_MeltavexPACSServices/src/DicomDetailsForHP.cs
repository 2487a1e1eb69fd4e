/*
 * Holds lists of DICOM codes and strings and converts them to and from compact JSON with
 * DataContractJsonSerializer, using the short member names on the private fields. Each list is
 * created the first time its property is read, so callers always get a list to add to. A list that
 * is never touched stays null and is left out of the JSON. Deserializing null or unreadable text
 * gives an empty instance instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.IO;

namespace Meltavex.PACS.Services
{
	/// <summary>This class is a POCO class; an easy way to read this data base table. 
	/// The table is named DicomDetailsForHP.</summary>
	[DataContract]
	public class DicomDetailsForHP
	{
		/// <summary>
		/// EmitDefaultValue = false leaves a null list out of the output, but an empty list that a
		/// getter created is still written, as "pc":[].
		/// </summary>
		[DataMember( EmitDefaultValue = false, Name = "pc" )]
		private List<DicomCode> _procedureCodes;
		[DataMember( EmitDefaultValue = false, Name = "mod" )]
		private List<string> _modalities;
		[DataMember( EmitDefaultValue = false, Name = "rFPC" )]
		private List<DicomCode> _reasonsForProcedurCodes;
		[DataMember( EmitDefaultValue = false, Name = "la" )]
		private List<string> _lateralities;
		[DataMember( EmitDefaultValue = false, Name = "ar" )]
		private List<DicomCode> _anatomicRegions;

		/// <summary>
		/// The deserializer does not run constructors or initializers, so a list missing from the
		/// JSON comes back null; this lazy check covers that case as well.
		/// </summary>
		public List<DicomCode> ProcedureCodes
		{
			get
			{
				if ( _procedureCodes == null )
				{
					_procedureCodes = new List<DicomCode>( );
				}
				return _procedureCodes;
			}
		}

		public List<string> Modalities
		{
			get
			{
				if ( _modalities == null )
				{
					_modalities = new List<string>( );
				}
				return _modalities;
			}
		}

		public List<DicomCode> ReasonForProcedureCodes
		{
			get
			{
				if ( _reasonsForProcedurCodes == null )
				{
					_reasonsForProcedurCodes = new List<DicomCode>( );
				}
				return _reasonsForProcedurCodes;
			}
		}

		public List<string> Lateralities
		{
			get
			{
				if ( _lateralities == null )
				{
					_lateralities = new List<string>( );
				}
				return _lateralities;
			}
		}

		public List<DicomCode> AnatomicRegions
		{
			get
			{
				if ( _anatomicRegions == null )
				{
					_anatomicRegions = new List<DicomCode>( );
				}
				return _anatomicRegions;
			}
		}

		public string SerializeWithJSON( )
		{
			DataContractJsonSerializer serializer = new DataContractJsonSerializer( typeof( DicomDetailsForHP ) );
			byte[] data;
			using ( MemoryStream memoryStream = new MemoryStream( ) )
			{
				serializer.WriteObject( memoryStream, this );
				// Rewind first, because WriteObject leaves the position at the end and reading
				// from there would return no bytes.
				memoryStream.Position = 0;
				data = new byte[memoryStream.Length];
				memoryStream.Read( data, 0, (int) memoryStream.Length );
			}
			// The serializer writes UTF-8, so this gives the JSON text, e.g. {"mod":["CT"]} when
			// only one modality was added.
			return Encoding.UTF8.GetString( data );
		}

		public static DicomDetailsForHP DeSerializeWithJSON( string data )
		{
			DicomDetailsForHP dicomDetails = null;
			if ( data == null )
			{
				return new DicomDetailsForHP( );
			}
			// Any exception from parsing, including a type mismatch, is swallowed and replaced by
			// an empty instance, so bad input and empty input look the same to the caller.
			try
			{
				DataContractJsonSerializer serializer = new DataContractJsonSerializer( typeof( DicomDetailsForHP ) );
				MemoryStream memoryStream = new MemoryStream( Encoding.UTF8.GetBytes( data ) );
				dicomDetails = (DicomDetailsForHP) serializer.ReadObject( memoryStream );
			}
			catch
			{
				dicomDetails = new DicomDetailsForHP( );
			}
			return dicomDetails;
		}

		/// <summary>
		/// This is a value type, so reading a DicomCode from a list gives a copy; setting its
		/// properties does not change the list entry unless the element is replaced.
		/// </summary>
		[DataContract]
		public struct DicomCode
		{
			[DataMember( EmitDefaultValue = false, Name = "c" )]
			private string _codeValue;
			[DataMember( EmitDefaultValue = false, Name = "s" )]
			private string _schema;
			[DataMember( EmitDefaultValue = false, Name = "v" )]
			private string _version;
			[DataMember( EmitDefaultValue = false, Name = "m" )]
			private string _meaning;
			public string Code
			{
				get { return _codeValue; }
				set { _codeValue = value; }
			}
			public string Scheme
			{
				get { return _schema; }
				set { _schema = value; }
			}
			public string Version
			{
				get { return _version; }
				set { _version = value; }
			}
			public string Meaning
			{
				get { return _meaning; }
				set { _meaning = value; }
			}
		}
	}
}
