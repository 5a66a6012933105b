using System;
using System.Collections;

using Eplan.EplApi.DataModel;

//Projects can create connections between pins standing on the same terminal. In this
//case, EPLAN Electric P8 will group these terminals together to form a multilevel
//bridge. For example, such bridges can be created by clicking the Terminal diagram -
//New command on the shortcut menu (only possible if the "Terminal diagram" option
//was selected as the display mode for the pins in the project settings).
//Multilevel bridges only serve to improve the clarity of the schematic. For all functions
//in EPLAN Electric P8, it does not matter whether pins that are connected internally have
//been bridged or not.

//Note: P8 will also allow to create internal connections between pins on the same
//connection point. Unlike with using a multilevel bridge, this will not create any
//accessory parts with components of their own and therefore will not be taken into
//account by EPLAN Control Builder.

#pragma warning disable 618


namespace Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers
{
  /// <summary>
  /// Terminal strip exported as a rail; its terminals and multilevel bridges are exported along
  /// with it.
  /// </summary>
  public class TerminalStrip : Function
  {
    private Eplan.EplApi.DataModel.EObjects.TerminalStrip terminal_strip;

    private BridgesContainer m_bridgesContainer;
    private Hashtable m_mapTerminals;
    private Eplan.EplApi.DataModel.Function m_hInitFunction;
    private Eplan.EplApi.DataModel.Function m_hFunction;
    private Object parent;

    public TerminalStrip(Object par, Eplan.EplApi.DataModel.EObjects.TerminalStrip func, string name)
      : base(par, func, name, "wi.rail")
    {
      parent = par;
      terminal_strip =func;
      m_bridgesContainer = new BridgesContainer();
      m_mapTerminals = new Hashtable();

      // Terminal strips are special because they contain the Terminal objects,
      // in which normal (structural) connections are directed.
      Eplan.EplApi.DataModel.Function.Enums.Category category = func.Category;
      // The category is always TERMINAL_STRIP when called from ExportFunction, so the TERMINAL
      // branch never runs from there.
      if (category == Eplan.EplApi.DataModel.Function.Enums.Category.TERMINAL)
      {
        m_hFunction = func;
      }
      if (category == Eplan.EplApi.DataModel.Function.Enums.Category.TERMINAL || 
          category == Eplan.EplApi.DataModel.Function.Enums.Category.TERMINAL_STRIP)
      {
        m_hInitFunction = func;
      }
    }

    /// <summary>
    /// Exports the rail, then each multilevel terminal, then one bridge per connected group of each
    /// type, then the accessories.
    /// </summary>
    public override void Export(Object parent)
    {
      // Note base.Export(func) exports the Rail, after this the DOM is updated to point to the Connections terms.

      base.Export(parent);

      //bridge collection for multilevel connection bridge retrieval.
      m_bridgesContainer.Clear();
      m_mapTerminals.Clear();

      try
      {
        Eplan.EplApi.DataModel.Function[]
          functions = terminal_strip.MultiLevelFunctions;

        foreach (Eplan.EplApi.DataModel.Function func in functions)
        {
          Eplan.EplApi.DataModel.EObjects.Terminal term = func as Eplan.EplApi.DataModel.EObjects.Terminal;
          if (term == null)
            // not a terminal but a terminal type function
            continue;

          try
          {
            Eplan.EplApi.DataModel.EObjects.Terminal.Bridge[] bridges = term.MultiLevelBridges;
            // A single bridge is exported as a plain terminal under this strip with no parent
            // terminal.
            if (bridges.Length == 1) 
            {
              Terminal pobj = ExportTerminal(func, bridges[0]);

              if (pobj != null)
                m_mapTerminals[func] = new TerminalAndParent(pobj, null);
            }
            else if (bridges.Length > 1)
            {
              ExportMultiLevelTerminal(bridges);  // Multi-level bridges are for Multiple connections from two terminals on same cable.
            }
          } //process bridges, to relate the (hierarchy of) Connections within the block.
          catch (System.Exception e)
          {
            Log.Error("Cannot export terminal '{0}': {1}", func.Name, e);
          }
        } //Pass through all functions in terminal strip, bridges and their corresponding terminals created during the loop

        // By this point all the individual terminations are also created.But the connection point exports don't account for
        // the bridges, only the terminals do. So those are matched up in their own culling loop below.
        int[] aTypes = m_bridgesContainer.GetBridgeTypes();
        // Bridges are added to the caller's parent, beside the strip rather than inside it.
        foreach (int type in aTypes)
        {
          ArrayList maux = m_bridgesContainer.GetBridgesOfType(type);
          foreach (ArrayList maux2 in maux)
          {
            this.ExportBridge(parent, (Eplan.EplApi.DataModel.Function[])maux2.ToArray(typeof(Eplan.EplApi.DataModel.Function)), type);
          }
        }
      }
      catch (System.Exception e)
      {
        // The name logged is the wrapped strip function, since func here is the field, not the
        // loop variable.
        Log.Error("Cannot export bridges for '{0}': {1}", func.Name, e);
      }

      ExportAccessories();
    }

    private void ExportBridge(Object location, Eplan.EplApi.DataModel.Function[] functions, int type)
    {
      if (functions.Length > 0)
      {
        location.addObject(new Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers.Bridge(location, functions, type, m_mapTerminals));
      }
    }

    /// <summary>
    /// Exports a terminal named by its designation and records its bridge links. It returns null
    /// when the category gave a wrapper that is not a Terminal.
    /// </summary>
    private Terminal ExportTerminal(Object pParent, Eplan.EplApi.DataModel.Function hTerminal, Eplan.EplApi.DataModel.EObjects.Terminal.Bridge bridge)
    {
      string id = Object.getProperty(hTerminal, Eplan.EplApi.DataModel.Properties.Function.DESIGNATION, "");
      Terminal objTerm = Project.ExportFunction(pParent, hTerminal, id) as Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers.Terminal;
      if (objTerm == null)
        return null;

      objTerm.ExportAccessories();

      // Track all function for the terminal connected in the bridge.
      m_bridgesContainer.AddBridgedFunctions(hTerminal, bridge);

      return objTerm;
    }

    private Terminal ExportTerminal(Eplan.EplApi.DataModel.Function hTerminal, Eplan.EplApi.DataModel.EObjects.Terminal.Bridge bridge)
    {
      return ExportTerminal(this, hTerminal, bridge);
    }

    /// <summary>
    /// Export of terminal blocks that are bridged in a so-called multilevel bridge.
    /// </summary>
    /// <param name="bridges">The collection of bridges used to build a multi-level bridge.</param>
    private void ExportMultiLevelTerminal(Eplan.EplApi.DataModel.EObjects.Terminal.Bridge[] bridges)
    {
      if (bridges.Length == 0)
      {
        throw new ArgumentException("Number of bridges has to be greater then 0.");
      }

      Terminal pObj = ExportTerminal(bridges[0].Term, bridges[0]);

      if(pObj == null)
        return;

      m_mapTerminals.Add(bridges[0].Term, new TerminalAndParent(pObj, null));

       for (int j = 1, cj = bridges.Length; j < cj; ++j)
      {
        Terminal pObjAux = ExportTerminal(bridges[j].Term, bridges[j]);

        if (pObjAux == null)
          continue;

        m_mapTerminals.Add(bridges[j].Term, new TerminalAndParent(pObjAux, pObj));
      }
    }
  }
}
