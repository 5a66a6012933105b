using System;


using Eplan.EplApi.DataModel;

namespace Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers
{
  /// <summary>
  /// Export of cabinet objects other than Connection Points (Terminals), Cables or Locations.
  /// </summary>
  public class Device : Function
  {
    /// <summary>
    /// Generic device node with the fallback type "type.function".
    /// </summary>
    public Device(Object parent, Eplan.EplApi.DataModel.Function function)
      : base(parent, function, function.Name, "type.function")
    {
    }

    public Device(Object parent, Eplan.EplApi.DataModel.Function function, string name, string type)
      : base(parent, function, name, type)
    {
    }

    /// <summary>
    /// Order matters: base export first, then technical values; clip properties run a second time,
    /// then the accessories.
    /// </summary>
    public override void Export(Object parent)
    {
      base.Export(parent);

      setTechnicalCharacteristic();
      exportClipSpecificProperties();

      ExportAccessories();
    }

    /// <summary>
    /// Splits the technical-characteristics text into voltage, current and power by their unit
    /// letters. Example: "24V 2,5A" gives wi.voltage "24 V" and wi.current "2,5 A".
    /// </summary>
    private void setTechnicalCharacteristic()
    {
      string text1 = Object.getProperty(this.func, Eplan.EplApi.DataModel.Properties.Function.TECHNICALCHARACTERISTICS, "");
      string[][] strArray = new string[3][]
      {
        new string[2]{ "wi.voltage", "V" },
        new string[2]{ "wi.current", "A" },
        new string[2]{ "wi.power", "W" },
      };
      char[] units = Array.ConvertAll(strArray, unit => unit[1][0]);
      // Prefixes are tried in this order; the empty prefix comes last so it is only used when no
      // scaled unit matches.
      string[] strArray2 = new string[4]
        {
           "m"
          ,"k"
          ,"M"
          ,""
        };
      int startIndex = 0;
      while (startIndex < text1.Length)
      {
        string str = null;
        foreach (string[] strArray3 in strArray) //findIndexOf not used since can be multiple matches as the second type optional.
        {
          int num = text1.IndexOf(strArray3[1], startIndex);
          // Only the unit nearest the scan position is taken, so "2,5A 24V" gives "2,5 A" and "24 V".
          if (num >= 0 && num == text1.IndexOfAny(units, startIndex))
          {
            string text2 = text1.Substring(startIndex, num + 1 - startIndex);
            // Moves the scan past this unit so the next unit type searches only the rest of the
            // text.
            startIndex = num + 1;
            foreach (string init in strArray2)
            {
              if (text2.IndexOf(init + strArray3[1]) >= 0)
              {
                text2 = text2.Replace(init + strArray3[1], "");
                str = init + strArray3[1];
                break;
              }
            }
            this.setProperty(strArray3[0], text2.Trim() + " " + str);
          }
        }
        // Stops when a full round over all units finds nothing, which keeps the while loop from
        // running forever.
        if (str == null)
          break;
      }
    }
  }
}
