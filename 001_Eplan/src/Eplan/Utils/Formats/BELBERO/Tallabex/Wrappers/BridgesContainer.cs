using System;
using System.Collections;
using Eplan.EplApi.DataModel;

namespace Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers
{
  /// <summary>
  /// Not a category known in clip UI.
  /// But this is sub a container of groups of terminals, or bridges.
  /// Of course necessary for Bribelia because when bridges and terminals combined in a multilevel bridge, they 
  /// have a ratchet-like bar or sheet that combines the bridge connection points, and all the terminals point to 
  /// each other as they are unnamed individually. The group has to get the name of all constituent terminals
  /// to re-propagate in P8. Those clip objects are combined here.
  /// </summary>
  class BridgesContainer
  {
    /// <summary>
    /// Distinct bridge types seen, in order of first appearance.
    /// </summary>
    private ArrayList s_setBridgeTypes;
    /// <summary>
    /// Undirected terminal pairs; a pair and its reverse are stored only once.
    /// </summary>
    private ArrayList s_setBridgedPairs;

    public BridgesContainer()
    {
      s_setBridgeTypes = new ArrayList();
      s_setBridgedPairs = new ArrayList();
    }

    public void Clear()
    {
      s_setBridgedPairs.Clear();
      s_setBridgeTypes.Clear();
    }

    /// <summary>
    /// Adds wrapper connections for every connection. Not distinct bridges, connected components.
    /// </summary>
    /// <param name="hFrom"></param>
    /// <param name="bridge"></param>
    public void AddBridgedFunctions(Eplan.EplApi.DataModel.Function hFrom, Eplan.EplApi.DataModel.EObjects.Terminal.Bridge bridge)
    {

      BridgedPair newPair;

      foreach (Eplan.EplApi.DataModel.EObjects.Terminal.Bridge.BridgeInfo info in bridge.Bridges)
      {
        if (info.Type == -1)
          continue;

        newPair = new BridgedPair(hFrom, info);
        bool exists = false;
        // Linear duplicate check using BridgedPair.Equals, which compares location names in either
        // order.
        foreach (BridgedPair pair in s_setBridgedPairs)
        {
          if (newPair.Equals(pair))
          {
            exists = true;
            break;
          }
        }
        if (!exists)
        {
          s_setBridgedPairs.Add(newPair);
        }
        if (!s_setBridgeTypes.Contains(info.Type))
        {
          s_setBridgeTypes.Add(info.Type);
        }
      }
    }

    /// <summary>
    /// Returns the connected groups of terminals for one bridge type, each group once. Example:
    /// pairs A-B and B-C give the single group [A,B,C].
    /// </summary>
    public ArrayList GetBridgesOfType(int bridgeType)
    {
      ArrayList pairs = new ArrayList();
      Hashtable firsts = new Hashtable();

      foreach (BridgedPair bp in s_setBridgedPairs)
      {
        if (bp.Type != bridgeType)
          continue;
        // A terminal already placed in a group must not start another group, or the same bridge
        // would be emitted twice.
        if (firsts.ContainsKey(bp.m_hF1))
          continue;

        ArrayList functions = new ArrayList();

        addConnected(bp.m_hF1, functions, bridgeType);
        pairs.Add(functions);

        foreach (Eplan.EplApi.DataModel.Function func in functions)
        {
          if (firsts.ContainsKey(func) == false)
            firsts.Add(func, null);
        }
      }
      return pairs;
    }

    /// <summary>
    /// Recursive search; the Contains checks on vf stop it from looping on cycles. Cost grows with
    /// pairs times group size.
    /// </summary>
    private void addConnected(Eplan.EplApi.DataModel.Function func, ArrayList vf, int bridgeType)
    {
      //expensive depth-first search for reconstituting multi-level bridges
      vf.Add(func);
      foreach (BridgedPair bp in s_setBridgedPairs)
      {
        if (bp.Type != bridgeType)
          continue;
        if (func == bp.m_hF1 && !vf.Contains(bp.m_hF2))
        {
          addConnected(bp.m_hF2, vf, bridgeType);
        }
        if (func == bp.m_hF2 && !vf.Contains(bp.m_hF1))
        {
          addConnected(bp.m_hF1, vf, bridgeType);
        }
      }
    }

    /// <summary>
    /// Copies the bridge types into an array, keeping the order in which they were first seen.
    /// </summary>
    public Int32[] GetBridgeTypes()
    {
      Int32[] res = new Int32[s_setBridgeTypes.Count];

      int i = 0;
      foreach (int type in s_setBridgeTypes)
      {
        res[i++] = type;
      }

      return res;
    }
  }
}
