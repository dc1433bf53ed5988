using System;
using System.IO;
using System.Text;
using System.Collections;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Saving
{
	internal class BinaryDocumentPersistenceContext : DocumentPersistenceContext
	{
		#region ObjectStreamIds enum

		private enum ObjectStreamIds
		{
			KeyedDictionary  = 1,
			OrderedList		 = 2,
			ObjectReference	 = 3,
			BinaryData		 = 4,
			ScalarInteger    = 5,
			ScalarDouble     = 6,
			ScalarSingle	 = 7,
			ScalarString     = 8,
			ObjectRoot       = 9,
			StringTable      = 10,
			StringTableId    = 11,
			StringTableString = 12,
			FileBegin		 = 13,
			FileEnd			 = 14
		}
		#endregion

		#region Private member variables
		Stream _Data;
		byte[] _Buffer = new byte[1024 * 4];
		Version _DocumentVersion;
		#endregion

		#region Constructors
		public BinaryDocumentPersistenceContext( Stream s, PersistableDocument doc )
			:this( s, doc, false )
		{ 
		}

		public BinaryDocumentPersistenceContext( Stream s )
			:this( s, null )
		{
		}

		public BinaryDocumentPersistenceContext( Stream s, PersistableDocument doc, bool resetIds )
			: base( doc, null, DocumentPersistenceMode.Static, resetIds)
		{
			this._Data = s;
		}

		public BinaryDocumentPersistenceContext( Stream s, bool resetIds )
			: this( s, null, resetIds )
		{
		}
		#endregion

		public override System.Version DocumentVersion
		{
			get { return _DocumentVersion; }
		}

		#region Protected methods
		protected override void LoadObjectContexts()
		{
			//Read the first token and version number
			ReadFully( _Data, _Buffer, 12 );
			// The first 12 bytes hold the FileBegin token, four version bytes and the StringTable
			// token, in that order; any other layout is rejected.
			ObjectStreamIds tokenId = (ObjectStreamIds)BitConverter.ToInt32( _Buffer, 0 );

			//Validate
			if( tokenId != ObjectStreamIds.FileBegin )
				throw new Exception( "Invalid Document" );

			// The four bytes after the FileBegin token are major, minor, build and revision,
			// matching the 3, 0, 0, 4 that Save writes, so this reads back as version 3.0.0.4.
			_DocumentVersion = new Version( _Buffer[ 4 ], _Buffer[ 5 ], _Buffer[ 6 ], _Buffer[ 7 ] );

			//Read string table
			tokenId = (ObjectStreamIds)BitConverter.ToInt32( _Buffer, 8 );
			if( tokenId != ObjectStreamIds.StringTable )
				throw new Exception( "Invalid Document" );

			Hashtable stringTable = new Hashtable();
			LoadStringTable( this._Data, stringTable );

			//Read all of the objects
			ReadFully( _Data, _Buffer, 4 );
			tokenId = (ObjectStreamIds)BitConverter.ToInt32( _Buffer, 0 );
			// Objects follow the string table back to back; each is introduced by an ObjectRoot
			// token and the stream ends with FileEnd, so a document with no objects is just
			// FileBegin, version, string table and FileEnd.
			while(  tokenId != ObjectStreamIds.FileEnd )
			{
				LoadObject( _Data, stringTable );

				ReadFully( _Data, _Buffer, 4 );
				tokenId = (ObjectStreamIds)BitConverter.ToInt32( _Buffer, 0 );

				// Anything other than another object or the end marker between objects means the
				// stream is out of step, so loading stops rather than misreading the next token.
				if( tokenId != ObjectStreamIds.FileEnd
					&& tokenId != ObjectStreamIds.ObjectRoot )
					throw new Exception( "Invalid File." );
			}
		}

		private void LoadStringTable( Stream s, Hashtable stringTable )
		{
			//Read the number of string table entries
			ReadFully( s, _Buffer, 4 );
			int tableCount = BitConverter.ToInt32( _Buffer, 0 );
			
			for( int i = 0; i < tableCount; i++ )
			{
				//Read the entry
				ReadFully( s, _Buffer, 16 );
				
				ObjectStreamIds tokenId = (ObjectStreamIds)BitConverter.ToInt32( _Buffer, 0 );
				int id = BitConverter.ToInt32( _Buffer, 4 );
				
				ObjectStreamIds tokenId2 = (ObjectStreamIds)BitConverter.ToInt32( _Buffer, 8 );
				int stringLength = BitConverter.ToInt32( _Buffer, 12 );

				//Validate
				if( tokenId != ObjectStreamIds.StringTableId 
					|| tokenId2 != ObjectStreamIds.StringTableString )
					throw new Exception( "Invalid Document" );

				//Read the string
				byte[] buff = ReadBlock( s, stringLength );
				string str = Encoding.UTF8.GetString( buff, 0, stringLength );

				//Add the string table key/stringvalue
				stringTable[ id ] = str;
			}
		}

		private void LoadObject( Stream s, Hashtable stringTable )
		{
			// The object header is 24 bytes: a 16-byte Guid, the type name's string table id, then
			// the KeyedDictionary token that opens its body.
			ReadFully( s, _Buffer, 24 );
			byte[] idBuff = new byte[ 16 ];
			Array.Copy( _Buffer, 0, idBuff, 0, 16 );
			
			Guid id = new Guid( idBuff );
			int typeId = BitConverter.ToInt32( _Buffer, 16 );
			ObjectStreamIds tokenId = (ObjectStreamIds)BitConverter.ToInt32( _Buffer, 20 );
			
			//Validate
			if( tokenId != ObjectStreamIds.KeyedDictionary )
				throw new Exception( "Invalid Document" );
			
			//Each context persistence object is always a keyed dictionary
			DocumentPersistenceContext.ObjectPersistenceContext objContext = 
				AddObject( id, (string)stringTable[ typeId ] );
			LoadDictionaryFrom( s, objContext, stringTable );
		}

		private void LoadDictionaryFrom( Stream s, KeyedDictionary d, Hashtable stringTable )
		{
			//Read the table
			ReadFully( s, _Buffer, 4 );
			int count = BitConverter.ToInt32( _Buffer, 0 );
			
			//Read all of the entries
			for( int i = 0; i < count; i++ )
			{
				// Keys are read with the same tagged format as values and must be Keyable,
				// otherwise the cast throws.
				Keyable key = (Keyable)LoadSaveable( s, stringTable );
				Saveable value = LoadSaveable( s, stringTable );
				
				d.SaveEntry( key, value );
			}
		}
		
		private Saveable LoadSaveable( Stream s, Hashtable stringTable )
		{
			ReadFully( s, _Buffer, 4 );
			ObjectStreamIds tokenId = (ObjectStreamIds)BitConverter.ToInt32( _Buffer, 0 );
			
			switch( tokenId )
			{
				case ObjectStreamIds.ObjectReference:
					return LoadObjectReference( s );
				case ObjectStreamIds.ScalarDouble:
					return LoadScalar( s, ScalarType.Double, stringTable );
				case ObjectStreamIds.ScalarInteger:
					return LoadScalar( s, ScalarType.Integer, stringTable );
				case ObjectStreamIds.ScalarSingle:
					return LoadScalar( s, ScalarType.Single, stringTable );
				case ObjectStreamIds.ScalarString:
					return LoadScalar( s, ScalarType.String, stringTable );
				case ObjectStreamIds.BinaryData:
					return LoadBinaryData( s );
				case ObjectStreamIds.KeyedDictionary:
					return LoadKeyedDictionary( s, stringTable );
				case ObjectStreamIds.OrderedList:
					return LoadOrderedList( s, stringTable );
				default:
					throw new Exception( "Invalid Document" );
			}
		}
		
		private ObjectReference LoadObjectReference( Stream s )
		{
			//Read the id
			byte[] idBuff = new byte[ 16 ];
			ReadFully( s, idBuff, 16 );
			
			return new ObjectReference( new Guid( idBuff ), this );
		}
		
		private Scalar LoadScalar( Stream s, ScalarType type, Hashtable stringTable )
		{
			switch( type )
			{
				case ScalarType.Double:
					//Read the data
					ReadFully( s, _Buffer, 8 );
					return new Scalar( BitConverter.ToDouble( _Buffer, 0 ), this );
				case ScalarType.Integer:
					//Read the data
					ReadFully( s, _Buffer, 4 );
					return new Scalar( BitConverter.ToInt32( _Buffer, 0 ), this );
				case ScalarType.Single:
					//Read the data
					ReadFully( s, _Buffer, 4 );
					return new Scalar( BitConverter.ToSingle( _Buffer, 0 ), this );
				case ScalarType.String:
					//Read the data
					ReadFully( s, _Buffer, 4 );
					// Strings are stored as string table ids; an id missing from the table gives a
					// null value.
					string val = (string)stringTable[ BitConverter.ToInt32( _Buffer, 0 ) ];
					return new Scalar( val, this );
				default:
					throw new Exception( "Unrecognized Scalar type" );
			}
		}
		
		private BinaryData LoadBinaryData( Stream s )
		{
			ReadFully( s, _Buffer, 4 );
			int length = BitConverter.ToInt32( _Buffer, 0 );
			
			byte[] data = ReadBlock( s, length );
			
			Stream ms = new MemoryStream( data );
			
			return new BinaryData( ms, this );
		}
		
		private KeyedDictionary LoadKeyedDictionary( Stream s, Hashtable stringTable )
		{
			KeyedDictionary dict = new KeyedDictionary( this );
			LoadDictionaryFrom( s, dict, stringTable );
			
			return dict;
		}
		
		private OrderedList LoadOrderedList( Stream s, Hashtable stringTable )
		{
			OrderedList list = new OrderedList( this );
			ReadFully( s, _Buffer, 4 );
			int count = BitConverter.ToInt32( _Buffer, 0 );
			
			//Read all of the entries
			for( int i = 0; i < count; i++ )
			{
				list.SaveEntry( LoadSaveable( s, stringTable ) );
			}
			
			return list;
		}

		/// <summary>
		/// Stream.Read may return fewer bytes than asked for, so this loops until count bytes
		/// arrive and treats end of stream as a truncated document.
		/// </summary>
		private void ReadFully( Stream s, byte[] buffer, int count )
		{
			int offset = 0;
			while( offset < count )
			{
				int read = s.Read( buffer, offset, count - offset );
				if( read <= 0 )
					throw new Exception( "Invalid Document" );
				offset += read;
			}
		}

		private byte[] ReadBlock( Stream s, int length )
		{
			// Negative lengths, and on seekable streams lengths past the remaining data, are
			// rejected before copying so a corrupt length cannot drive a huge read.
			if( length < 0 || ( s.CanSeek && length > s.Length - s.Position ) )
				throw new Exception( "Invalid Document" );

			MemoryStream ms = new MemoryStream();
			int remaining = length;
			while( remaining > 0 )
			{
				// Copies through the shared 4 KB buffer in chunks, so the block size is bounded
				// only by the data actually present.
				int read = s.Read( _Buffer, 0, Math.Min( _Buffer.Length, remaining ) );
				if( read <= 0 )
					throw new Exception( "Invalid Document" );
				ms.Write( _Buffer, 0, read );
				remaining -= read;
			}
			return ms.ToArray();
		}

		//PopulateStringTable
		//  - Traverses the object tree identifying strings for the string
		//    table
		//
		void PopulateStringTable( Hashtable stringTable, Saveable s, ref int currentIndex)
		{
			//Binary data and references don't have strings
			if( s is BinaryData
				|| s is ObjectReference )
				return;
			
			if( s is Scalar )
			{
				//Grab the string
				Scalar data = (Scalar)s;
				if( data.Type == ScalarType.String
					&& !stringTable.ContainsKey( data.Value ) )
				{
					// Ids are handed out in first-seen order across all objects, so each distinct
					// string is written once and shared by every scalar that uses it.
					stringTable[ data.Value ] = currentIndex++;
				}
				return;
			}
			
			if( s is OrderedList )
			{
				OrderedList l = (OrderedList)s;

				foreach( Saveable sp in l.Entries )
					PopulateStringTable( stringTable, sp, ref currentIndex );

				return;
			}

			if( s is KeyedDictionary )
			{
				KeyedDictionary d = s as KeyedDictionary;

				foreach(Keyable sp in d.Keys)
				{
					PopulateStringTable( stringTable, sp, ref currentIndex );
					PopulateStringTable( stringTable, d.GetEntry( sp), ref currentIndex );
				}
			}
		}

		protected override void Save( DocumentPersistenceContext.ObjectPersistenceContext[] contexts )
		{
			//First we need to build the string table, which consists of all of the scalar strings
			Hashtable stringTable = new Hashtable();
			// Ids start at 1 and share one counter with type names, so type names and scalar
			// strings never collide.
			int currentStringIndex = 1;
			
			//Build the string table
			foreach( DocumentPersistenceContext.ObjectPersistenceContext ctx in contexts )
			{
				if( !stringTable.ContainsKey( ctx.PersistedObject.TypeName ) )
					stringTable[ ctx.PersistedObject.TypeName ] = currentStringIndex++;
				
				// The table must be complete before anything is written, because the table
				// precedes the objects and every string scalar is written only as its id.
				PopulateStringTable( stringTable, ctx, ref currentStringIndex );		
			}
			
			//Write out the file begin token and version info
			this._Data.Write( BitConverter.GetBytes( (int)ObjectStreamIds.FileBegin ), 0, 4 );
			// Version bytes major, minor, build, revision; LoadObjectContexts reads them back as
			// DocumentVersion.
			this._Data.WriteByte( 3 );
			this._Data.WriteByte( 0 );
			this._Data.WriteByte( 0 );
			this._Data.WriteByte( 4 );
			
			//Write out the string table
			SaveStringTableTo( this._Data, stringTable );
			
			//Write out each object
			foreach( DocumentPersistenceContext.ObjectPersistenceContext ctx in contexts )
			{
				SaveObjectTo( this._Data, ctx, stringTable );
			}
			
			//Write out the end of file
			this._Data.Write( BitConverter.GetBytes( (int)ObjectStreamIds.FileEnd ), 0, 4 );
		}
		
		//SaveStringTableTo
		//  - Saves the string table to a stream
		//
		void SaveStringTableTo( Stream s, Hashtable stringTable )
		{
			//Write out the string table token
			s.Write( BitConverter.GetBytes( (int)ObjectStreamIds.StringTable ), 0, 4 );
			
			//Write out the string count
			s.Write( BitConverter.GetBytes( stringTable.Count ), 0, 4 );

			// Hashtable order is arbitrary, which is fine because each entry carries its own id.
			foreach( string key in stringTable.Keys )
			{
				int id = (int)stringTable[ key ];

				//Write out the string table id token
				s.Write( BitConverter.GetBytes( (int)ObjectStreamIds.StringTableId ), 0, 4 );

				//Write out the id
				s.Write( BitConverter.GetBytes( id ), 0, 4 ); 

				//Write out the string table string token
				s.Write( BitConverter.GetBytes( (int)ObjectStreamIds.StringTableString ), 0, 4 );

				//Write out the length of the local string
				byte[] localStringBuffer = Encoding.UTF8.GetBytes( key );
				s.Write( BitConverter.GetBytes( localStringBuffer.Length ), 0, 4 );

				//Write out the actual raw string
				s.Write( localStringBuffer, 0, localStringBuffer.Length );
			}
		}
		
		//SaveObjectTo
		//  - Saves an object to a stream
		//
		void SaveObjectTo( Stream s, DocumentPersistenceContext.ObjectPersistenceContext obj, Hashtable stringTable )
		{
			//Write the object token
			s.Write( BitConverter.GetBytes( (int)ObjectStreamIds.ObjectRoot ), 0, 4 );
			
			//Write the id
			byte[] buff = obj.PersistedObject.UniqueIdentifier.ToByteArray();
			// The ObjectRoot token, Guid, type id and then the dictionary token written by
			// SaveDictionaryTo form the 24-byte header LoadObject expects after the token.
			s.Write( buff, 0, 16 );
			
			//Write the type
			int typeId = (int)stringTable[ obj.PersistedObject.TypeName ];
			s.Write( BitConverter.GetBytes( typeId ), 0, 4 );
			
			//Save the object data to the stream
			SaveDictionaryTo( s, obj, stringTable );
		}
		
		//SaveDictionaryTo
		//  - Saves a KeyedDictionary to a stream
		//
		void SaveDictionaryTo( Stream s, KeyedDictionary d, Hashtable stringTable )
		{
			Keyable[] keys = d.Keys;
			
			//Write the dictionary token
			s.Write( BitConverter.GetBytes( (int)ObjectStreamIds.KeyedDictionary ), 0, 4 );
			
			//Write the number of entries
			s.Write( BitConverter.GetBytes( d.Count ), 0, 4 );
			
			//Write each key and value
			foreach( Keyable k in keys )
			{
				SaveSaveableTo( s, k, stringTable );
				SaveSaveableTo( s, d.GetEntry( k ), stringTable );
			}
		}
		
		//SaveListTo
		//  - Saves a list to a stream
		//
		void SaveListTo( Stream s, OrderedList l, Hashtable stringTable )
		{
			//Write the OrderedList token
			s.Write( BitConverter.GetBytes( (int)ObjectStreamIds.OrderedList ), 0, 4 );
			
			//Write the number of vector entries
			s.Write( BitConverter.GetBytes( l.Count ), 0, 4 );
			
			//Write each value
			foreach( Saveable val in l.Entries )
			{
				SaveSaveableTo( s, val, stringTable );
			}
		}
		
		//SaveScalarTo
		//  - Saves a scalar to a stream
		//
		void SaveScalarTo( Stream stm, Scalar s, Hashtable stringTable )
		{
			byte[] buff;
			switch( s.Type )
			{
				case ScalarType.Double:
					//Write the token id
					stm.Write( BitConverter.GetBytes( (int)ObjectStreamIds.ScalarDouble ), 0, 4 );
					//Populate the buffer
					buff = BitConverter.GetBytes( (double)s.Value );
					break;
				case ScalarType.Integer:
					//Write the token id
					stm.Write( BitConverter.GetBytes( (int)ObjectStreamIds.ScalarInteger ), 0, 4 );
					//Populate the buffer
					buff = BitConverter.GetBytes( (int)s.Value );
					break;
				case ScalarType.Single:
					//Write the token id
					stm.Write( BitConverter.GetBytes( (int)ObjectStreamIds.ScalarSingle ), 0, 4 );
					//Populate the buffer
					buff = BitConverter.GetBytes( (float)s.Value );
					break;
				case ScalarType.String:
					//Write the token id
					stm.Write( BitConverter.GetBytes( (int)ObjectStreamIds.ScalarString ), 0, 4 );
					//Populate the buffer
					buff = BitConverter.GetBytes( (int)stringTable[ s.Value ] );
					break;
				default:
					throw new Exception( "Unrecognized Scalar type." );
			}

			//Write the buffer out
			stm.Write( buff, 0, buff.Length );
		}
		
		//SaveReferenceTo
		//  - Saves an object reference to a stream
		//
		void SaveReferenceTo( Stream s, ObjectReference r )
		{
			//Write the reference token
			byte[] buff = r.ReferredObjectId.ToByteArray();
			// Token is written first and the 16 Guid bytes after, the order LoadObjectReference
			// reads.
			s.Write( BitConverter.GetBytes( (int)ObjectStreamIds.ObjectReference ), 0, 4 );
			
			//Write the reference id
			s.Write( buff, 0, 16 );
		}

		void SaveBinaryDataTo( Stream s, BinaryData d )
		{
			//Write the binary data token
			s.Write( BitConverter.GetBytes( (int)ObjectStreamIds.BinaryData ), 0, 4 );

			//Write the length of the data
			s.Write( BitConverter.GetBytes( d.Data.Length ), 0, 4 );

			//Write the data
			Stream toCopy = d.Data;
			// Rewinds so the full content is written even if the stream was read before.
			toCopy.Seek( 0, SeekOrigin.Begin );
			int bytesRead = toCopy.Read( _Buffer, 0, _Buffer.Length );
			while( bytesRead > 0 )
			{
				s.Write( _Buffer, 0, bytesRead );
				bytesRead = toCopy.Read( _Buffer, 0, _Buffer.Length );
			}
		}
		
		//SaveSaveableTo
		//  - Saves a persistable object to a stream
		//
		void SaveSaveableTo( Stream stm, Saveable s, Hashtable stringTable )
		{
			if( s is KeyedDictionary )
			{
				SaveDictionaryTo( stm, (KeyedDictionary)s, stringTable );
				return;
			}
			if( s is OrderedList )
			{
				SaveListTo( stm, (OrderedList)s, stringTable );
				return;
			}

			if( s is Scalar )
			{
				SaveScalarTo( stm, (Scalar)s, stringTable );
				return;
			}

			if( s is ObjectReference )
			{
				SaveReferenceTo( stm, (ObjectReference)s );
				return;
			}
			
			if( s is BinaryData )
			{
				SaveBinaryDataTo( stm, s as BinaryData );
				return;
			}

			throw new InvalidOperationException( "Unrecognized Saveable Type" );
		}
		#endregion
	}
}
