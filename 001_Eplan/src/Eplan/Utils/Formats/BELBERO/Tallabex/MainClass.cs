/*
 * Command-line tool that exports an EPLAN project to an XML file, or imports one from it, in a
 * given language. Run parses the switches, checks that all four required values are present, then
 * starts an EPLAN application and hands the work to TallabexTransferAction.Process. Afterwards it
 * forces garbage collection, exits EPLAN and collects again. Logging goes to standard error from
 * the start of Run until it is reset to null on either exit path. The exit code is 0 on success
 * and 1 for usage, a missing parameter or any exception.
 */
using Eplan.EplApi.Base;
using Eplan.EplApi.DataModel;
using System;
using System.IO;
using Eplan.EplApi.DataModel.EObjects;



namespace Eplan.Utils.Formats.BELBERO.Tallabex {
    class MainClass {

    	[STAThread]
        static int Main(string[] args) {
            return Run(args);
        }

		/// <summary>
		/// Forces a full collection and then blocks until pending finalizers have run.
		/// </summary>
		static void Free() {
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
		}
        
        static int Run(string[] args) {
            string myPrjName = null;
            string myLang = null;
            string myMethId = null;
            string xmlFileName = null;
            Log.Init(Console.Error);
			// A first argument such as "/help" or "/H" shows usage and returns 1 without touching
			// EPLAN.
			if (args.Length == 0 || args[0].ToLower().StartsWith("/h")) {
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
            // If a switch repeats, the last value wins. An unknown switch is logged, but the run
            // still continues.
            foreach (string arg in args) {
                string argLower = arg.ToLower();
                if (argLower.StartsWith("/p")) {
                    // "/PC:\prj\A" yields "C:\prj\A". A bare "/P" yields an empty string, which
                    // still passes the null check below.
                    myPrjName = arg.Substring(2, arg.Length - 2);
                } else if (argLower.StartsWith("/l")) {
                    myLang = arg.Substring(2, arg.Length - 2);
                } else if (argLower.StartsWith("/xml")) {
                    xmlFileName = arg.Substring(4, arg.Length - 4);
				} else if (argLower == "/import") {
                    // The text after the switch name is ignored, so only the exact words "/import"
                    // or "/export" set the action.
                    myMethId = "BribeliaImport";
                } else if (argLower == "/export") {
                    myMethId = "BribeliaExport";
                } else if (argLower == "/5" || argLower == "/8") {
                    // accepted and ignored
                } else {
                    Log.Error("Unbekannter Parameter: '{0}'", arg);
                }
            }
            bool succ = false;
            // Only the first missing value is reported, in the order project, XML, action,
            // language.
            if (myPrjName == null) {
                Log.Error("Der /P<Projektname> Parameter wurde nicht übergeben.");
            } else if (xmlFileName == null) {
                Log.Error("Der /XML<Source/Destination> Datei Name wurde nicht übergeben.");
            } else if (myMethId == null) {
                Log.Error("Der /EXPORT oder /IMPORT Parameter wurde nicht übergeben.");
            } else if (myLang == null) {
                Log.Error("Der /L Parameter wurde nicht übergeben.");
            } else {
                succ = true;
            }
            if (! succ) 
                return 1;
            Eplan.EplApi.System.EplApplication myEplApp = new Eplan.EplApi.System.EplApplication();
            try {
                Log.WriteLine("Connecting to EPLAN...");
                myEplApp.Init("", true);
                Log.WriteLine("Connected");
                TallabexTransferAction.Process(myMethId, myPrjName, xmlFileName, myLang);
                // Collecting here lets finalizers of objects left by Process run while EPLAN is
                // still initialized.
                Free();
                Log.WriteLine("Disconnecting from EPLAN...");
                myEplApp.Exit();
                Log.WriteLine("Disconnected");
                // Clearing the reference stops the catch block from calling Exit a second time if
                // a later step throws.
                myEplApp = null;
				try {
					Free();
				} catch (Exception e) {
                    Log.WriteLine("Cleaning error: {0}", e);
				}
                Log.Init(null);
                return 0;
            } catch (Exception e) {
                Log.Error("Action {0} failed: {1}.", myMethId, e);
                Free();
                if (myEplApp != null) {
					try {
						myEplApp.Exit();
					} catch (Exception e2) {
						Log.Error("Disconnecting error: {0}", e2);
					}
                    myEplApp = null;
					Free();
                }
                Log.Init(null);
                return 1;
            }
        }
    }
}
