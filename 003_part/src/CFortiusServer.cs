using System.Runtime.InteropServices;

public partial class CFortiusServer
{
	// Byte 0 and 1 are flags, floats 1 and 2 timers, words 3 and 4 the server connections, byte 20 a flag (see Module.abd).
	[StructLayout(LayoutKind.Sequential, Size = 24)]
	public struct Unmanaged
	{
	}

	public unsafe CFortiusServer.Unmanaged* m_Unmanaged;
}
