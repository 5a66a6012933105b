/*
 * Holds one bridge link between two terminal functions and its bridge type, as BridgesContainer
 * collects them.
 */
using System;

using Eplan.EplApi.DataModel;

namespace Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers
{
  /// <summary>
  /// Part of bridge wrapper.
  /// </summary>
  class BridgedPair
  {
    public Eplan.EplApi.DataModel.Function m_hF1;
    public Eplan.EplApi.DataModel.Function m_hF2;
    public int Type;

    public BridgedPair(Eplan.EplApi.DataModel.Function func1, Eplan.EplApi.DataModel.Function func2, int type)
    {
      m_hF1 = func1;
      m_hF2 = func2;
      Type = type;
    }

    public BridgedPair(Eplan.EplApi.DataModel.Function func, Eplan.EplApi.DataModel.EObjects.Terminal.Bridge.BridgeInfo info)
      : this(func, info.Terminal, info.Type)
    {
    }

    /// <summary>
    /// Pairs match on location names in either order, so A-B equals B-A. Type is not compared. This
    /// does not override object.Equals, so BridgesContainer calls it directly.
    /// </summary>
    public bool Equals(BridgedPair pObj)
    {
      string regularOrder = m_hF1.LocationName + "-" + m_hF2.LocationName;
      string reversOrder = m_hF2.LocationName + "-" + m_hF1.LocationName;
      string otherOrder = pObj.m_hF1.LocationName + "-" + pObj.m_hF2.LocationName;

      if (otherOrder == regularOrder || otherOrder == reversOrder)
        return true;
      else
        return false;
    }
  }
}
