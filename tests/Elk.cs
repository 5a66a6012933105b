using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Eplan.EplApi.DataModel;
using Xunit;

// The tests share the open project, the log and the parts database in the current directory.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>Project files for the EPLAN API stand-in, and the exchange files the converter writes.</summary>
	internal static class Elk
	{
		public static string Temp(string extension) => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);

		/// <summary>A copy of a file of tests/data, so that a test may change it.</summary>
		public static string Copy(string name)
		{
			string path = Temp(Path.GetExtension(name));
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name), path);
			return path;
		}

		public static Project Open(string functions)
		{
			string path = Temp(".elk");
			File.WriteAllText(path, "<project>" + functions + "</project>");
			return new ProjectManager().OpenProject(path);
		}

		public static Function Find(Project project, string name) => new DMObjectsFinder(project).GetFunctions(new FunctionsFilter { Name = name })[0];

		/// <summary>A value as the project file holds it, "" when empty.</summary>
		public static string Value(Function function, int id, int index = 0)
		{
			AnyPropertyId property = (Properties.Function)id;
			property.Index = (short)index;
			PropertyValue value = function.Properties.get_Property(property);
			return value.IsEmpty ? "" : value.ToString();
		}

		public static XElement Child(XElement parent, string type, string name) =>
			parent.Elements("object").Single(o => (string)o.Attribute("type") == type && (string)o.Attribute("name") == name);

		public static string Prop(XElement obj, string name) =>
			(string)obj.Elements("property").SingleOrDefault(p => (string)p.Attribute("name") == name && p.Attribute("language") == null);
	}
}
