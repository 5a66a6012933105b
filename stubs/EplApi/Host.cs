// Stand-in of the EPLAN host's services (EPLAN is not rebuilt here): starting and ending the API,
// binding its assemblies, the open project, the parts database, add-ins, actions and the menu.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Eplan.EplApi.DataModel;

namespace Eplan.EplApi.System
{
	public class EplApplication
	{
		public void Init(string commandLine, bool ownProcess)
		{
		}

		public void Exit()
		{
		}
	}
}

namespace Eplan.EplApi.Starter
{
	/// <summary>Loads the EPLAN assemblies the process asks for from the EPLAN bin folder.</summary>
	public class AssemblyResolver
	{
		private string _binPath;

		public void SetEplanBinPath(string path)
		{
			_binPath = path;
		}

		public void PinToEplan()
		{
			AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
			{
				string file = Path.Combine(_binPath, new AssemblyName(args.Name).Name + ".dll");
				return args.Name.StartsWith("Eplan.") && File.Exists(file) ? Assembly.LoadFrom(file) : null;
			};
		}
	}
}

namespace Eplan.EplApi.HEServices
{
	public class SelectionSet
	{
		/// <summary>The project open in the host, or null.</summary>
		public Project GetCurrentProject(bool withMessage) => Project.Current;
	}

	/// <summary>The system parts database is the plain file PartsDatabase.xml in the current directory.</summary>
	public class PartsService
	{
		public enum ImportMode { Reset }

		public const string DatabaseFile = "PartsDatabase.xml";

		/// <summary>Merges the parts of a partsmanagement file; Reset replaces a part with the same P_ARTICLE_PARTNR.</summary>
		public void ImportPartsListToSystem(string file, string format, object settings, ImportMode mode)
		{
			if (format != "XPamImportXml")
				throw new NotSupportedException(format);
			XDocument parts = XDocument.Load(file);
			XDocument database = File.Exists(DatabaseFile) ? XDocument.Load(DatabaseFile) : new XDocument(new XElement("parts"));
			foreach (XElement part in parts.Root.Elements("part"))
			{
				database.Root.Elements("part").Where(p => (string)p.Attribute("P_ARTICLE_PARTNR") == (string)part.Attribute("P_ARTICLE_PARTNR")).Remove();
				database.Root.Add(part);
			}
			database.Save(DatabaseFile);
		}
	}
}

namespace Eplan.EplApi.ApplicationFramework
{
	public interface IEplAddIn
	{
		bool OnRegister(ref bool bLoadOnStart);
		bool OnUnregister();
		bool OnInit();
		bool OnInitGui();
		bool OnExit();
	}

	public class ActionCallingContext
	{
	}

	public class ActionProperties
	{
		public string Description { get; set; }
	}

	public interface IEplAction
	{
		bool Execute(ActionCallingContext ctx);
		bool OnRegister(ref string Name, ref int Ordinal);
		void GetActionProperties(ref ActionProperties actionProperties);
	}
}

namespace Eplan.EplApi.Gui
{
	public class Menu
	{
		/// <summary>The host's menu entries: text and action name.</summary>
		public static readonly List<KeyValuePair<string, string>> Items = new List<KeyValuePair<string, string>>();

		public void AddMenuItem(string text, string action)
		{
			Items.Add(new KeyValuePair<string, string>(text, action));
		}

		public void RemoveMenuItem(string text, string action)
		{
			Items.Remove(new KeyValuePair<string, string>(text, action));
		}
	}
}
