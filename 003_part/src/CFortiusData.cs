using System.Runtime.InteropServices;

public partial class CFortiusData
{
	// The block starts with its buffer (see Module.aar).
	[StructLayout(LayoutKind.Sequential, Size = 12)]
	public struct Unmanaged
	{
	}

	public unsafe CFortiusData.Unmanaged* m_Unmanaged;
}
