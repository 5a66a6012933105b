/*
 * Tests of the import side. The first test runs BribeliaImport of Import.xml into a copy of
 * Import.elk, reopens the saved project and checks properties by id and index, then checks the
 * parts database file. The other tests call LocalObjectFunctor.setArticleProperties,
 * ArticlesDatabase and Importer.getBELBEROTag directly. The constructor routes Log into _log so
 * that tests can search the messages, and deletes PartsService.DatabaseFile so that no test sees
 * parts left by another. Tests never run in parallel.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CalvoRo;
using Eplan.EplApi.DataModel;
using Eplan.EplApi.HEServices;
using Eplan.Utils.Formats.BELBERO.Tallabex;
using Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers;
using Xunit;
using BelberoObject = Eplan.Utils.Formats.BELBERO.Object;
using Function = Eplan.EplApi.DataModel.Function;
using Project = Eplan.EplApi.DataModel.Project;

namespace Tests
{
	public class ImportTests
	{
		private readonly StringWriter _log = new StringWriter();

		public ImportTests()
		{
			Log.Init(_log);
			File.Delete(PartsService.DatabaseFile);
		}

		/// <summary>
		/// Builds a wi.terminal object named T. The level and the extras are set only when given,
		/// so a null argument leaves the property absent rather than empty.
		/// </summary>
		private static BelberoObject Article(string articleNumber, string level = null, string extras = null)
		{
			BelberoObject obj = new BelberoObject(null, "T", "wi.terminal");
			obj.setProperty("wi.articleNumber", articleNumber);
			if (level != null)
				obj.setProperty("wi.level", level);
			if (extras != null)
				obj.setProperty("wi.extrasArtnums", extras);
			return obj;
		}

		/// <summary>
		/// Single fails the test when no part, or more than one part, has that number.
		/// </summary>
		private static XElement Part(XDocument parts, string number) =>
			parts.Root.Elements("part").Single(p => (string)p.Attribute("P_ARTICLE_PARTNR") == number);

		[Fact]
		public void ImportWritesPropertiesArticlesAndPartsDatabase()
		{
			string elk = Elk.Copy("Import.elk");
			Assert.Equal(0, new TransferActions().Process("BribeliaImport", elk, Elk.Copy("Import.xml"), "de"));

			// The project is opened again from its file, so that only values the import saved are
			// checked.
			Project project = new ProjectManager().OpenProject(elk);
			Function strip = Elk.Find(project, "=A1-X1"), level1 = Elk.Find(project, "=A1-X1:1"), level2 = Elk.Find(project, "=A1-X1:1.2");
			Function plc = Elk.Find(project, "=A1-A1");
			Assert.Equal("END-1", Elk.Value(strip, 20100, 1));
			Assert.Equal("1", Elk.Value(level1, 20030));
			Assert.Equal("2", Elk.Value(level2, 20034));
			// Property 20090 stores a name=value text, and the list of extras keeps its
			// semicolons.
			Assert.Equal("wi.extrasArtnums=ACC-A;ACC-B", Elk.Value(level1, 20090, 2));
			// The bridge referenced by the level 2 terminal goes to the level 1 terminal before it,
			// past a terminal without a level.
			Assert.Equal("BR-1", Elk.Value(level1, 20100, 1));
			Assert.Equal("", Elk.Value(level2, 20100, 1));
			// Indexes 1 to 3 are filled in order, and indexes 4 and 5 stay empty.
			Assert.Equal(new[] { "PLC-1", "CARD-1", "CARD-2", "", "" }, Enumerable.Range(1, 5).Select(i => Elk.Value(plc, 20100, i)));
			Assert.Equal("0", Elk.Value(plc, 20102, 5));
			Assert.Equal("wi.voltage=24 V", Elk.Value(plc, 20090, 2));
			Assert.Equal("2.5", Elk.Value(Elk.Find(project, "=A1-G1"), 20057));
			project.Close();

			// The parts file can be read only after the project has been closed.
			XDocument parts = XDocument.Load(PartsService.DatabaseFile);
			Assert.Equal("S7", (string)Part(parts, "PLC-1").Attribute("P_ARTICLE_TYPENR"));
			Assert.Equal("24 V", (string)Part(parts, "PLC-1").Element("variant").Attribute("P_ARTICLE_VOLTAGE"));
			Assert.Null(Part(parts, "PS-1").Attribute("P_ARTICLE_PRODUCTGROUP"));
			Assert.Contains("Cannot find replacement for EPLAN5 group: 99", _log.ToString());
		}

		[Fact]
		public void ImportOfAMissingFileFailsAndClosesTheProject()
		{
			// The XML path is a fresh temporary name that was never written, so reading must fail.
			Assert.Equal(1, new TransferActions().Process("BribeliaImport", Elk.Copy("Import.elk"), Elk.Temp(".xml"), "de"));
			Assert.Contains("Unerwarteter Fehler wahrend des Lesens", _log.ToString());
			// After the failure no project may remain open.
			Assert.Null(new SelectionSet().GetCurrentProject(false));
		}

		[Fact]
		public void MainArticleIsWrittenOnlyBelowLevelTwo()
		{
			// An article at level "2" is not written. An article at level "1", or with no level at
			// all, is written to index 1.
			Function f = Elk.Find(Elk.Open("<function name='-T' category='1302'/>"), "-T");
			LocalObjectFunctor.setArticleProperties(Article("L2", "2"), f);
			Assert.Equal("", Elk.Value(f, 20100, 1));
			LocalObjectFunctor.setArticleProperties(Article("L1", "1"), f);
			Assert.Equal("L1", Elk.Value(f, 20100, 1));
			LocalObjectFunctor.setArticleProperties(Article("NONE"), f);
			Assert.Equal("NONE", Elk.Value(f, 20100, 1));
			Assert.Equal("1", Elk.Value(f, 20102, 1));
		}

		[Fact]
		public void ExtrasTakeFreeIndexesFromTwoOn()
		{
			// Index 2 already holds KEEP before the import.
			Function f = Elk.Find(Elk.Open("<function name='-K' category='102'><property id='20100' index='2' value='KEEP'/></function>"), "-K");
			LocalObjectFunctor.setArticleProperties(Article("", null, "X;Y,Z"), f);
			// Extras are split on both ';' and ','. They fill the free indexes from 2 on and skip
			// KEEP, so X, Y and Z land at 3, 4 and 5. An empty main number leaves index 1 empty.
			Assert.Equal(new[] { "", "KEEP", "X", "Y", "Z" }, Enumerable.Range(1, 5).Select(i => Elk.Value(f, 20100, i)));
			Assert.Equal("1", Elk.Value(f, 20102, 5));
		}

		[Fact]
		public void ArticlesDatabaseMapsGroupsAndSubgroups()
		{
			// Disposing the database writes the file, so it is loaded only after the using block.
			using (ArticlesDatabase db = new ArticlesDatabase())
			{
				db.AddPart(new Hashtable { { "wi.userArticleNumber", "P0" }, { "wi.productGroup", "0" }, { "wi.subGroup", "92" } });
				db.AddPart(new Hashtable { { "wi.userArticleNumber", "P24" }, { "wi.productGroup", " 24 " }, { "wi.subGroup", "40" } });
			}
			XDocument parts = XDocument.Load(PartsService.DatabaseFile);
			// The product group "0" maps to 1 and the subgroup 92 maps to 18.
			Assert.Equal("1", (string)Part(parts, "P0").Attribute("P_ARTICLE_PRODUCTGROUP"));
			Assert.Equal("18", (string)Part(parts, "P0").Attribute("P_ARTICLE_PRODUCTSUBGROUP"));
			// " 24 " is trimmed before mapping, so it becomes 25, and its subgroup 40 becomes 4.
			Assert.Equal("25", (string)Part(parts, "P24").Attribute("P_ARTICLE_PRODUCTGROUP"));
			Assert.Equal("4", (string)Part(parts, "P24").Attribute("P_ARTICLE_PRODUCTSUBGROUP"));
		}

		[Fact]
		public void BelberoTagIsReadBackByArticleTag()
		{
			Function f = Elk.Find(Elk.Open("<function name='-T' category='1302'/>"), "-T");
			BelberoObject parent = new BelberoObject(null, "R", "wi.rail");
			BelberoObject bridge = new BelberoObject(null, "BR", "wi.bridge");
			bridge.setProperty("wi.articleNumber", "BR-1");
			bridge.setProperty("wi.bridgedTerminals", "1/2");
			bridge.setProperty("wi.comment", "note");
			bridge.setProperty("wi.width", "5.2");
			// The tag built from the bridge and its parent is stored on the function, and
			// ArticleTag(f, 1) then reads it back field by field.
			LocalObjectFunctor.setArticleProperties(bridge, null, f, false, Importer.getBELBEROTag(bridge, parent));

			ArticleTag tag = new ArticleTag(f, 1);
			Assert.Equal("WI", tag.m_esBelbero);
			Assert.Equal("wi.bridge", tag.m_esType);
			Assert.Equal("BR", tag.m_esName);
			Assert.Equal("BR-1", tag.m_esArtNum);
			// wi.bridgedTerminals comes back as m_esRef.
			Assert.Equal("1/2", tag.m_esRef);
			Assert.Equal("note", tag.m_esComment);
			Assert.Equal("5.2", tag.m_esWidth);
			// The ids are the decimal text of getId() for the bridge and for its parent.
			Assert.Equal(bridge.getId().ToString(), tag.m_esId);
			Assert.Equal(parent.getId().ToString(), tag.m_esIdParent);
		}
	}
}
