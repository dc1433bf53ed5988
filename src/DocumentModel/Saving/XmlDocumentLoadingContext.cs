/*
 * Reads an XML-saved design document into the persistence model, and only reads it.
 * LoadObjectContexts walks the DesignDocument/ObjectList/Object nodes, registers each object by
 * its GUID and type name, then fills that object's context from the node's Entry children. Values
 * are rebuilt recursively: LoadSaveable picks a builder by element name, and the dictionary and
 * list builders call back into it for nested content. Every rebuilt value is bound to this
 * context.
 */
using System;
using System.IO;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;

using Quaratia.Legacy.Version3_1.Drawing;


namespace Quaratia.Legacy.Version3_1.DocumentModel.Saving
{
	internal class XmlDocumentLoadingContext : DocumentPersistenceContext
	{
		private XmlDocument _RootDocument;

		/// <summary>
		/// Keeps the parsed XmlDocument for LoadObjectContexts. The base receives null, static mode
		/// and true.
		/// </summary>
		public XmlDocumentLoadingContext(XmlDocument doc, PersistableDocument docTemplate) : base(null, docTemplate, DocumentPersistenceMode.Static, true)
		{
			_RootDocument = doc;
		}

		public override Version DocumentVersion
		{
			get
			{
				// Reports version 2.0 whatever the XML contains.
				return new Version(2,0);
			}
		}

		protected override void Save(DocumentPersistenceContext.ObjectPersistenceContext[] contexts)
		{
			// Always throws, so this context can only load.
			throw new Exception("Xml Document Saving no longer supported.");
		}

		protected override void LoadObjectContexts()
		{
			// If DesignDocument or ObjectList is absent, SelectSingleNode returns null and the
			// following call throws NullReferenceException.
			XmlNode rootNode = _RootDocument.SelectSingleNode("child::DesignDocument");
			XmlNode objContainer = rootNode.SelectSingleNode("child::ObjectList");
			
			// iterate through all objects
			XmlNodeList objPackages = objContainer.SelectNodes("child::Object");
			foreach(XmlNode objPackage in objPackages)
			{
				// make an object-persistence context and hash
				Guid savedId = new Guid(objPackage.Attributes["UniqueIdentifier"].Value);
				string typeName = objPackage.Attributes["TypeName"].Value;
			
				ObjectPersistenceContext oCtx = AddObject(savedId, typeName);
				LoadObjectData(objPackage, oCtx);
            }
		}

		/// <summary>
		/// Dispatches on the exact element name. Any other name, including "#text" for a text node,
		/// throws.
		/// </summary>
		private Saveable LoadSaveable(XmlNode node)
		{
			switch(node.Name)
			{
				case "Dictionary":
					return LoadDictionary(node);
				
				case "List":
					return LoadList(node);
			
				case "Scalar":
					return LoadScalar(node);

				case "Reference":
					return LoadReference(node);

				case "BinaryData":
					return LoadBinaryData(node);
            }

			throw new InvalidOperationException("Unrecognized Saveable type.");
		}

		private void LoadDictionaryFrom(XmlNode node, KeyedDictionary d)
		{
			XmlNodeList entries = node.SelectNodes("child::Entry");
			foreach(XmlNode entry in entries)
			{
				XmlNode keyNode = entry.SelectSingleNode("child::Key");
                XmlNode valNode = entry.SelectSingleNode("child::Value");
				// Key and Value each read only their first child. The key must load as a Keyable
				// or the cast throws InvalidCastException.
				d.SaveEntry((Keyable)LoadSaveable(keyNode.FirstChild), LoadSaveable(valNode.FirstChild));
			}
		}

		private KeyedDictionary LoadDictionary(XmlNode node)
		{
			KeyedDictionary d = new KeyedDictionary(this);
			LoadDictionaryFrom(node, d);
			return d;
		}

		private OrderedList LoadList(XmlNode node)
		{
			OrderedList l = new OrderedList(this);

			// Passes every child node, not only elements, so whitespace or comment nodes reach
			// LoadSaveable and make it throw.
			foreach(XmlNode childNode in node.ChildNodes)
				l.SaveEntry(LoadSaveable(childNode));
		
			return l;
		}

		private Scalar LoadScalar(XmlNode node)
		{
			// The Type attribute picks the scalar type. The Value attribute is handed over as raw
			// text for Scalar to interpret.
			ScalarType type = ScalarTypeFunctions.GetScalarType(node.Attributes["Type"].Value);
			string val = node.Attributes["Value"].Value;
			return new Scalar(type, val, this);
		}

		private BinaryData LoadBinaryData(XmlNode node)
		{
			// The element's text is base64 that decodes into a stream owned by the new BinaryData.
			Stream binStr = BinaryEncoding.DecodeBase64ToBinary(node.InnerText);
			return new BinaryData(binStr, this);
		}
				
		private ObjectReference LoadReference(XmlNode node)
		{
			Guid rKey = new Guid(node.Attributes["UniqueIdentifier"].Value);
			// Keeps only the target GUID; the reference is not resolved to an object here.
			return new ObjectReference(rKey, this);
		}

		private void LoadObjectData(XmlNode objNode, ObjectPersistenceContext oCtx)
		{
			// The object node itself is read as a dictionary, so its Entry children become the
			// entries of the object's context.
			LoadDictionaryFrom(objNode, oCtx);
		}
	}
}
