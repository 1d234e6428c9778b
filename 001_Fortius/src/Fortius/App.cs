namespace Fortius
{
	/// <summary>
	/// Holds the one SpriteEngine through which all screens and controls draw. MenuApp sets it up
	/// for its device (SpriteEngine.Init) and for the window's size (UIScreen.SetNewRes).
	/// A class rather than a namespace, so that code in other namespaces that has "using Fortius;"
	/// reaches it as App.SEngine.
	/// </summary>
	public class App
	{
		public static SpriteEngine SEngine = new SpriteEngine();
	}
}
