// Stand-in of the EPLAN API's functions (EPLAN is not rebuilt here). A <function> element has the
// attributes name, category, pageType (absent: no page), main (the name of its main function,
// absent for a main function), symbolType, and for terminals strip and levelOf (the first level
// of a multi-level terminal); its children are <property> and <connection> elements.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Eplan.EplApi.DataModel
{
	public class StorableObject
	{
		internal readonly Project Owner;
		internal readonly XElement Element;

		internal StorableObject(Project owner, XElement element)
		{
			Owner = owner;
			Element = element;
		}

		public StorableObjectPropertyList Properties => new StorableObjectPropertyList(Owner, Element);
	}

	public class Connection : StorableObject
	{
		internal Connection(Project owner, XElement element) : base(owner, element) { }
	}

	public class DocumentTypeManager
	{
		public enum DocumentType { }
	}

	public class Page
	{
		internal Page(int pageType)
		{
			PageType = (DocumentTypeManager.DocumentType)pageType;
		}

		public DocumentTypeManager.DocumentType PageType { get; }
	}

	public class Article
	{
		public string PartNr { get; }

		public ArticlePropertyList Properties { get; }
	}

	public class Function : StorableObject
	{
		public class Enums
		{
			public enum Category
			{
				PLC_RELAY = 102, AUTOMATION_DEVICE = 200, MONITORING_DEVICE = 301, CABLE = 400,
				SWITCH = 500, SAFETY_SWITCH = 501, CIRCUIT_BREAKER = 502, MOTOR_PROTECTION_SWITCH = 503,
				OVERVOLTAGE_PROTECTION = 504, SURGE_ARRESTER = 505, POWER_SUPPLY = 700, TRANSFORMER = 701,
				VOLTAGE_SOURCE = 800, CURRENT_SOURCE = 801, BATTERY = 802,
				TERMINAL_STRIP = 1301, TERMINAL = 1302, PLUG_DEVICE = 1303
			}
		}

		internal Function(Project owner, XElement element) : base(owner, element) { }

		public string Name => (string)Element.Attribute("name");

		/// <summary>The full name; it tells terminals apart.</summary>
		public string LocationName => Name;

		public Enums.Category Category => (Enums.Category)(int)Element.Attribute("category");

		public Page Page => Element.Attribute("pageType") == null ? null : new Page((int)Element.Attribute("pageType"));

		public bool IsMainFunction => Element.Attribute("main") == null;

		public Function ParentFunction => IsMainFunction ? null : Owner.Find((string)Element.Attribute("main"));

		public int SymbolType => (int?)Element.Attribute("symbolType") ?? 0;

		public Connection[] Connections => Element.Elements("connection").Select(c => new Connection(Owner, c)).ToArray();

		/// <summary>The structure identifiers, properties 1100 to 1700.</summary>
		public FunctionBasePropertyList NameParts => new FunctionBasePropertyList(Owner, Element);
	}
}
