// Stand-in of the EPLAN API's terminals, terminal strips and cables (EPLAN is not rebuilt here).
// Jumpers are <jumper from="terminal" to="terminal" type="n"/> elements of the project file.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Eplan.EplApi.DataModel.EObjects
{
	public class Terminal : Function
	{
		public class ConnectionInfo
		{
			public string FunctionName { get; }
			public string FunctionPinName { get; }
		}

		public class Bridge
		{
			public class BridgeInfo
			{
				/// <summary>The jumper type, -1 for none.</summary>
				public int Type { get; internal set; }
				/// <summary>The other end of the jumper.</summary>
				public Function Terminal { get; internal set; }
			}

			public Function Term { get; internal set; }
			public BridgeInfo[] Bridges { get; internal set; }
		}

		internal Terminal(Project owner, XElement element) : base(owner, element) { }

		internal string StripName => (string)Element.Attribute("strip");

		internal string LevelOf => (string)Element.Attribute("levelOf");

		/// <summary>The converter does not read the connection targets.</summary>
		public ConnectionInfo[] InternalConnections => new ConnectionInfo[0];

		public ConnectionInfo[] ExternalConnections => new ConnectionInfo[0];

		/// <summary>One bridge per level, this terminal first, each with its jumpers.</summary>
		public Bridge[] MultiLevelBridges
		{
			get
			{
				IEnumerable<Function> levels = new Function[] { this }.Concat(Owner.Functions.Where(f => (f as Terminal)?.LevelOf == Name));
				return levels.Select(level => new Bridge { Term = level, Bridges = jumpers(level) }).ToArray();
			}
		}

		private Bridge.BridgeInfo[] jumpers(Function level)
		{
			List<Bridge.BridgeInfo> infos = new List<Bridge.BridgeInfo>();
			foreach (XElement j in Owner.Document.Root.Elements("jumper"))
			{
				string from = (string)j.Attribute("from"), to = (string)j.Attribute("to");
				if (from == level.Name || to == level.Name)
					infos.Add(new Bridge.BridgeInfo { Type = (int)j.Attribute("type"), Terminal = Owner.Find(from == level.Name ? to : from) });
			}
			if (infos.Count == 0)
				infos.Add(new Bridge.BridgeInfo { Type = -1 });
			return infos.ToArray();
		}
	}

	public class TerminalStrip : Function
	{
		internal TerminalStrip(Project owner, XElement element) : base(owner, element) { }

		/// <summary>One function per terminal on the strip: its first level.</summary>
		public Function[] MultiLevelFunctions => Owner.Functions.OfType<Terminal>().Where(t => t.StripName == Name && t.LevelOf == null).ToArray();
	}

	public class Cable : Function
	{
		internal Cable(Project owner, XElement element) : base(owner, element) { }
	}
}
