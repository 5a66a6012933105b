using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Eplan.Utils.Formats.BELBERO
{
	/// <summary>
	/// Reads a BELBERO exchange file, as Out writes it, back into a tree of objects.
	/// </summary>
	public class In
	{
		private string _filename;
		/// <summary>Holds the file's top-level objects as its children.</summary>
		private Object _top = new Object(null, "", "");

		public In(string filename)
		{
			_filename = filename;
		}

		/// <summary>
		/// Reads the file; false when it cannot be read. References are resolved once all objects
		/// are read, as they may point forward; one to an id not in the file keeps a null object.
		/// </summary>
		public bool read()
		{
			try
			{
				XElement root = XDocument.Load(_filename).Root;
				Dictionary<long, Object> byId = new Dictionary<long, Object>();
				List<Object.Reference> references = new List<Object.Reference>();
				Object top = new Object(null, "", "");
				foreach (XElement element in root.Elements("object"))
				{
					top.addObject(readObject(element, byId, references));
				}
				foreach (Object.Reference reference in references)
				{
					byId.TryGetValue(reference.Id, out reference.Obj);
				}
				_top = top;
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private static Object readObject(XElement element, Dictionary<long, Object> byId, List<Object.Reference> references)
		{
			Object obj = new Object(null, (string)element.Attribute("name"), (string)element.Attribute("type"));
			obj.setId((long)element.Attribute("id"));
			byId[obj.getId()] = obj;
			foreach (XElement child in element.Elements())
			{
				switch (child.Name.LocalName)
				{
					case "property":
						obj.setProperty((string)child.Attribute("name"), child.Value, (string)child.Attribute("language"));
						break;
					case "reference":
						Object.Reference reference = new Object.Reference { Type = (string)child.Attribute("type"), Id = (long)child.Attribute("id") };
						obj.getRefList().Add(reference);
						references.Add(reference);
						break;
					case "object":
						obj.addObject(readObject(child, byId, references));
						break;
				}
			}
			return obj;
		}

		/// <summary>
		/// Calls the functor on each top-level object of the type, in order.
		/// </summary>
		public void actOnObjects(string type, ObjectFunctor functor)
		{
			_top.actOnObjects(type, functor);
		}
	}
}
