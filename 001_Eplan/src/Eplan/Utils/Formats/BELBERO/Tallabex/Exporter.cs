/*
 * Runs a complete export to a file. Creating an Exporter first collects the project's devices and
 * then writes them out. Export wraps the project in Wrappers.Project, fills it from the collected
 * data, and saves it with the Out writer after a header is set.
 */
using Eplan.EplApi.DataModel;
using System;

namespace Eplan.Utils.Formats.BELBERO.Tallabex
{
	public class Exporter
	{
		/// <summary>
		/// All the work happens in the constructor. Each phase wraps its failure in its own message
		/// and keeps the original as the inner exception, so the caller can tell whether collecting
		/// or exporting failed.
		/// </summary>
		public Exporter(Project project, string filename)
		{
			DataCollector collector = null;
			try
			{
				collector = new DataCollector(project);
			}
			catch (System.Exception e)
			{
				throw new System.ApplicationException("Collecting devices failed.", e);
			}

			try
			{
				this.Export(project, collector, filename);
			}
			catch (System.Exception e)
			{
				throw new System.ApplicationException("Exporting collected devices failed.", e);
			}
		}

		public void Export(Project project, DataCollector collection, string filename)
		{
			Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers.Project p8 = new Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers.Project(project);

			try
			{
				// The wrapper must be filled with devices before Out is built from it.
				p8.Devices(collection);
			}
			catch (System.Exception e)
			{
				throw new ApplicationException("Exporting devices failed.", e);
			}

			try
			{
				Log.WriteLine("Saving objects to file: {0}", filename);

				// The using block disposes the writer even when Header or Save throws.
				using (Eplan.Utils.Formats.BELBERO.Tallabex.Out belbero = new Out(p8))
				{
					belbero.Header("p8pib", "1.0",
						"http://www.w3.org/2001/XMLSchema-instance",
						"pbf.xsd",
						"en_US");

					belbero.Save(filename);
				}
			}
			catch (System.Exception ex)
			{
				throw new InvalidOperationException(string.Format("Unerwarteter Fehler wahrend des Erstellens der BELBERO/XML Export Datei: '{0}'.", p8), ex);
			}
		}
	}
}
