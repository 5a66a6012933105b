/*
 * Runs one transfer session: it connects an EPLAN application, runs the export or import inside a
 * LockingStep, then disconnects, and returns 0 or 1. DoAction opens the project, dispatches on the
 * action string that Program sets, and always closes the project afterwards.
 */
using System;
using Eplan.EplApi.DataModel;
using Eplan.EplApi.System;
using Eplan.Utils.Formats.BELBERO.Tallabex;
using Importer = Eplan.Utils.Formats.BELBERO.Tallabex.Importer;
using Project = Eplan.EplApi.DataModel.Project;
using ProjectManager = Eplan.EplApi.DataModel.ProjectManager;

namespace CalvoRo
{
	public class TransferActions
	{
		public int Process(string action, string projectName, string xmlPath, string language)
		{
			int result = 0;
			EplApplication eplApplication;
			try
			{
				eplApplication = new EplApplication();
				Log.WriteLine("Connecting to EPLAN...");
				// If connecting fails, the method returns 1 at once and Exit is never called.
				eplApplication.Init("", true);
				Log.WriteLine("Connected");
			}
			catch (Exception ex)
			{
				Log.Error("Initialize EPLAN failed {0}", ex);
				return 1;
			}
			try
			{
				// The LockingStep is disposed right after the action, before the application is
				// exited.
				using (new LockingStep())
				{
					DoAction(action, projectName, xmlPath);
				}
			}
			catch (Exception ex)
			{
				Log.Error("Action {0} failed: {1}.", action, ex);
				result = 1;
			}
			// Exit is attempted even after a failed action; either failure sets the result to 1.
			try
			{
				Log.WriteLine("Disconnecting from EPLAN...");
				eplApplication.Exit();
				Log.WriteLine("Disconnected");
			}
			catch (Exception ex)
			{
				Log.Error("Disconnecting error: {0}", ex);
				result = 1;
			}
			return result;
		}

		private void DoAction(string action, string projectName, string xmlPath)
		{
			Project project = null;
			try
			{
				Log.WriteLine("Opening P8 project: {0}", projectName);
				try
				{
					project = new ProjectManager().OpenProject(projectName);
				}
				catch (Exception innerException)
				{
					// When opening fails, project stays null, so the finally block has nothing to
					// close.
					throw new InvalidOperationException(string.Format("Kann Datei '{0}' nicht offnen", projectName), innerException);
				}
				if (action == "BribeliaExport")
				{
					Export(project, xmlPath);
				}
				else
				{
					// These strings must match the values Program assigns for /IMPORT and /EXPORT.
					if (action != "BribeliaImport")
					{
						throw new ArgumentException(string.Format("Unknown action: {0}", action));
					}
					Import(project, xmlPath);
				}
			}
			finally
			{
				if (project != null)
				{
					project.Close();
				}
			}
		}

		private void Export(Project project, string xmlPath)
		{
			// Exporter and Importer do all their work in their constructors; the instances are
			// discarded.
			new BELBERO.Exporter(project, xmlPath);
		}

		private void Import(Project project, string xmlPath)
		{
			new Importer(project, xmlPath);
		}
	}
}
