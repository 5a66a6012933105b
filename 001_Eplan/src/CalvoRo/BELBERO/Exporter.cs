/*
 * Runs a BELBERO export entirely from the constructor: it collects data with the Tallabex
 * DataCollector, then Export fills a wrapper Project and saves it as XML. Every stage catches
 * failures and rethrows them with a stage-specific message, so one error can arrive nested two
 * levels deep.
 */
using System;
using Eplan.EplApi.DataModel;
using Eplan.Utils.Formats.BELBERO;
using Eplan.Utils.Formats.BELBERO.Tallabex;
using Project = Eplan.EplApi.DataModel.Project;

namespace CalvoRo.BELBERO
{
	public class Exporter
	{
		/// <summary>
		/// The instance holds no state; constructing it performs the whole export, and any
		/// exception leaves the target file unwritten or partly written.
		/// </summary>
		public Exporter(Project project, string filename)
		{
			Eplan.Utils.Formats.BELBERO.Tallabex.DataCollector dataCollector = null;
			try
			{
				dataCollector = new Eplan.Utils.Formats.BELBERO.Tallabex.DataCollector(project);
			}
			catch (Exception innerException)
			{
				throw new ApplicationException("Collecting devices failed.", innerException);
			}
			try
			{
				Export(project, dataCollector, filename);
			}
			catch (Exception innerException)
			{
				throw new ApplicationException("Exporting collected devices failed.", innerException);
			}
		}

		/// <summary>
		/// Fills the exchange wrapper from the collected devices and cables, then writes it with the fixed
		/// header; each stage wraps failures with its own message.
		/// </summary>
		public void Export(Project project, Eplan.Utils.Formats.BELBERO.Tallabex.DataCollector collection, string filename)
		{
			Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers.Project p8 = new Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers.Project(project);
			try
			{
				// Devices and cables share one try block, so a failure in either reports
				// "Exporting devices failed."
				p8.Devices(collection);
				p8.Cables(collection);
			}
			catch (Exception innerException)
			{
				throw new ApplicationException("Exporting devices failed.", innerException);
			}
			try
			{
				Log.WriteLine("Saving objects to file: {0}", filename);
				// The using block disposes the writer even when Save throws.
				using (Out belbero = new Out(p8))
				{
					belbero.Header("p8pib", "1.0", "http://www.w3.org/2001/XMLSchema-instance", "pbf.xsd", "en_US");
					belbero.Save(filename);
				}
			}
			catch (Exception innerException)
			{
				// The wrapper is formatted into the message through its ToString, and this stage
				// throws InvalidOperationException rather than ApplicationException.
				throw new InvalidOperationException(string.Format("Unerwarteter Fehler wahrend des Erstellens der BELBERO/XML Export Datei: '{0}'.", p8), innerException);
			}
		}
	}
}
