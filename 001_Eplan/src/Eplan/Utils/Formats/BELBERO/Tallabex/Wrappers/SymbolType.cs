using System.Linq;

namespace Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers
{
  class SymbolType
  {
    /// <summary>
    /// From old wi_param.h.
    /// </summary>
    /// 
    public static string Map(int symType)
    {
      switch (symType)
      {
        case 0:
          return "0";  // unknown: changed from -1 to 0.
        case 1:
          return "1";   // top
        case 2:
          return "2";   // left
        case 3:
          return "3";   // bottom
        case 4:
          return "4";   // right
        case 5:
          return "5";   // multiplane_top - Terminal Block (Reihenklemme)
        case 6:
          return "6";   // multiplane_left
        case 7:
          return "7";   // multiplane_normal
        default:
          break;
      }
      return "0";   // unknown rather than uninit.
    }
  }
}
