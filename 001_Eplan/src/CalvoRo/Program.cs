/*
 * Command-line entry point: it logs to standard error, parses options, checks that project, XML
 * path, action and language were all given, then prepares assembly resolution for EPLAN and hands
 * off to TransferActions. The exit code is 0 only when the transfer returns 0; help output and
 * every validation or startup failure return 1.
 */
using System;
using System.IO;
using Eplan.EplApi.Starter;
using Eplan.Utils.Formats.BELBERO.Tallabex;

namespace CalvoRo
{
	internal static class Program
	{
		[STAThread]
		private static int Main(string[] args)
		{
			string projectName = null;
			string language = null;
			string action = null;
			string xmlPath = null;
			Log.Init(Console.Error);
			// Help is shown when there are no arguments or when the first one starts with /h in
			// any case, and it still exits with 1.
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
			// Options match on a lowercased prefix, but values are cut from the original argument
			// so their case is kept: "/PC:\Proj\A" yields "C:\Proj\A". A repeated option
			// overwrites the earlier one, and an unknown one is only logged.
			foreach (string arg in args)
			{
				string option = arg.ToLower();
				if (option.StartsWith("/p"))
				{
					projectName = arg.Substring(2, arg.Length - 2);
				}
				else if (option.StartsWith("/l"))
				{
					language = arg.Substring(2, arg.Length - 2);
				}
				else if (option.StartsWith("/xml"))
				{
					xmlPath = arg.Substring(4, arg.Length - 4);
				}
				else if (option == "/import")
				{
					action = "BribeliaImport";
				}
				else if (option == "/export")
				{
					action = "BribeliaExport";
				}
				else
				{
					Log.Error("Unbekannter Parameter: '{0}'", arg);
				}
			}
			// Checks run in this order and stop at the first missing value; a bare "/P" gives an
			// empty string, not null, and passes.
			if (projectName == null)
			{
				Log.Error("Der /P<Projektname> Parameter wurde nicht übergeben.");
				return 1;
			}
			if (xmlPath == null)
			{
				Log.Error("Der /XML<Source/Destination> Datei Name wurde nicht übergeben.");
				return 1;
			}
			if (action == null)
			{
				Log.Error("Der /EXPORT oder /IMPORT Parameter wurde nicht übergeben.");
				return 1;
			}
			if (language == null)
			{
				Log.Error("Der /L Parameter wurde nicht übergeben.");
				return 1;
			}
			try
			{
				// Exceptions that escape Run are logged with the same startup message used for
				// resolver failures.
				return Run(action, projectName, xmlPath, language);
			}
			catch (Exception ex)
			{
				Log.Error("Initialize EPLAN failed: '{0}'", ex);
				return 1;
			}
		}

		private static int Run(string action, string projectName, string xmlPath, string language)
		{
			// The working directory at start is used as the EPLAN bin path, so resolution depends
			// on where the tool is launched from.
			string currentDirectory = Directory.GetCurrentDirectory();
			try
			{
				AssemblyResolver assemblyResolver = new AssemblyResolver();
				assemblyResolver.SetEplanBinPath(currentDirectory);
				// The resolver is set up before TransferActions is created, which is where this
				// code first constructs EPLAN API objects.
				assemblyResolver.PinToEplan();
			}
			catch (Exception ex)
			{
				Log.Error("Initialize EPLAN failed: '{0}'", ex);
				return 1;
			}
			int result = new TransferActions().Process(action, projectName, xmlPath, language);
			// Free is reached only when Process returns normally.
			Free();
			return result;
		}

		private static void Free()
		{
			// Forces a collection and waits for finalizers so objects from the session are
			// finalized before the exit code is returned.
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}
	}
}
