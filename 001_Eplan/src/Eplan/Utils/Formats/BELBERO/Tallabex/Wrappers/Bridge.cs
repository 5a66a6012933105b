/*
 * Builds one exported bridge from a group of bridged terminal functions, using the
 * function-to-TerminalAndParent map that TerminalStrip shares. An article tag found in that map
 * can rename the bridge. Each bridged terminal then gets a wi.accessory reference back to the
 * bridge.
 */
using System;
using System.Collections;

using Eplan.EplApi.DataModel;

namespace Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers
{
  /// <summary>
  /// Multi-level bridge wrapper class for use with P8.
  /// </summary>
  public class Bridge : Object
  {
    private Hashtable mapTerminals;

    private static string MapBridgeType(int category)
    {
      #region     SetCategories
      int[] validCats = new int[] {
          1, 2, 4, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18
      };
      #endregion
 
      // Categories outside the list fall back to "0": 7 gives "7", but 3 or 5 give "0".
      if(Array.IndexOf(validCats, category) != -1)
      {
        return category.ToString();
      }
      return "0";
    }

    public Bridge(Object parent, Eplan.EplApi.DataModel.Function[] funcs, int cat, Hashtable hash)
      : base(parent, "", "wi.bridge")
    {
      mapTerminals = hash;

      string name = "";
      foreach (Eplan.EplApi.DataModel.Function function in funcs)
      {
        if (mapTerminals.ContainsKey(function))
        {
          name += ((TerminalAndParent)mapTerminals[function]).pTerminal.getName();
          name += "/";
        }
      }
      // Drops the trailing slash, so terminals 1, 2 and 3 give "1/2/3". At least one function of
      // funcs must be in the map, or name is empty when Remove runs.
      name = name.Remove(name.Length - 1, 1);

      setProperty("wi.bridgedTerminals", name);
      setProperty("wi.bridgeType", MapBridgeType(cat));

      Eplan.EplApi.DataModel.Function func = funcs[0];
      long num = 0;
      bool bInBreak = false;
      // Scans the whole strip's map, not only funcs. The first "WI" bridge tag whose reference
      // equals the joined name sets the name, article and coordinates, and bInBreak leaves both
      // loops.
      foreach (DictionaryEntry dictentry in mapTerminals)
      {
        func = dictentry.Key as Eplan.EplApi.DataModel.Function;
        num = Object.getProperty(func, Eplan.EplApi.DataModel.Properties.Function.ASSIGNMENT_INDEX, 0);
        // Functions above assignment level 1 are skipped; a missing index reads as 0.
        if (num > 1) continue;

        Eplan.EplApi.DataModel.PropertyValue ar = getProperty(func, Eplan.EplApi.DataModel.Properties.Function.ARTICLENUMBER_TRADETEXTS);
        foreach (int i in ar.Indexes)
        {
          string artr = (string)ar[i];
          if (artr.Length > 0)
          {
            ArticleTag atag = new ArticleTag(func, i);
            if (atag.m_esBelbero == "WI" && atag.m_esRef == name && atag.m_esType == "wi.bridge")
            {
              base.setName(atag.m_esName);
              setProperty("wi.articleNumber", artr);
              setProperty("wi.coordinates", atag.m_esCoordinates);
              bInBreak = true;
              break;
            }
          }
        }

        if (bInBreak)
          break;
      }

      foreach (Eplan.EplApi.DataModel.Function function in funcs)
      {
        if (mapTerminals.ContainsKey(function))
        {
          TerminalAndParent tap = (TerminalAndParent)mapTerminals[function];

          // A terminal in a multi-level group carries its group's first terminal as pParent, so
          // the reference goes there instead.
          if (tap.pParent != null)
          {
            tap.pParent.addReference("wi.accessory", this);
          }
          else
          {
            tap.pTerminal.addReference("wi.accessory", this);
          }
        }
      }
    }
  }
}
