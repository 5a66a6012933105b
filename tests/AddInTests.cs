using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Eplan.EplApi.ApplicationFramework;
using Eplan.EplApi.DataModel;
using Eplan.EplApi.Gui;
using Eplan.EplApi.HEServices;
using Xunit;

namespace Tests
{
	public class AddInTests
	{
		private readonly Assembly _addIn = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Eplan.EplAddin.BELBERO.Tallabex.dll"));

		/// <summary>
		/// The first add-in type assignable to T is created with its parameterless constructor.
		/// </summary>
		private T Create<T>() => (T)Activator.CreateInstance(_addIn.GetTypes().First(t => typeof(T).IsAssignableFrom(t)));

		private IEplAddIn Load()
		{
			IEplAddIn module = Create<IEplAddIn>();
			bool loadOnStart = false;
			Assert.True(module.OnRegister(ref loadOnStart) && module.OnInit() && module.OnInitGui());
			return module;
		}

		[Fact]
		public void MenuActionRunsTallabexTransferAndReopensTheProject()
		{
			string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));
			// The stubs folder is put first on PATH, so a program the action starts by name is
			// found there first.
			Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
			// The old log is removed, so the assertion below reads only what this run wrote.
			File.Delete("TallabexTransfer.log");
			string elk = Elk.Copy("Small.elk");
			new ProjectManager().OpenProject(elk);

			IEplAddIn module = Load();
			IEplAction action = Create<IEplAction>();
			string name = null;
			int ordinal = 0;
			action.OnRegister(ref name, ref ordinal);
			Assert.Contains(Menu.Items, i => i.Key == "WP transfer data" && i.Value == name);
			Assert.True(action.Execute(new ActionCallingContext()));
			module.OnUnregister();

			// The expected project name is the .elk path with its four-character extension cut
			// off.
			Assert.Equal("/8 /Lde /Projectname " + elk.Substring(0, elk.Length - 4), File.ReadAllText("TallabexTransfer.log").Trim());
			Assert.Equal(elk, new SelectionSet().GetCurrentProject(false).ProjectLinkFilePath);
		}

		[Fact]
		public void UnregisterRemovesTheMenuEntry()
		{
			IEplAddIn module = Load();
			// Menu.Items is a static list shared by both tests, so each test unregisters the
			// module it loaded.
			Assert.Contains(Menu.Items, i => i.Key == "WP transfer data");
			module.OnUnregister();
			Assert.DoesNotContain(Menu.Items, i => i.Key == "WP transfer data");
		}
	}
}
