using System.Runtime.InteropServices;

public partial class CFortiusPlayer_Name
{
	// The name, a null-terminated byte string, fills the native block.
	[StructLayout(LayoutKind.Sequential, Size = 260)]
	public struct Unmanaged
	{
	}

	public unsafe CFortiusPlayer_Name.Unmanaged* m_Unmanaged;

	public unsafe string Name
	{
		get
		{
			// Name is read as a null-terminated byte string starting at the first byte of the
			// native block.
			return new string((sbyte*)this.m_Unmanaged);
		}
	}
}
