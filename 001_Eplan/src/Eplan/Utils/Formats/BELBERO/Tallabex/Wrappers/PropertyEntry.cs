/*
 * Pairs an exported property name with the data model property read for it.
 */
namespace Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers
{
  struct PropertyEntry
  {
    public string name;
    public Eplan.EplApi.DataModel.AnyPropertyId prop;

    public PropertyEntry(string name, Eplan.EplApi.DataModel.AnyPropertyId prop)
    {
      this.name = name;
      this.prop = prop;
    }
  }
}
