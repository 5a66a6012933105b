/*
 * Writes an object tree as XML through XmlWriter. Header may be called first to set the root
 * element's name and attributes. Save then writes that element and, inside it, the root object,
 * going depth first through its children. Each object's numeric id is written with it, and
 * references carry only those ids, so In can rebuild the links after reading the whole file.
 */
using System;
using System.Xml;

namespace Eplan.Utils.Formats.BELBERO.Tallabex
{
	/// <summary>
	/// Writes a BELBERO object tree as a plain XML exchange file: an element per object with its
	/// type, name and id, its properties, its references by id, and its children.
	/// </summary>
	public class Out : IDisposable
	{
		private Object _root;
		/// <summary>
		/// This default name is used as the root element's name until Header replaces it.
		/// </summary>
		private string _rootElement = "belbero";
		private string _version;
		private string _xsiNamespace;
		private string _schemaLocation;
		private string _language;

		public Out(Object root)
		{
			_root = root;
		}

		/// <summary>
		/// Each of the last four values becomes an attribute of the root element only when it is
		/// not null, so passing null leaves that attribute out.
		/// </summary>
		public void Header(string rootElement, string version, string xsiNamespace, string schemaLocation, string language)
		{
			_rootElement = rootElement;
			_version = version;
			_xsiNamespace = xsiNamespace;
			_schemaLocation = schemaLocation;
			_language = language;
		}

		public void Save(string filename)
		{
			using (XmlWriter xml = XmlWriter.Create(filename, new XmlWriterSettings { Indent = true, IndentChars = "\t" }))
			{
				xml.WriteStartElement(_rootElement);
				if (_version != null)
					xml.WriteAttributeString("version", _version);
				if (_xsiNamespace != null)
				{
					// The xsi prefix is declared first, so the next attribute, written in that
					// namespace, takes the xsi prefix from this declaration.
					xml.WriteAttributeString("xmlns", "xsi", null, _xsiNamespace);
					xml.WriteAttributeString("noNamespaceSchemaLocation", _xsiNamespace, _schemaLocation);
				}
				if (_language != null)
					xml.WriteAttributeString("language", _language);
				// The root object becomes the single object element directly under the root
				// element, so In reads it as its one top-level object.
				write(xml, _root);
				xml.WriteEndElement();
			}
		}

		private static void write(XmlWriter xml, Object obj)
		{
			xml.WriteStartElement("object");
			xml.WriteAttributeString("type", obj.getType());
			xml.WriteAttributeString("name", obj.getName());
			// References below are written only by these ids, and In maps them back to objects
			// once the whole file is read.
			xml.WriteAttributeString("id", obj.getId().ToString());
			foreach (Object.Property prop in obj.Properties)
			{
				xml.WriteStartElement("property");
				xml.WriteAttributeString("name", prop.Name);
				if (prop.Language != null)
					xml.WriteAttributeString("language", prop.Language);
				// The value is element text escaped by WriteString, and In reads it back as the
				// element's Value.
				xml.WriteString(prop.Value);
				xml.WriteEndElement();
			}
			foreach (Object.Reference reference in obj.getRefList())
			{
				xml.WriteStartElement("reference");
				xml.WriteAttributeString("type", reference.Type);
				xml.WriteAttributeString("id", reference.Id.ToString());
				xml.WriteEndElement();
			}
			foreach (Object child in obj._objects)
			{
				write(xml, child);
			}
			xml.WriteEndElement();
		}

		/// <summary>
		/// Dispose only drops the root; Save opens and closes its own writer each time.
		/// </summary>
		public void Dispose()
		{
			_root = null;
		}
	}
}
