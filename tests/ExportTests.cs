/*
 * Tests of the export side. The first test runs the whole BribeliaExport through TransferActions
 * on a copy of Small.elk and walks the written XML by object type and name. The other tests build
 * small projects from inline function markup and drive the wrapper classes directly: Device, the
 * wrapper Project, TerminalStrip, Accessory and BridgesContainer. The constructor points Log at a
 * throwaway writer, so log output never reaches a shared sink, and each test opens its own
 * temporary project.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CalvoRo;
using Eplan.EplApi.DataModel;
using Eplan.Utils.Formats.BELBERO.Tallabex;
using Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers;
using Xunit;
using Function = Eplan.EplApi.DataModel.Function;
using Project = Eplan.EplApi.DataModel.Project;

namespace Tests
{
	public class ExportTests
	{
		public ExportTests()
		{
			Log.Init(new StringWriter());
		}

		[Fact]
		public void ExportWritesLocationsRailTerminalsBridgeDeviceAndCable()
		{
			string xml = Elk.Temp(".xml");
			// Process takes the action name, the project path, the output path and the language,
			// and returns 0 on success.
			Assert.Equal(0, new TransferActions().Process("BribeliaExport", Elk.Copy("Small.elk"), xml, "de"));

			XElement project = XDocument.Load(xml).Root.Element("object");
			Assert.Equal("wi.project", (string)project.Attribute("type"));
			// Child uses Single, so a missing or duplicated location, rail or terminal fails the
			// test as well as a wrong nesting.
			XElement location = Elk.Child(Elk.Child(project, "wi.location", "=A1"), "wi.location", "+S1");
			XElement rail = Elk.Child(location, "wi.rail", "-X1");
			XElement terminal1 = Elk.Child(rail, "wi.terminal", "1");
			Elk.Child(rail, "wi.terminal", "2");
			XElement bridge = location.Elements("object").Single(o => (string)o.Attribute("type") == "wi.bridge");
			Assert.Equal("1/2", Elk.Prop(bridge, "wi.bridgedTerminals"));
			// A terminal is tied to its bridge by a reference element whose id equals the bridge
			// object's id attribute.
			Assert.Equal((string)bridge.Attribute("id"), (string)terminal1.Element("reference").Attribute("id"));

			XElement device = Elk.Child(location, "wi.powerSupply", "-G1");
			// Values must come out with a space before the unit and a comma as the decimal mark,
			// as in "2,5 A".
			Assert.Equal("24 V", Elk.Prop(device, "wi.voltage"));
			Assert.Equal("2,5 A", Elk.Prop(device, "wi.current"));
			Assert.Equal("ART-G1", Elk.Prop(device, "wi.articleNumber"));
			Assert.Equal("ART-EXTRA", Elk.Prop(device, "wi.extrasArtnums"));

			Assert.Equal("LIYY", Elk.Prop(Elk.Child(project, "wi.eCable", "-W1"), "wi.type"));
		}

		[Fact]
		public void TechnicalCharacteristicsSplitIntoVoltageCurrentAndPower()
		{
			// One free-text value holding current, voltage and power in any order must be split by
			// unit, with a space inserted before each unit: "500mA 230V 2,3kW" gives 230 V, 500 mA
			// and 2,3 kW.
			Project project = Elk.Open(
				"<function name='-G1' category='700'><property id='29002' value='500mA 230V 2,3kW'/></function>" +
				"<function name='-G2' category='700'><property id='29002' value='10A'/></function>");
			// A null parent and Export(null) are enough for Device to fill the properties that
			// getProperty reads back.
			Device g1 = new Device(null, Elk.Find(project, "-G1"), "-G1", "wi.powerSupply");
			g1.Export(null);
			Assert.Equal("230 V", g1.getProperty("wi.voltage"));
			Assert.Equal("500 mA", g1.getProperty("wi.current"));
			Assert.Equal("2,3 kW", g1.getProperty("wi.power"));

			Device g2 = new Device(null, Elk.Find(project, "-G2"), "-G2", "wi.powerSupply");
			g2.Export(null);
			// A unit that is not in the text leaves its property as "".
			Assert.Equal("", g2.getProperty("wi.voltage"));
			Assert.Equal("10 A", g2.getProperty("wi.current"));
		}

		[Fact]
		public void LooseTerminalIsAddedToItsLevelAsARail()
		{
			Project project = Elk.Open("<function name='-X9' category='1302'/>");
			Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers.Project root = new Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers.Project(project);
			// NextLevel takes a table of names to functions. A lone function of category 1302 with
			// no strip must become exactly one object of type wi.rail.
			root.NextLevel(root, new Hashtable { { "-X9", Elk.Find(project, "-X9") } });
			Assert.Equal("wi.rail", root._objects.Single().getType());
		}

		[Fact]
		public void MultiLevelBridgeIsReferencedFromTheFirstLevelTerminals()
		{
			// Strip X has two terminals, each with a second level, and the only jumper joins the
			// two second levels.
			Project project = Elk.Open("<function name='X' category='1301'/>" +
				"<function name='X:1' category='1302' strip='X'/><function name='X:1.2' category='1302' strip='X' levelOf='X:1'/>" +
				"<function name='X:2' category='1302' strip='X'/><function name='X:2.2' category='1302' strip='X' levelOf='X:2'/>" +
				"<jumper from='X:1.2' to='X:2.2' type='1'/>");
			Location location = new Location(null, "L");
			TerminalStrip strip = new TerminalStrip(location, (Eplan.EplApi.DataModel.EObjects.TerminalStrip)Elk.Find(project, "X"), "X");
			strip.Export(location);

			long bridge = location._objects.Single(o => o.getType() == "wi.bridge").getId();
			// The bridge found on the location must be referenced from the first-level terminals
			// X:1 and X:2, in strip order, even though the jumper is on the second levels.
			Assert.Equal(new[] { "X:1", "X:2" }, strip._objects.Where(t => t.getRefList().Any(r => r.Id == bridge)).Select(t => t.getProperty("p8.dbObjId")));
		}

		[Fact]
		public void AccessoryOfAnUntaggedArticleExportsItsNumber()
		{
			Function f = Elk.Find(Elk.Open("<function name='-K' category='102'/>"), "-K");
			// The tag's fields are set by hand, so the exported number can only come from
			// m_esArtNum.
			ArticleTag tag = new ArticleTag(f, 1) { m_esArtNum = "ART", m_esName = "ART", m_esType = "wi.p8Article" };
			Accessory accessory = new Accessory(tag, f);
			accessory.Export(null);
			Assert.Equal("ART", accessory.getProperty("wi.articleNumber"));
		}

		[Fact]
		public void BridgesContainerGroupsConnectedPairsOncePerType()
		{
			// The two type 1 jumpers share B and so form one group. The type 2 jumper forms its
			// own group.
			Project project = Elk.Open(
				"<function name='A' category='1302'/><function name='B' category='1302'/>" +
				"<function name='C' category='1302'/><function name='D' category='1302'/>" +
				"<jumper from='A' to='B' type='1'/><jumper from='C' to='B' type='1'/><jumper from='C' to='D' type='2'/>");
			BridgesContainer container = new BridgesContainer();
			foreach (string name in new[] { "A", "B", "C", "D" })
			{
				Function f = Elk.Find(project, name);
				// Each function is cast to Terminal, and its first multi-level bridge is handed to
				// the container.
				container.AddBridgedFunctions(f, ((Eplan.EplApi.DataModel.EObjects.Terminal)f).MultiLevelBridges[0]);
			}

			Assert.Equal(new[] { 1, 2 }, container.GetBridgeTypes());
			ArrayList groups = container.GetBridgesOfType(1);
			Assert.Single(groups);
			// Names are sorted before comparing, so the order of members within a group is not
			// part of the rule.
			Assert.Equal(new[] { "A", "B", "C" }, ((ArrayList)groups[0]).Cast<Function>().Select(f => f.Name).OrderBy(n => n));
			Assert.Equal(new[] { "C", "D" }, ((ArrayList)container.GetBridgesOfType(2)[0]).Cast<Function>().Select(f => f.Name).OrderBy(n => n));
		}
	}
}
