/*
 * Exports cabinet functions other than terminals and cables as devices; Project.ExportFunction
 * picks the wi.* type from the category. Export adds voltage, current and power parsed from the
 * technical characteristics text, plus the accessory article numbers.
 */
using System;


using Eplan.EplApi.DataModel;

namespace Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers
{
  /// <summary>
  /// Export of cabinet objects other than Connection Points (Terminals), Cables or Locations.
  /// </summary>
  public class Device : Function
  {
    public Device(Object parent, Eplan.EplApi.DataModel.Function function)
      : base(parent, function, function.Name, "type.function")
    {
    }

    public Device(Object parent, Eplan.EplApi.DataModel.Function function, string name, string type)
      : base(parent, function, name, type)
    {
    }

    public override void Export(Object parent)
    {
      base.Export(parent);

      setTechnicalCharacteristic();
      exportClipSpecificProperties();

      ExportAccessories();
    }

    private void setTechnicalCharacteristic()
    {
      // A missing property reads as an empty string, so no quantity is set.
      string characteristics = Object.getProperty(this.func, Eplan.EplApi.DataModel.Properties.Function.TECHNICALCHARACTERISTICS, "");
      string[][] quantities = new string[][]
      {
        new string[]{ "wi.voltage", "V" },
        new string[]{ "wi.current", "A" },
        new string[]{ "wi.power", "W" },
      };
      char[] units = Array.ConvertAll(quantities, quantity => quantity[1][0]);
      // The empty prefix comes last, so it applies only when no scaled unit matches: "kW" keeps
      // "kW" rather than "W".
      string[] prefixes = new string[]
        {
           "m"
          ,"k"
          ,"M"
          ,""
        };
      int startIndex = 0;
      // For "12V 2mA", the V pass takes "12V" and stores "12 V" with startIndex 3. The A pass
      // takes " 2mA" and stores "2 mA" with startIndex 7, and the next round ends at the text's
      // end.
      while (startIndex < characteristics.Length)
      {
        string unit = null;
        foreach (string[] quantity in quantities) //findIndexOf not used since can be multiple matches as the second type optional.
        {
          int unitIndex = characteristics.IndexOf(quantity[1], startIndex);
          // Only the unit nearest the scan position is taken, so "2,5A 24V" gives "2,5 A" and "24 V".
          if (unitIndex >= 0 && unitIndex == characteristics.IndexOfAny(units, startIndex))
          {
            string value = characteristics.Substring(startIndex, unitIndex + 1 - startIndex);
            startIndex = unitIndex + 1;
            foreach (string prefix in prefixes)
            {
              if (value.IndexOf(prefix + quantity[1]) >= 0)
              {
                value = value.Replace(prefix + quantity[1], "");
                unit = prefix + quantity[1];
                break;
              }
            }
            this.setProperty(quantity[0], value.Trim() + " " + unit);
          }
        }
        // A round that matched no unit ends the scan; each matching round moves startIndex
        // forward.
        if (unit == null)
          break;
      }
    }
  }
}
