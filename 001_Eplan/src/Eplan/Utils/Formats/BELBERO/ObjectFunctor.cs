namespace Eplan.Utils.Formats.BELBERO
{
	/// <summary>
	/// What is done to each object that actOnObjects visits.
	/// </summary>
	public abstract class ObjectFunctor
	{
		public abstract void doBusiness(Object obj);
	}
}
