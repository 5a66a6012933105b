using System;
using System.IO;
using Eplan.EplApi.Starter;
using Eplan.Utils.Formats.BELBERO.Tallabex;

namespace CalvoRo
{
	internal static class Program
	{
		/// <summary>
		/// The EPLAN API is COM-based and needs a single-threaded apartment.
		/// </summary>
		[STAThread]
		private static int Main(string[] args)
		{
			string text = null;
			string text2 = null;
			string text3 = null;
			string text4 = null;
			Log.Init(Console.Error);
			// Help is shown only when the first argument asks for it, and the exit status is 1
			// just as on error.
			if (args.Length == 0 || args[0].ToLower().StartsWith("/h"))
			{
				Log.WriteLine("Usage: CalvoRo.exe [/EXPORT|/IMPORT] /P<project> /XML<xml> /L<lang>");
				Log.WriteLine("");
				Log.WriteLine(" Possible options (options names are not case-sensitive):");
				Log.WriteLine("   /EXPORT            - Exports <project> to <xml>");
				Log.WriteLine("   /IMPORT            - Imports <project> from <xml>");
				Log.WriteLine("   <project>          - Path to EPLAN P8 project 'elk' file.");
				Log.WriteLine("                         (might be without '.elk' extension).");
				Log.WriteLine("   <xml>              - Path to xml file.");
				Log.WriteLine("   <lang>             - Language id, like /Lde or /Len etc.");
				Log.WriteLine("");
				Log.WriteLine(" Application on success exits with status 0.");
				Log.WriteLine(" All error are written into standard error stream. Each error message is in single line and starts with 'ERR: ' prefix.");
				return 1;
			}
			string[] array = args;
			for (int i = 0; i < array.Length; i++)
			{
				string text5 = array[i].ToLower();
				// Prefix tests are case-insensitive and the value follows directly, e.g.
				// "/PC:\x.elk" gives "C:\x.elk". "/p" is checked before "/xml", and no option here
				// begins with "/p" except the project one.
				if (text5.StartsWith("/p"))
				{
					text = array[i].Substring(2, array[i].Length - 2);
				}
				else if (text5.StartsWith("/l"))
				{
					text2 = array[i].Substring(2, array[i].Length - 2);
				}
				else if (text5.StartsWith("/xml"))
				{
					text4 = array[i].Substring(4, array[i].Length - 4);
				}
				else if (text5 == "/import")
				{
					text3 = "BribeliaImport";
				}
				else if (text5 == "/export")
				{
					text3 = "BribeliaExport";
				}
				else
				{
					// Unknown parameters are reported but do not stop the run.
					Log.Error("Unbekannter Parameter: '{0}'", array[i]);
				}
			}
			// All four values are required; the first missing one ends with status 1.
			if (text == null)
			{
				Log.Error("Der /P<Projektname> Parameter wurde nicht übergeben.");
				return 1;
			}
			if (text4 == null)
			{
				Log.Error("Der /XML<Source/Destination> Datei Name wurde nicht übergeben.");
				return 1;
			}
			if (text3 == null)
			{
				Log.Error("Der /EXPORT oder /IMPORT Parameter wurde nicht übergeben.");
				return 1;
			}
			if (text2 == null)
			{
				Log.Error("Der /L Parameter wurde nicht übergeben.");
				return 1;
			}
			int result;
			try
			{
				result = Run(text3, text, text4, text2);
			}
			catch (Exception ex)
			{
				Log.Error("Initialize EPLAN failed: '{0}'", ex);
				return 1;
			}
			return result;
		}

		/// <summary>
		/// Binds the EPLAN assemblies from the current directory, so the tool must be started from
		/// the EPLAN bin folder.
		/// </summary>
		private static int Run(string action, string projectName, string xmlPath, string language)
		{
			string currentDirectory = Directory.GetCurrentDirectory();
			try
			{
				AssemblyResolver assemblyResolver = new AssemblyResolver();
				assemblyResolver.SetEplanBinPath(currentDirectory);
				assemblyResolver.PinToEplan();
			}
			catch (Exception ex)
			{
				Log.Error("Initialize EPLAN failed: '{0}'", ex);
				return 1;
			}
			int result2 = new TransferActions().Process(action, projectName, xmlPath, language);
			Free();
			return result2;
		}

		private static void Free()
		{
			// Forces finalizers of EPLAN objects to run before the process exits.
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}
	}
}
