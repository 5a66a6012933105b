using System;

namespace Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers
{
  /// <summary>
  /// Equivalence to a cabinet in proj struct model
  /// </summary>
  public class Location : Object
  {
    /// <summary>
    /// Locations attach themselves to their parent when built, so callers must not add them a
    /// second time.
    /// </summary>
    public Location(Object parent, string name) : base(parent, name, "wi.location")
    {
      if(parent != null)
      {
        parent.addObject(this);
      }
    }

    public Location(Object parent, string name, string type) : base(parent, name, type)
    {
      if (parent != null)
      {
        parent.addObject(this);
      }
    }
  }
}
