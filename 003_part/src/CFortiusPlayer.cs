using System.Runtime.InteropServices;

public partial class CFortiusPlayer
{
	// Word 0 is the player's name as a string (see Module.aaw).
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	public struct Unmanaged
	{
	}

	public unsafe CFortiusPlayer.Unmanaged* m_Unmanaged;
}
