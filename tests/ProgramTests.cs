/*
 * Tests of the command-line entry point. Each test invokes Main with given arguments while
 * standard error is captured, then checks the usage text, the error messages and exit status 1.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace Tests
{
	public class ProgramTests
	{
		internal static int RunMain(params string[] args)
		{
			// Main is static and not public, so it has to be reached by reflection.
			MethodInfo main = typeof(CalvoRo.Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
			return (int)main.Invoke(null, new object[] { args });
		}

		private static string Stderr(Func<int> run, out int status)
		{
			TextWriter saved = Console.Error;
			StringWriter err = new StringWriter();
			Console.SetError(err);
			try
			{
				status = run();
			}
			finally
			{
				// Restoring in finally keeps standard error from staying redirected when Main
				// throws.
				Console.SetError(saved);
			}
			return err.ToString();
		}

		[Fact]
		public void HelpAndMissingOptionsExitWithOne()
		{
			int status;
			Assert.Contains("Usage: CalvoRo.exe", Stderr(() => RunMain(), out status));
			Assert.Equal(1, status);
			Assert.Contains("Usage: CalvoRo.exe", Stderr(() => RunMain("/h"), out status));
			Assert.Equal(1, status);

			// An unknown option and a missing /L option are both reported in the same run.
			string err = Stderr(() => RunMain("/EXPORT", "/Pdemo", "/XMLout.xml", "/Q"), out status);
			Assert.Equal(1, status);
			Assert.Contains("ERR: Unbekannter Parameter: '/Q'", err);
			Assert.Contains("ERR: Der /L Parameter wurde nicht übergeben.", err);

			Assert.Contains("ERR: Der /P<Projektname>", Stderr(() => RunMain("/EXPORT", "/XMLout.xml", "/Lde"), out status));
			Assert.Contains("ERR: Der /XML<Source/Destination>", Stderr(() => RunMain("/EXPORT", "/Pdemo", "/Lde"), out status));
			Assert.Contains("ERR: Der /EXPORT oder /IMPORT", Stderr(() => RunMain("/Pdemo", "/XMLout.xml", "/Lde"), out status));
			Assert.Equal(1, status);
		}
	}
}
