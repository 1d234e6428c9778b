/*
 * Wraps one remote server's 0x50-byte native record and a managed list of player names. Numbers
 * and flags are read and written directly at fixed byte offsets; strings live in the record as
 * handles, written by SetText and read back by copying the handle's text through a temporary
 * buffer into a managed string. SetFromAnswer is the bulk writer, mapping each key of a protocol
 * answer to a property or a SetText offset, so those offsets must match the getters'. The
 * constructor allocates the record and has Module.ConstructRemoteServerData set it up.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

public partial class CFortiusRemoteServer
{
	// 0x50 bytes: string handles at 0, 8, 12, 20, 24, 28, 56, 60 and 64; the numbers and flags between
	// them, up to the catalyst type byte at 68.
	[StructLayout(LayoutKind.Sequential, Size = 0x50)]
	public struct Unmanaged
	{
	}

	/// <summary>
	/// The byte fields sit at 4, 16, 17, 32, 33 and 40 to 45, the port at 18, the countdown at 36,
	/// laps at 48 and the distance at 52, in the gaps between the string handles; moving one means
	/// changing its getter, setter and SetFromAnswer case together.
	/// </summary>
	public unsafe CFortiusRemoteServer.Unmanaged* m_Unmanaged;

	/// <summary>
	/// Player names in arrival order; AddPlayer appends without checking for duplicates.
	/// </summary>
	public ArrayList m_PlayerArray = new ArrayList();

	public void AddPlayer(string PlayerName)
	{
		this.m_PlayerArray.Add(PlayerName);
	}

	public unsafe string ServerName
	{
		get
		{
			uint num = *(uint*)this.m_Unmanaged;
			// The buffer is the length Module.SysStringLen reports for the handle plus 100, or 100
			// when the handle is 0; a reported length of 12 gives 112. The text is copied into a
			// managed string before the buffer is freed, and every other string getter repeats
			// this with its own offset.
			sbyte* ptr = (sbyte*)Module.AllocateBuffer(((num != 0) ? ((uint)Module.SysStringLen(num)) : 0U) + 100U);
			Module.ToChar(*(int*)this.m_Unmanaged, ptr);
			string result = new string(ptr);
			if (ptr != null)
			{
				Module.FreeBuffer((void*)ptr);
			}
			return result;
		}
	}

	public unsafe string Description
	{
		get
		{
			uint num = *(uint*)((IntPtr)this.m_Unmanaged + 8);
			sbyte* ptr = (sbyte*)Module.AllocateBuffer(((num != 0) ? ((uint)Module.SysStringLen(num)) : 0U) + 100U);
			Module.ToChar(*(int*)((IntPtr)this.m_Unmanaged + 8), ptr);
			string result = new string(ptr);
			if (ptr != null)
			{
				Module.FreeBuffer((void*)ptr);
			}
			return result;
		}
	}

	public unsafe string Version
	{
		get
		{
			uint num = *(uint*)((IntPtr)this.m_Unmanaged + 12);
			sbyte* ptr = (sbyte*)Module.AllocateBuffer(((num != 0) ? ((uint)Module.SysStringLen(num)) : 0U) + 100U);
			Module.ToChar(*(int*)((IntPtr)this.m_Unmanaged + 12), ptr);
			string result = new string(ptr);
			if (ptr != null)
			{
				Module.FreeBuffer((void*)ptr);
			}
			return result;
		}
	}

	/// <summary>
	/// MaxPlayers at 16 and CurPlayers at 17 are adjacent single bytes, so each holds 0 to 255.
	/// </summary>
	public unsafe byte MaxPlayers
	{
		get
		{
			return *(byte*)((IntPtr)this.m_Unmanaged + 16);
		}
		set
		{
			*(byte*)((IntPtr)this.m_Unmanaged + 16) = value;
		}
	}

	public unsafe ushort Port
	{
		get
		{
			return *(ushort*)((IntPtr)this.m_Unmanaged + 18);
		}
		// The setter goes through short, which keeps the same 16 bits: 40000 is stored as -25536
		// and the ushort getter reads 40000 again.
		set
		{
			*(short*)((IntPtr)this.m_Unmanaged + 18) = (short)value;
		}
	}

	public unsafe string MapFile
	{
		get
		{
			uint num = *(uint*)((IntPtr)this.m_Unmanaged + 24);
			sbyte* ptr = (sbyte*)Module.AllocateBuffer(((num != 0) ? ((uint)Module.SysStringLen(num)) : 0U) + 100U);
			Module.ToChar(*(int*)((IntPtr)this.m_Unmanaged + 24), ptr);
			string result = new string(ptr);
			if (ptr != null)
			{
				Module.FreeBuffer((void*)ptr);
			}
			return result;
		}
	}

	public unsafe string RouteFile
	{
		get
		{
			uint num = *(uint*)((IntPtr)this.m_Unmanaged + 28);
			sbyte* ptr = (sbyte*)Module.AllocateBuffer(((num != 0) ? ((uint)Module.SysStringLen(num)) : 0U) + 100U);
			Module.ToChar(*(int*)((IntPtr)this.m_Unmanaged + 28), ptr);
			string result = new string(ptr);
			if (ptr != null)
			{
				Module.FreeBuffer((void*)ptr);
			}
			return result;
		}
	}

	public unsafe bool GameType
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			// Any nonzero byte counts as true, so a byte written elsewhere as 2 still reads as
			// set; the setter stores 1 or 0.
			return *(byte*)((IntPtr)this.m_Unmanaged + 32) != 0;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			*(bool*)((IntPtr)this.m_Unmanaged + 32) = value;
		}
	}

	public unsafe bool Collision
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return *(byte*)((IntPtr)this.m_Unmanaged + 33) != 0;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			*(bool*)((IntPtr)this.m_Unmanaged + 33) = value;
		}
	}

	/// <summary>
	/// CFortiusClient.Update lowers it by the elapsed seconds and stops at 0: 1.5 with 2 seconds
	/// passed becomes 0, not -0.5.
	/// </summary>
	public unsafe float CountDown
	{
		get
		{
			return *(float*)((IntPtr)this.m_Unmanaged + 36);
		}
		set
		{
			*(float*)((IntPtr)this.m_Unmanaged + 36) = value;
		}
	}

	public unsafe byte CurPlayers
	{
		get
		{
			return *(byte*)((IntPtr)this.m_Unmanaged + 17);
		}
		set
		{
			*(byte*)((IntPtr)this.m_Unmanaged + 17) = value;
		}
	}

	public unsafe byte WindDirection
	{
		get
		{
			return *(byte*)((IntPtr)this.m_Unmanaged + 40);
		}
		set
		{
			*(byte*)((IntPtr)this.m_Unmanaged + 40) = value;
		}
	}

	public unsafe byte WindStrength
	{
		get
		{
			return *(byte*)((IntPtr)this.m_Unmanaged + 41);
		}
		set
		{
			*(byte*)((IntPtr)this.m_Unmanaged + 41) = value;
		}
	}

	public unsafe byte Weather
	{
		get
		{
			return *(byte*)((IntPtr)this.m_Unmanaged + 42);
		}
		set
		{
			*(byte*)((IntPtr)this.m_Unmanaged + 42) = value;
		}
	}

	public unsafe string Address
	{
		get
		{
			uint num = *(uint*)((IntPtr)this.m_Unmanaged + 20);
			sbyte* ptr = (sbyte*)Module.AllocateBuffer(((num != 0) ? ((uint)Module.SysStringLen(num)) : 0U) + 100U);
			Module.ToChar(*(int*)((IntPtr)this.m_Unmanaged + 20), ptr);
			string result = new string(ptr);
			if (ptr != null)
			{
				Module.FreeBuffer((void*)ptr);
			}
			return result;
		}
	}

	public unsafe byte GameMode
	{
		get
		{
			return *(byte*)((IntPtr)this.m_Unmanaged + 4);
		}
		set
		{
			*(byte*)((IntPtr)this.m_Unmanaged + 4) = value;
		}
	}

	public unsafe bool FinishQuit
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return *(byte*)((IntPtr)this.m_Unmanaged + 43) != 0;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			*(bool*)((IntPtr)this.m_Unmanaged + 43) = value;
		}
	}

	public unsafe bool EddyBrakeAllowed
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return *(byte*)((IntPtr)this.m_Unmanaged + 44) != 0;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			*(bool*)((IntPtr)this.m_Unmanaged + 44) = value;
		}
	}

	public unsafe bool MotorBrakeAllowed
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return *(byte*)((IntPtr)this.m_Unmanaged + 45) != 0;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			*(bool*)((IntPtr)this.m_Unmanaged + 45) = value;
		}
	}

	public unsafe float Distance
	{
		get
		{
			return *(float*)((IntPtr)this.m_Unmanaged + 52);
		}
		set
		{
			*(float*)((IntPtr)this.m_Unmanaged + 52) = value;
		}
	}

	public unsafe int Laps
	{
		get
		{
			return *(int*)((IntPtr)this.m_Unmanaged + 48);
		}
		set
		{
			*(int*)((IntPtr)this.m_Unmanaged + 48) = value;
		}
	}

	public unsafe string Password
	{
		get
		{
			uint num = *(uint*)((IntPtr)this.m_Unmanaged + 56);
			sbyte* ptr = (sbyte*)Module.AllocateBuffer(((num != 0) ? ((uint)Module.SysStringLen(num)) : 0U) + 100U);
			Module.ToChar(*(int*)((IntPtr)this.m_Unmanaged + 56), ptr);
			string result = new string(ptr);
			if (ptr != null)
			{
				Module.FreeBuffer((void*)ptr);
			}
			return result;
		}
	}

	public unsafe string RouteMD5
	{
		get
		{
			uint num = *(uint*)((IntPtr)this.m_Unmanaged + 60);
			sbyte* ptr = (sbyte*)Module.AllocateBuffer(((num != 0) ? ((uint)Module.SysStringLen(num)) : 0U) + 100U);
			Module.ToChar(*(int*)((IntPtr)this.m_Unmanaged + 60), ptr);
			string result = new string(ptr);
			if (ptr != null)
			{
				Module.FreeBuffer((void*)ptr);
			}
			return result;
		}
	}

	public unsafe string CourseName
	{
		get
		{
			uint num = *(uint*)((IntPtr)this.m_Unmanaged + 64);
			sbyte* ptr = (sbyte*)Module.AllocateBuffer(((num != 0) ? ((uint)Module.SysStringLen(num)) : 0U) + 100U);
			Module.ToChar(*(int*)((IntPtr)this.m_Unmanaged + 64), ptr);
			string result = new string(ptr);
			if (ptr != null)
			{
				Module.FreeBuffer((void*)ptr);
			}
			return result;
		}
	}

	public unsafe byte CatalystType
	{
		get
		{
			// The catalyst type at 68 is the last field used; bytes 69 to 79 of the record are not
			// touched by this class.
			return *(byte*)((IntPtr)this.m_Unmanaged + 68);
		}
		set
		{
			*(byte*)((IntPtr)this.m_Unmanaged + 68) = value;
		}
	}

	/// <summary>
	/// Takes the fields of a server from an answer of the protocol (FortiusNet): key=value lines,
	/// one player line a rider. Keys that are not there leave their fields as they are; the
	/// players are replaced when the answer names any.
	/// </summary>
	public void SetFromAnswer(string Answer)
	{
		// Set at the first player line, so the old list is cleared once and later player lines
		// append: player=A then player=B leaves A and B, while an answer with no player lines
		// keeps the old list.
		bool players = false;
		foreach (System.Collections.Generic.KeyValuePair<string, string> line in FortiusNet.ParseLines(Answer))
		{
			string v = line.Value;
			// Unknown keys match no case and are skipped; a key that comes twice keeps its last
			// value, and for a text field SetText frees the handle of the earlier one.
			switch (line.Key)
			{
				case "name": this.SetText(0, v); break;
				case "mode": this.GameMode = (byte)FortiusNet.ToInt(v); break;
				case "description": this.SetText(8, v); break;
				case "version": this.SetText(12, v); break;
				// The byte casts keep the low 8 bits in the default unchecked context, so
				// maxplayers=300 would store 44.
				case "maxplayers": this.MaxPlayers = (byte)FortiusNet.ToInt(v); break;
				case "curplayers": this.CurPlayers = (byte)FortiusNet.ToInt(v); break;
				case "port": this.Port = (ushort)FortiusNet.ToInt(v); break;
				case "address": this.SetText(20, v); break;
				case "mapfile": this.SetText(24, v); break;
				case "routefile": this.SetText(28, v); break;
				case "gametype": this.GameType = FortiusNet.ToInt(v) != 0; break;
				case "collision": this.Collision = FortiusNet.ToInt(v) != 0; break;
				// The countdown and distance are parsed as floats; every other number goes through
				// ToInt.
				case "countdown": this.CountDown = FortiusNet.ToFloat(v); break;
				case "winddirection": this.WindDirection = (byte)FortiusNet.ToInt(v); break;
				case "windstrength": this.WindStrength = (byte)FortiusNet.ToInt(v); break;
				case "weather": this.Weather = (byte)FortiusNet.ToInt(v); break;
				case "finishquit": this.FinishQuit = FortiusNet.ToInt(v) != 0; break;
				case "eddybrake": this.EddyBrakeAllowed = FortiusNet.ToInt(v) != 0; break;
				case "motorbrake": this.MotorBrakeAllowed = FortiusNet.ToInt(v) != 0; break;
				case "laps": this.Laps = FortiusNet.ToInt(v); break;
				case "distance": this.Distance = FortiusNet.ToFloat(v); break;
				case "password": this.SetText(56, v); break;
				case "routemd5": this.SetText(60, v); break;
				case "coursename": this.SetText(64, v); break;
				case "catalysttype": this.CatalystType = (byte)FortiusNet.ToInt(v); break;
				case "player":
					if (!players)
					{
						this.m_PlayerArray.Clear();
						players = true;
					}
					this.AddPlayer(v);
					break;
			}
		}
	}

	/// <summary>
	/// Stores a string field as a handle of Module's string table, freeing the one it held.
	/// </summary>
	internal unsafe void SetText(int offset, string value)
	{
		uint* field = (uint*)((byte*)this.m_Unmanaged + offset);
		// Zero stands for no handle, so only a nonzero one is released before being replaced.
		if (field[0] != 0)
		{
			Module.FreeString(field[0]);
		}
		// Null is stored as an empty string, so null and empty values end up stored the same way.
		field[0] = Module.AllocString((value != null) ? value : "");
	}

	public unsafe CFortiusRemoteServer()
	{
		// When the allocation yields null the record pointer stays null; otherwise the record
		// comes from Module.ConstructRemoteServerData. The flag is set on both paths, so
		// Module.delete runs only if an exception leaves the try before that.
		Unmanaged* ptr = (Unmanaged*)Module.@new(0x50);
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
				ptr2 = Module.ConstructRemoteServerData(ptr);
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
