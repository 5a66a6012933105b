using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Eplan.EplApi.ApplicationFramework;
using Eplan.EplApi.DataModel;
using Eplan.EplApi.Gui;

namespace AddInHost
{
	/// <summary>
	/// Does the host's part for the add-in and no more: opens the project given as argument (none:
	/// no project is open), loads the add-in, runs the action of each menu entry and unloads it.
	/// </summary>
	internal static class Program
	{
		[STAThread]
		private static void Main(string[] args)
		{
			if (args.Length > 0)
				new ProjectManager().OpenProject(args[0]);

			Assembly addIn = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Eplan.EplAddin.BELBERO.Tallabex.dll"));
			IEplAddIn module = (IEplAddIn)Activator.CreateInstance(addIn.GetTypes().First(t => typeof(IEplAddIn).IsAssignableFrom(t)));
			bool loadOnStart = false;
			module.OnRegister(ref loadOnStart);
			module.OnInit();
			module.OnInitGui();
			Console.WriteLine("Menu entries: {0}", string.Join(", ", Menu.Items.Select(i => "\"" + i.Key + "\" -> " + i.Value)));

			foreach (Type type in addIn.GetTypes().Where(t => typeof(IEplAction).IsAssignableFrom(t)))
			{
				IEplAction action = (IEplAction)Activator.CreateInstance(type);
				string name = null;
				int ordinal = 0;
				action.OnRegister(ref name, ref ordinal);
				if (Menu.Items.Any(i => i.Value == name))
					Console.WriteLine("Execute {0}: {1}", name, action.Execute(new ActionCallingContext()));
			}

			module.OnUnregister();
			module.OnExit();
			Console.WriteLine("Menu entries left: {0}", Menu.Items.Count);
		}
	}
}
