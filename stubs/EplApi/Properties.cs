// Stand-in of the EPLAN API's property ids, values and lists (EPLAN is not rebuilt here).
// Values live as <property id="" index="" value=""/> elements of the stand-in's project file.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Eplan.EplApi.DataModel
{
	/// <summary>A property number and the index of one of its values (0: not indexed, or all indexes).</summary>
	public class AnyPropertyId
	{
		internal readonly int Id;

		internal AnyPropertyId(int id)
		{
			Id = id;
		}

		public short Index { get; set; }

		public PropertyDefinition Definition => new PropertyDefinition(this);
	}

	/// <summary>Named property ids; each use of a name gives a fresh id, as callers set Index on it.</summary>
	public class Properties
	{
		public class Function : AnyPropertyId
		{
			private Function(int id) : base(id) { }
			public static explicit operator Function(int id) => new Function(id);
			public static Function FUNC_SelArticleList => new Function(20100);
			public static Function ARTICLENUMBER_TRADETEXTS => new Function(20100);
			public static Function FUNC_SelArtReferenceFieldCount => new Function(20102);
			public static Function DESIGNATION => new Function(20030);
			public static Function ASSIGNMENT_INDEX => new Function(20034);
			public static Function WIRESECTION => new Function(20057);
			public static Function FUNCTIONNAMECOMMENT => new Function(29001);
			public static Function TECHNICALCHARACTERISTICS => new Function(29002);
			public static Function FUNC_SelArtBombingIndicator => new Function(29003);
		}

		public class FunctionBase : AnyPropertyId
		{
			private FunctionBase(int id) : base(id) { }
			public static explicit operator FunctionBase(int id) => new FunctionBase(id);
			public static FunctionBase FUNCTIONNAME => new FunctionBase(29010);
			public static FunctionBase LOCATION => new FunctionBase(29011);
		}

		public class Cable : AnyPropertyId
		{
			private Cable(int id) : base(id) { }
			public static Cable CABLETYPE => new Cable(29020);
			public static Cable CABLELENGTH => new Cable(29021);
			public static Cable NUMBEROFCONDUCTORS => new Cable(29022);
			public static Cable CONDUCTORSECTION => new Cable(29023);
		}

		public class Connection : AnyPropertyId
		{
			private Connection(int id) : base(id) { }
			public static Connection WIRESECTION => new Connection(29030);
		}

		public class Article : AnyPropertyId
		{
			private Article(int id) : base(id) { }
			public static explicit operator Article(int id) => new Article(id);
			public static Article ARTICLE_DESIGNATION1 => new Article(29040);
			public static Article ARTICLE_DESIGNATION2 => new Article(29041);
			public static Article ARTICLE_MODEL_NO => new Article(29042);
		}
	}

	public class PropertyDefinition
	{
		public enum PropertyType { String, MultiLangString }

		// The texts stored as "de_DE@text;en_US@text;".
		private static readonly int[] s_multiLang = { 29001, 29040, 29041 };
		private readonly int _id;

		public PropertyDefinition(AnyPropertyId id)
		{
			_id = id.Id;
		}

		public AnyPropertyId Id => new AnyPropertyId(_id);

		/// <summary>
		/// This stub decides the type from a fixed list of three ids, so any other multi-language
		/// property reads as String here, unlike EPLAN, where the property's own definition gives
		/// its type.
		/// </summary>
		public PropertyType Type => s_multiLang.Contains(_id) ? PropertyType.MultiLangString : PropertyType.String;

		/// <summary>The most indexes a property has: the most parts a function holds.</summary>
		public int MaxIndex => 50;
	}

	public class EmptyPropertyException : Exception
	{
		public EmptyPropertyException() : base("The property is empty.") { }
	}

	public class PropertyNotFoundException : Exception
	{
	}

	/// <summary>A value as read: the text at the id's index and, for index 0, the values at all other indexes.</summary>
	public class PropertyValue
	{
		private readonly AnyPropertyId _id;
		private readonly string _text;
		private readonly SortedDictionary<int, string> _indexed;

		internal PropertyValue(AnyPropertyId id, string text, SortedDictionary<int, string> indexed)
		{
			_id = id;
			_text = text;
			_indexed = indexed ?? new SortedDictionary<int, string>();
		}

		public static implicit operator PropertyValue(string text) => new PropertyValue(null, text, null);
		public static implicit operator PropertyValue(int number) => new PropertyValue(null, number.ToString(), null);
		public static explicit operator string(PropertyValue value) => value.ToString();

		public bool IsEmpty => string.IsNullOrEmpty(_text);

		public int[] Indexes => _indexed.Keys.ToArray();

		public PropertyValue this[int index] => new PropertyValue(_id, _indexed.TryGetValue(index, out string text) ? text : null, null);

		public PropertyDefinition Definition => new PropertyDefinition(_id);

		public override string ToString()
		{
			if (IsEmpty)
				throw new EmptyPropertyException();
			return _text;
		}

		public int ToInt() => int.Parse(ToString());

		public Base.MultiLangString ToMultiLangString() => new Base.MultiLangString(ToString());
	}

	/// <summary>The properties of one element of the project file; writes mark the project as changed.</summary>
	public class UniversalPropertyList
	{
		private readonly Project _project;
		private readonly XElement _owner;

		internal UniversalPropertyList(Project project, XElement owner)
		{
			_project = project;
			_owner = owner;
		}

		public PropertyValue this[AnyPropertyId id] => get_Property(id);

		private IEnumerable<XElement> elements(int id) => _owner.Elements("property").Where(p => (int)p.Attribute("id") == id);

		private static int index(XElement property) => (int?)property.Attribute("index") ?? 0;

		public PropertyValue get_Property(AnyPropertyId id)
		{
			SortedDictionary<int, string> all = new SortedDictionary<int, string>();
			foreach (XElement p in elements(id.Id))
				all[index(p)] = (string)p.Attribute("value");
			all.TryGetValue(id.Index, out string text);
			SortedDictionary<int, string> indexed = null;
			if (id.Index == 0)
			{
				all.Remove(0);
				indexed = all;
			}
			return new PropertyValue(id, text, indexed);
		}

		/// <summary>An empty value removes the property.</summary>
		public void set_Property(AnyPropertyId id, PropertyValue value)
		{
			elements(id.Id).Where(p => index(p) == id.Index).Remove();
			if (!value.IsEmpty)
			{
				XElement p = new XElement("property", new XAttribute("id", id.Id));
				if (id.Index != 0)
					p.Add(new XAttribute("index", id.Index));
				p.Add(new XAttribute("value", value.ToString()));
				_owner.Add(p);
			}
			_project.Changed = true;
		}
	}

	public class StorableObjectPropertyList : UniversalPropertyList
	{
		internal StorableObjectPropertyList(Project project, XElement owner) : base(project, owner) { }
	}

	public class FunctionBasePropertyList : UniversalPropertyList
	{
		internal FunctionBasePropertyList(Project project, XElement owner) : base(project, owner) { }
	}

	public class ArticlePropertyList : UniversalPropertyList
	{
		internal ArticlePropertyList(Project project, XElement owner) : base(project, owner) { }
		public PropertyValue ARTICLE_PRODUCTGROUP => this[(Properties.Article)29043];
		public PropertyValue ARTICLE_PRODUCTSUBGROUP => this[(Properties.Article)29044];
		public PropertyValue ARTICLE_CODELETTER => this[(Properties.Article)29045];
		public PropertyValue ARTICLE_WIDTH => this[(Properties.Article)29046];
		public PropertyValue ARTICLE_HEIGHT => this[(Properties.Article)29047];
		public PropertyValue ARTICLE_DEPTH => this[(Properties.Article)29048];
		public PropertyValue ARTICLE_PICTUREFILE => this[(Properties.Article)29049];
		public PropertyValue ARTICLE_MANUFACTURER => this[(Properties.Article)29050];
		public PropertyValue ARTICLE_SUPPLIER => this[(Properties.Article)29051];
		public PropertyValue ARTICLE_SALESPRICE_1 => this[(Properties.Article)29052];
		public PropertyValue ARTICLE_ORDERNR => this[(Properties.Article)29053];
	}
}
