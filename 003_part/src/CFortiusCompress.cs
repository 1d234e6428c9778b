using System.Runtime.InteropServices;

public partial class CFortiusCompress
{
	// The native block is a one-byte placeholder (see Module.abk).
	[StructLayout(LayoutKind.Sequential, Size = 1)]
	public struct Unmanaged
	{
	}

	public unsafe CFortiusCompress.Unmanaged* m_Unmanaged;
}
