/*
 * Carries log lines from native code to managed listeners: WriteStd turns a null-terminated byte
 * string into a managed string and raises WriteToLog with the severity. Adding, removing and
 * raising are synchronized on the instance, so handlers run under that lock and a change of
 * subscribers waits for a raise in progress to end. The constructor makes the instance the one
 * GetInstance returns and allocates a one-byte native block.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

public delegate void _IFortiusDebugEvents_WriteToLogEventHandler(int i1, string i2);

public partial class CFortiusDebug
{
	// The native block is a one-byte placeholder.
	[StructLayout(LayoutKind.Sequential, Size = 1)]
	public struct Unmanaged
	{
	}

	private static CFortiusDebug m_Instance;

	public unsafe CFortiusDebug.Unmanaged* m_Unmanaged;

	private _IFortiusDebugEvents_WriteToLogEventHandler WriteToLogEvent;

	public static CFortiusDebug GetInstance()
	{
		return CFortiusDebug.m_Instance;
	}

	public unsafe void WriteStd(sbyte* String, int _Severity)
	{
		this.raise_WriteToLog(_Severity, new string(String));
	}

	public event _IFortiusDebugEvents_WriteToLogEventHandler WriteToLog
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			this.WriteToLogEvent = (_IFortiusDebugEvents_WriteToLogEventHandler)Delegate.Combine(this.WriteToLogEvent, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			this.WriteToLogEvent = (_IFortiusDebugEvents_WriteToLogEventHandler)Delegate.Remove(this.WriteToLogEvent, value);
		}
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	protected void raise_WriteToLog(int i1, string i2)
	{
		// Without subscribers the message is dropped; with several, each runs in the order it was
		// added.
		if (this.WriteToLogEvent != null)
		{
			this.WriteToLogEvent(i1, i2);
		}
	}

	public unsafe CFortiusDebug()
	{
		CFortiusDebug.m_Instance = this;
		Unmanaged* ptr = (Unmanaged*)Module.@new(1);
		Unmanaged* result;
		bool flag = false;
		try
		{
			result = ptr;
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

	static CFortiusDebug()
	{
		CFortiusDebug.m_Instance = null;
	}
}
