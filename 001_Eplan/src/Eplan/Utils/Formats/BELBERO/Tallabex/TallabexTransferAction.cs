/*
 * Entry point that opens a project by name, runs an export or an import on it according to the
 * action string, and always closes the project afterward. The whole step runs inside a
 * LockingStep.
 */
using System;
using Eplan.EplApi.Base;
using Eplan.EplApi.DataModel;

namespace Eplan.Utils.Formats.BELBERO.Tallabex
{
	public class TallabexTransferAction
	{
		/// <summary>
		/// The action must match one of the two names exactly; any other value throws after the
		/// project is opened, and the finally block still closes it. Open failures are rethrown
		/// with the project name and the original exception.
		/// </summary>
		public static void Process(string action, string project_name, string xml_path, string language)
		{
            using (new LockingStep())
            {
				Project hP8Project = null;
				try
				{
					Log.WriteLine("Opening P8 project: {0}", project_name);
					try
					{
						hP8Project = new ProjectManager().OpenProject(project_name);
					}
					catch (System.Exception e)
					{
						throw new InvalidOperationException(string.Format("Kann Datei '{0}' nicht offnen", project_name), e);
					}

					if (action == "BribeliaExport")
					{
						Export(hP8Project, xml_path);
					}
					else if (action == "BribeliaImport")
					{
						Import(hP8Project, xml_path);
					}
					else
					{
						throw new ArgumentException(string.Format("Unknown action: {0}", action));
					}
				}
				finally
				{
					if (hP8Project != null)
					{
						hP8Project.Close();
						hP8Project = null;
					}
				}
			}
		}

		public static void Export(Eplan.EplApi.DataModel.Project project, string xml_path)
		{
			// Constructing the Exporter performs the whole export.
			new Exporter(project, xml_path);
		}

		public static void Import(Eplan.EplApi.DataModel.Project project, string xml_path)
		{
			new Importer(project, xml_path);
		}
	}
}
