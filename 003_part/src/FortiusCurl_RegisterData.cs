/*
 * Wraps a 0x5C5C-byte native block of registration data that CFortiusCurl fills in GetMyself and
 * turns into form fields in RegisterFields. Each text property owns a 260-byte slot, read back up
 * to its first zero byte and written through SetText, which encodes and truncates; the four flags
 * are single bytes read as set when nonzero. The constructor allocates the block and has
 * Module.ConstructRegisterData set it up.
 */
using System.Runtime.InteropServices;
using System.Text;

public partial class FortiusCurl_RegisterData
{
	// 260-byte text slots from 0 on and the four flag bytes at 23640 to 23643.
	[StructLayout(LayoutKind.Sequential, Size = 0x5C5C)]
	public struct Unmanaged
	{
	}

	public unsafe FortiusCurl_RegisterData.Unmanaged* m_Unmanaged;

	public unsafe string firstname
	{
		get
		{
			return new string((sbyte*)this.m_Unmanaged);
		}
		set
		{
			this.SetText(0L, value);
		}
	}

	public unsafe string insertion
	{
		get
		{
			return new string((sbyte*)this.m_Unmanaged + 260L);
		}
		set
		{
			this.SetText(260L, value);
		}
	}

	public unsafe string lastname
	{
		get
		{
			return new string((sbyte*)this.m_Unmanaged + 520L);
		}
		set
		{
			this.SetText(520L, value);
		}
	}

	public unsafe string dataofbirth
	{
		get
		{
			return new string((sbyte*)this.m_Unmanaged + 780L);
		}
		set
		{
			this.SetText(780L, value);
		}
	}

	public unsafe string phone
	{
		get
		{
			return new string((sbyte*)this.m_Unmanaged + 1040L);
		}
		set
		{
			this.SetText(1040L, value);
		}
	}

	public unsafe string email
	{
		get
		{
			return new string((sbyte*)this.m_Unmanaged + 1300L);
		}
		set
		{
			this.SetText(1300L, value);
		}
	}

	public unsafe string postaladdress
	{
		get
		{
			return new string((sbyte*)this.m_Unmanaged + 1560L);
		}
		set
		{
			this.SetText(1560L, value);
		}
	}

	public unsafe string city
	{
		get
		{
			return new string((sbyte*)this.m_Unmanaged + 1820L);
		}
		set
		{
			this.SetText(1820L, value);
		}
	}

	public unsafe string stateregion
	{
		get
		{
			return new string((sbyte*)this.m_Unmanaged + 2080L);
		}
		set
		{
			this.SetText(2080L, value);
		}
	}

	public unsafe string country
	{
		get
		{
			return new string((sbyte*)this.m_Unmanaged + 2340L);
		}
		set
		{
			this.SetText(2340L, value);
		}
	}

	public unsafe string serialnumber
	{
		get
		{
			return new string((sbyte*)this.m_Unmanaged + 2600L);
		}
		set
		{
			this.SetText(2600L, value);
		}
	}

	public unsafe string extrainfo
	{
		get
		{
			return new string((sbyte*)this.m_Unmanaged + 3640L);
		}
		set
		{
			this.SetText(3640L, value);
		}
	}

	/// <summary>
	/// The slots are not in declaration order: serialnumber is at 2600, then firstregdate 2860,
	/// licensevaliduntil 3120, postalcode 3380 and extrainfo 3640, which ends at 3900; no property
	/// reads or writes bytes 3900 to 23639.
	/// </summary>
	public unsafe string firstregdate
	{
		get
		{
			return new string((sbyte*)this.m_Unmanaged + 2860L);
		}
		set
		{
			this.SetText(2860L, value);
		}
	}

	public unsafe string licensevaliduntil
	{
		get
		{
			return new string((sbyte*)this.m_Unmanaged + 3120L);
		}
		set
		{
			this.SetText(3120L, value);
		}
	}

	public unsafe bool lanallowed
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			// The four flags are single bytes at 23640 through 23643, inside the 0x5C5C-byte
			// (23636 + 8) native block.
			return *((byte*)this.m_Unmanaged + 23640L) != 0;
		}
		// Writing true stores 1 and false 0; the getter accepts any nonzero byte as true.
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			*(bool*)((byte*)this.m_Unmanaged + 23640L) = value;
		}
	}

	public unsafe bool leftrightallowed
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return *((byte*)this.m_Unmanaged + 23641L) != 0;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			*(bool*)((byte*)this.m_Unmanaged + 23641L) = value;
		}
	}

	public unsafe bool googleapp
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return *((byte*)this.m_Unmanaged + 23642L) != 0;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			*(bool*)((byte*)this.m_Unmanaged + 23642L) = value;
		}
	}

	public unsafe bool gender
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return *((byte*)this.m_Unmanaged + 23643L) != 0;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			*(bool*)((byte*)this.m_Unmanaged + 23643L) = value;
		}
	}

	public unsafe string postalcode
	{
		get
		{
			return new string((sbyte*)this.m_Unmanaged + 3380L);
		}
		set
		{
			this.SetText(3380L, value);
		}
	}

	private unsafe void SetText(long offset, string value)
	{
		// The text is kept in the default code page, cut to fit its 260-byte slot with the
		// terminator.
		byte[] text = Encoding.Default.GetBytes((value != null) ? value : "");
		// At most 259 bytes are copied so the zero still fits: a 300-byte encoding keeps its first
		// 259 and puts the zero at index 259, the slot's last byte; a null or empty value writes
		// only the zero.
		int length = (text.Length < 259) ? text.Length : 259;
		sbyte* slot = (sbyte*)this.m_Unmanaged + offset;
		for (int i = 0; i < length; i++)
		{
			slot[i] = (sbyte)text[i];
		}
		// The zero is always written, so a shorter value ends the string even over longer old
		// text: writing ab over abcdef leaves the bytes a, b, 0, and the getter returns ab.
		slot[length] = 0;
	}

	public unsafe FortiusCurl_RegisterData()
	{
		// A null allocation leaves the pointer null; otherwise the result of
		// Module.ConstructRegisterData is kept. Module.delete runs only if an exception leaves the
		// try before the flag is set.
		Unmanaged* ptr = (Unmanaged*)Module.@new(0x5C5C);
		Unmanaged* result;
		bool flag = false;
		try
		{
			Unmanaged* ptr2;
			if (ptr == null)
			{
				ptr2 = null;
			}
			else
			{
				ptr2 = Module.ConstructRegisterData(ptr);
				flag = true;
			}
			result = ptr2;
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				Module.delete(ptr);
			}
		}
		this.m_Unmanaged = result;
	}
}
