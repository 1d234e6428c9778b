namespace ralsavik
{
	namespace gui
	{
		/// <summary>
		/// A PushButton placed by its caller at a position that leaves a margin to the edge of
		/// the dialog it sits in.
		/// </summary>
		public class MarginButton : ralsavik.gui.PushButton
		{
			public MarginButton(int x, int y) : base(x, y)
			{
			}
		}
	}
}
