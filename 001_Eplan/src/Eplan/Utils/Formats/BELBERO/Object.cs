using System.Collections.Generic;
using System.Threading;

namespace Eplan.Utils.Formats.BELBERO
{
	/// <summary>
	/// A node of the BELBERO exchange tree: a type, a name, a numeric id given when it is made,
	/// properties in the order they are set, references to other nodes and child nodes. The
	/// constructor does not add the node to its parent.
	/// </summary>
	public class Object
	{
		public class Property
		{
			public string Name;
			public string Value;
			/// <summary>ISO code of a translation, null for the plain value.</summary>
			public string Language;
		}

		public class Reference
		{
			public string Type;
			public long Id;
			public Object Obj;
		}

		private static long s_lastId;

		private long _id;
		private string _name;
		private string _type;
		private List<Property> _properties = new List<Property>();
		private List<Reference> _references = new List<Reference>();
		internal List<Object> _objects = new List<Object>();

		public Object(Object parent, string name, string type)
		{
			_id = Interlocked.Increment(ref s_lastId);
			_name = name;
			_type = type;
		}

		public long getId()
		{
			return _id;
		}

		internal void setId(long id)
		{
			_id = id;
		}

		public string getName()
		{
			return _name;
		}

		public void setName(string name)
		{
			_name = name;
		}

		public string getType()
		{
			return _type;
		}

		public IEnumerable<Property> Properties
		{
			get { return _properties; }
		}

		public void setProperty(string name, string val)
		{
			setProperty(name, val, null);
		}

		/// <summary>
		/// Replaces the value of the property with the same name and language, else adds it last.
		/// </summary>
		public void setProperty(string name, string val, string language)
		{
			Property prop = _properties.Find(p => p.Name == name && p.Language == language);
			if (prop == null)
			{
				prop = new Property { Name = name, Language = language };
				_properties.Add(prop);
			}
			prop.Value = val ?? "";
		}

		/// <summary>
		/// The plain value of the property, "" when it is not set.
		/// </summary>
		public string getProperty(string name)
		{
			Property prop = _properties.Find(p => p.Name == name && p.Language == null);
			return prop == null ? "" : prop.Value;
		}

		public void addReference(string type, Object obj)
		{
			_references.Add(new Reference { Type = type, Id = obj.getId(), Obj = obj });
		}

		public IList<Reference> getRefList()
		{
			return _references;
		}

		public void addObject(Object obj)
		{
			_objects.Add(obj);
		}

		/// <summary>
		/// Calls the functor on each child of the type, in order.
		/// </summary>
		public void actOnObjects(string type, ObjectFunctor functor)
		{
			foreach (Object obj in _objects.ToArray())
			{
				if (obj.getType() == type)
				{
					functor.doBusiness(obj);
				}
			}
		}
	}
}
