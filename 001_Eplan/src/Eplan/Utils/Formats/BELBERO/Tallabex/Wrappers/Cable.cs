/*
 * Exports a data model cable as a wi.eCable object. Its name comes from the FUNCTIONNAME property
 * rather than cable.Name, and location, type, length, conductor count and section go into wi.*
 * properties.
 */
using System;
using Eplan.EplApi.DataModel;

namespace Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers
{
  public class Cable : Function
  {
    /// The cable name and the cable specific properties are read from the data model cable.
    public Cable(Object parent, Eplan.EplApi.DataModel.EObjects.Cable cable) : base(parent, cable, cable.Name, "wi.eCable")
    {
      setName((string)getProperty(cable, Eplan.EplApi.DataModel.Properties.FunctionBase.FUNCTIONNAME));

      // To export another cable property, add an entry here; the loop copies each one from
      // cable.Properties under its wi name.
      PropertyEntry[] propertiesToExport = new PropertyEntry[] {
        new PropertyEntry("wi.location", Eplan.EplApi.DataModel.Properties.FunctionBase.LOCATION),
        new PropertyEntry("wi.type", Eplan.EplApi.DataModel.Properties.Cable.CABLETYPE),
        new PropertyEntry("wi.length", Eplan.EplApi.DataModel.Properties.Cable.CABLELENGTH),
        new PropertyEntry("wi.noConductors", Eplan.EplApi.DataModel.Properties.Cable.NUMBEROFCONDUCTORS),
        new PropertyEntry("wi.section", Eplan.EplApi.DataModel.Properties.Cable.CONDUCTORSECTION),
      };

      foreach (PropertyEntry entry in propertiesToExport)
      {
        setProperty(entry.name, cable.Properties, entry.prop);
      }
    }
  }
}
