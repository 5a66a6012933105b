using System;
using Eplan.EplApi.DataModel;

namespace Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers
{
  /// <summary>
  /// Terminal (connection point) wrapper class
  /// </summary>
  public class Terminal : Function
  {
    /// <summary>
    /// Kept as its own terminal type for access to the internal and external connection lists.
    /// </summary>
    private Eplan.EplApi.DataModel.EObjects.Terminal terminal;

    public Terminal(Object parent, Eplan.EplApi.DataModel.EObjects.Terminal term, string name)
      : base(parent, term, name, "wi.terminal")
    {
      terminal = term;
    }

    /// <summary>
    /// The level is the terminal's assignment index and is written after the common function
    /// properties.
    /// </summary>
    public override void Export(Object parent)
    {
      base.Export(parent);
      setProperty("wi.level", func, Eplan.EplApi.DataModel.Properties.Function.ASSIGNMENT_INDEX);

      ExportAccessories();
    }

    /// <summary>
    /// Connection
    /// </summary>
    public void ExportConnections()
    {
      string strTargets = "";
      int iIndex = 0;

      foreach (Eplan.EplApi.DataModel.EObjects.Terminal.ConnectionInfo conninfo in terminal.InternalConnections)
      {
        strTargets += conninfo.FunctionName + ":" + conninfo.FunctionPinName;
        strTargets += ";";	// Each target is distinct this way.
        ++iIndex;
      }

      if (iIndex < 4)
      {
        for (; iIndex < 4; ++iIndex)
        {
          strTargets += ";";	// Each target is distinct this way, so inserting empty nodes for separators.
        }
      }

      iIndex = 0;

      foreach (Eplan.EplApi.DataModel.EObjects.Terminal.ConnectionInfo conninfo in terminal.ExternalConnections)
      {
        strTargets += conninfo.FunctionName + ":" + conninfo.FunctionPinName;
        strTargets += ";";	// Each target is distinct this way.
        ++iIndex;
      }

      if (iIndex < 4)
      {
        for (; iIndex < 4; ++iIndex)
        {
         strTargets += ";";	// Each target is distinct this way.
        }
      }

      // Must remove last separator character.
      strTargets = strTargets.Remove(strTargets.Length - 1, 1);

      setProperty("wi.targets", strTargets);
    }
  }
}
