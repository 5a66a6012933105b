// Stand-in of the EPLAN API's projects (EPLAN is not rebuilt here): a project is a plain XML
// file, the .elk file, holding <function> elements and the <jumper> elements between terminals.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Eplan.EplApi.DataModel.EObjects;

namespace Eplan.EplApi.DataModel
{
	public class Project
	{
		/// <summary>The project open in the host, for SelectionSet.</summary>
		internal static Project Current;

		internal readonly XDocument Document;
		internal readonly List<Function> Functions = new List<Function>();
		internal bool Changed;

		internal Project(string path)
		{
			ProjectLinkFilePath = path;
			Document = XDocument.Load(path);
			foreach (XElement e in Document.Root.Elements("function"))
			{
				switch ((int)e.Attribute("category"))
				{
					case (int)Function.Enums.Category.TERMINAL: Functions.Add(new Terminal(this, e)); break;
					case (int)Function.Enums.Category.TERMINAL_STRIP: Functions.Add(new TerminalStrip(this, e)); break;
					case (int)Function.Enums.Category.CABLE: Functions.Add(new Cable(this, e)); break;
					default: Functions.Add(new Function(this, e)); break;
				}
			}
		}

		public string ProjectName => Path.GetFileNameWithoutExtension(ProjectLinkFilePath);

		public string ProjectLinkFilePath { get; }

		public string ProjectFullName => ProjectLinkFilePath.Substring(0, ProjectLinkFilePath.Length - ".elk".Length);

		internal Function Find(string name) => Functions.FirstOrDefault(f => f.Name == name);

		/// <summary>Writes changed property values back to the project file.</summary>
		public void Close()
		{
			if (Changed)
				Document.Save(ProjectLinkFilePath);
			Changed = false;
			if (Current == this)
				Current = null;
		}
	}

	public class ProjectManager
	{
		public Project OpenProject(string path)
		{
			if (!path.EndsWith(".elk", StringComparison.OrdinalIgnoreCase))
				path += ".elk";
			Project project = new Project(Path.GetFullPath(path));
			Project.Current = project;
			return project;
		}
	}

	public class LockingStep : IDisposable
	{
		public void Dispose()
		{
		}
	}

	public class FunctionsFilter
	{
		public string Name { get; set; }
	}

	public class DMObjectsFinder
	{
		private readonly Project _project;

		public DMObjectsFinder(Project project)
		{
			_project = project;
		}

		public Function[] GetFunctions(FunctionsFilter filter)
		{
			return _project.Functions.Where(f => filter.Name == null || f.Name == filter.Name).ToArray();
		}
	}

	/// <summary>The functions of one device, that is of one name.</summary>
	public class MergedFunction
	{
		public Function FirstWinner { get; private set; }

		public static MergedFunction[] CreateMergedFunctions(Function[] functions)
		{
			return functions.GroupBy(f => f.Name).Select(g => new MergedFunction { FirstWinner = g.First() }).ToArray();
		}
	}
}
