/*
 * Root of the exported tree: it wraps the project, then walks the collector's nested device tables
 * and its cables. NextLevel handles one table level in three passes. Terminal strips go first,
 * sorted by key, then every other function, then nested tables, which recurse as new Location
 * children. ExportFunction maps a category to a wrapper type, attaches it to the parent and runs
 * its Export. A failure on one function or cable is logged and the walk continues.
 */
using System;
using System.Collections;
using Eplan.EplApi.DataModel;

namespace Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers
{
  public class Project : Location
  {
    /// <summary>
    /// The wi.project object has no parent; p8.prjFullName holds the project's link file path.
    /// </summary>
    public Project(Eplan.EplApi.DataModel.Project project) : base(null, project.ProjectName, "wi.project")
    {
      setProperty("p8.prjFullName", project.ProjectLinkFilePath);
    }

    public void Devices(DataCollector collection)
    {
      NextLevel(this, collection.devices);
    }

    /// <summary>
    /// devices maps string keys to either a Function or a nested Hashtable of the same shape; each
    /// nested table becomes a Location named by its key.
    /// </summary>
    public void NextLevel(Object parent, System.Collections.Hashtable devices)
    {

      // Export all rails first since that is how terminals are assigned labels in P8

      System.Collections.SortedList sortedDevs = new System.Collections.SortedList();

      // Strips are copied into a SortedList because Hashtable order is unspecified; their keys
      // must be mutually comparable.
      foreach (System.Collections.DictionaryEntry obj in devices)
      {
        Eplan.EplApi.DataModel.Function function = obj.Value as Eplan.EplApi.DataModel.Function;

        if (function == null || function.Category != Eplan.EplApi.DataModel.Function.Enums.Category.TERMINAL_STRIP)
          continue;
        //other types of function ignored in this iteration
        sortedDevs.Add(obj.Key, obj.Value);
      }
      
      // Sort the object so that rails are exported before terminals.

      foreach (System.Collections.DictionaryEntry obj in sortedDevs)
      {
        Eplan.EplApi.DataModel.Function function = obj.Value as Eplan.EplApi.DataModel.Function;

        // Each strip has its own try, so one failing strip does not stop the others.
        try
        {
          string name = Object.getProperty(function, Eplan.EplApi.DataModel.Properties.FunctionBase.FUNCTIONNAME, "");

          ExportFunction(parent, function, name);
        }
        catch (System.Exception e)
        {
          Log.Error("Export of TerminalStrip '{0}' failed: {1}.", function.Name, e);
        }
      }

      foreach (System.Collections.DictionaryEntry obj in devices)
      {
        object o = obj.Value;

        if (o is Eplan.EplApi.DataModel.Function)
        {
          Eplan.EplApi.DataModel.Function function = o as Eplan.EplApi.DataModel.Function;
          if (function.Category == Eplan.EplApi.DataModel.Function.Enums.Category.TERMINAL_STRIP)
            continue; //don't process these here. handled above

          string name = Object.getProperty(function, Eplan.EplApi.DataModel.Properties.FunctionBase.FUNCTIONNAME, "");

          // Loose terminals become plain Function wrappers typed wi.rail instead of Terminal
          // wrappers, so they get no wi.level or accessory list.
          if (function.Category == Eplan.EplApi.DataModel.Function.Enums.Category.TERMINAL)
          {
            try
            {
              Function ff = new Function(parent, function, name, "wi.rail");  // Force a rail.
              parent.addObject(ff);
              ff.Export(parent);
            }
            catch (System.Exception e)
            {
              Log.Error("Export of Terminal '{0}' failed: {1}.", function.Name, e);
            }
          }
          else
          {
            try
            {
              ExportFunction(parent, function, name);
            }
            catch (System.Exception e)
            {
              Log.Error("Export of device '{0}' failed: {1}.", function.Name, e);
            }
          }

          // members of the cabinet pulled on the next loop
          continue;
        }
      }

      Object newParent;

      // The third pass recurses after all functions of this level are out, so sub-locations follow
      // their parent's devices.
      foreach (System.Collections.DictionaryEntry obj in devices)
      {
        string id = (string)obj.Key;
        object o = obj.Value;

        if (o is System.Collections.Hashtable)
        {
          // The Location constructor attaches itself to parent, so no addObject is needed here.
          newParent = new Location(parent, id);
          NextLevel(newParent, (System.Collections.Hashtable)o);
        }
      }
    }

    /// <summary>
    /// The wrapper is added to parent before Export runs; TerminalStrip.Export also calls this to
    /// create each terminal under the strip.
    /// </summary>
    public static Function ExportFunction(Object parent, Eplan.EplApi.DataModel.Function function, string name)
    {
      Function wrapper = null;
      Eplan.EplApi.DataModel.Function.Enums.Category category = function.Category;

      switch (category)
      {
        case Eplan.EplApi.DataModel.Function.Enums.Category.TERMINAL:
          wrapper = new Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers.Terminal(parent, (Eplan.EplApi.DataModel.EObjects.Terminal) function, name);
          break;
        case Eplan.EplApi.DataModel.Function.Enums.Category.TERMINAL_STRIP:
          // Any parent that is not a Location reaches the strip as null.
          wrapper = new Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers.TerminalStrip(
                                 parent as Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers.Location, 
                                 (Eplan.EplApi.DataModel.EObjects.TerminalStrip) function,
                                 name);
          break;
        case Eplan.EplApi.DataModel.Function.Enums.Category.PLC_RELAY:
          wrapper = new Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers.Device(parent, function, name, "wi.plcRelais");
          break;
        case Eplan.EplApi.DataModel.Function.Enums.Category.AUTOMATION_DEVICE:
          wrapper = new Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers.Device(parent, function, name, "wi.automation");
          break;
        case Eplan.EplApi.DataModel.Function.Enums.Category.SWITCH:
        case Eplan.EplApi.DataModel.Function.Enums.Category.SAFETY_SWITCH:
        case Eplan.EplApi.DataModel.Function.Enums.Category.CIRCUIT_BREAKER:
        case Eplan.EplApi.DataModel.Function.Enums.Category.MOTOR_PROTECTION_SWITCH:
          wrapper = new Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers.Device(parent, function, name, "wi.safetySwitch");
          break;
        case Eplan.EplApi.DataModel.Function.Enums.Category.OVERVOLTAGE_PROTECTION:
        case Eplan.EplApi.DataModel.Function.Enums.Category.SURGE_ARRESTER:
          wrapper = new Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers.Device(parent, function, name, "wi.svp");
          break;
        case Eplan.EplApi.DataModel.Function.Enums.Category.POWER_SUPPLY:
        case Eplan.EplApi.DataModel.Function.Enums.Category.TRANSFORMER:
        case Eplan.EplApi.DataModel.Function.Enums.Category.VOLTAGE_SOURCE:
        case Eplan.EplApi.DataModel.Function.Enums.Category.CURRENT_SOURCE:
        case Eplan.EplApi.DataModel.Function.Enums.Category.BATTERY:
          wrapper = new Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers.Device(parent, function, name, "wi.powerSupply");
          break;
        case Eplan.EplApi.DataModel.Function.Enums.Category.MONITORING_DEVICE:
          wrapper = new Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers.Device(parent, function, name, "wi.blackbox");
          break;
        case Eplan.EplApi.DataModel.Function.Enums.Category.PLUG_DEVICE:
          wrapper = new Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers.Device(parent, function, name, "wi.socket");
          break;
      }

      // Unmapped categories get a generic type.function wrapper named from FUNCTIONNAME, ignoring
      // name, and the category is logged with its number.
      if (wrapper == null)
      {
        wrapper = new Function(parent, function);
        Log.Error("Function category not found: [{1}] {0}", category, (int) category);
      }

      parent.addObject(wrapper);
      wrapper.Export(parent);

      return wrapper;
    }

    /// <summary>
    /// Null or non-cable entries are logged and skipped. Every valid cable goes under the project
    /// object itself.
    /// </summary>
    public void Cables(DataCollector collection)
    {
      foreach (System.Collections.DictionaryEntry obj in collection.cables)
      {
        Eplan.EplApi.DataModel.EObjects.Cable cable = obj.Value as Eplan.EplApi.DataModel.EObjects.Cable;
        if (cable == null)
        {
          if (obj.Value == null)
            Log.Error("Collection of cables has null value.");
          else
            Log.Error("Collection of cables has object of invalid type: {0}", obj.Value.GetType().FullName);
          
          continue;
        }

        try
        {
          // The cable is added only after Export succeeds, so a cable whose export throws is left
          // out.
          Cable belberoCable = new Cable(this, cable);
          belberoCable.Export(this);
          addObject(belberoCable);  // Export it on this level and not on that of the device.
        }
        catch (System.Exception e)
        {
          Log.Error("Exporting cable {0} failed: {1}.", cable.Name, e);
        }
      }
    }
  }
}
