public partial class CFortiusCurl
{
	private static CFortiusCurl m_Instance;

	public unsafe CFortiusCurl.Unmanaged* m_Unmanaged;

	public static CFortiusCurl GetInstance()
	{
		// Returns null until m_Instance is assigned; nothing shown here assigns it.
		return CFortiusCurl.m_Instance;
	}

	static CFortiusCurl()
	{
		CFortiusCurl.m_Instance = null;
	}
}
