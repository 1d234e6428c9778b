public partial class CFortiusPlayer_Name
{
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
