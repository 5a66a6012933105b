namespace Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers
{
	/// <summary>
	///  a place for holding the connection point and the terminal strip node together, as 
  ///  connection points in a terminal strip are child terminals of and equivalent to their parent terminal strip.
	/// </summary>
	internal class TerminalAndParent
	{
    public Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers.Terminal pTerminal;
    public Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers.Terminal pParent;

		public TerminalAndParent(Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers.Terminal pT, Eplan.Utils.Formats.BELBERO.Tallabex.Wrappers.Terminal pP)
		{
			pTerminal = pT;
			pParent = pP;
		}
	}
}
