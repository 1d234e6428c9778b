// Stand-in declarations of the native types that 003_part/src/Module.cs names: ATL, the C++ runtime (std),
// RakNet (BitStream, RakClientInterface, RakServerInterface, PlayerID), curl, the Win32 and C runtime
// structs, and the native D3DX types of Microsoft.DirectX. For the compile only: they carry no members and
// nothing here runs; the sizes are those of the 32-bit native layouts that Module's helpers address.
using System.Runtime.InteropServices;

namespace ATL
{
	[StructLayout(LayoutKind.Sequential, Size = 4)] public struct CAtlException { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] public struct an { }
	[StructLayout(LayoutKind.Sequential, Size = 44)] public struct _ATL_WIN_MODULE70 { }
	[StructLayout(LayoutKind.Sequential, Size = 24)] public struct CComCriticalSection { }
	[StructLayout(LayoutKind.Sequential, Size = 16)] public struct CAtlBaseModule { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] public struct CComBSTR { }
	[StructLayout(LayoutKind.Sequential, Size = 16)] public struct CComVariant { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] public struct CHandle { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] public struct CRegKey { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] public struct CAtlFile { }
	[StructLayout(LayoutKind.Sequential, Size = 28)] public struct CAtlFileMappingBase { }
	[StructLayout(LayoutKind.Sequential, Size = 132)] public struct cs { }
	[StructLayout(LayoutKind.Sequential, Size = 132)] public struct fr { }

	public struct CComTypeInfoHolder
	{
		[StructLayout(LayoutKind.Sequential, Size = 12)] public struct stringdispid { }
	}
}

namespace ATL._ATL_SAFE_ALLOCA_IMPL
{
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	public struct av
	{
		[StructLayout(LayoutKind.Sequential, Size = 8)] public struct CAtlSafeAllocBufferNode { }
	}
}

namespace std
{
	[StructLayout(LayoutKind.Sequential, Size = 4)] public struct _Lockit { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] public struct _String_base { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] public struct fi { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] public struct _Timevec { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] public struct locale { }
	[StructLayout(LayoutKind.Sequential, Size = 28)] public struct fj { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] public struct hu { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] public struct hl { }
}

namespace RakNet
{
	[StructLayout(LayoutKind.Sequential, Size = 273)] public struct BitStream { }
}

namespace Microsoft.DirectX.PrivateImplementationDetails
{
	[StructLayout(LayoutKind.Sequential, Size = 12)] public struct D3DXVECTOR3 { }
	[StructLayout(LayoutKind.Sequential, Size = 2)] public struct D3DXFLOAT16 { }
}

[StructLayout(LayoutKind.Sequential, Size = 4)] public struct RakClientInterface { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct RakServerInterface { }
[StructLayout(LayoutKind.Sequential, Size = 6)] public struct PlayerID { }
[StructLayout(LayoutKind.Sequential, Size = 148)] public struct _OSVERSIONINFOA { }
[StructLayout(LayoutKind.Sequential, Size = 16)] public struct _s__ThrowInfo { }
[StructLayout(LayoutKind.Sequential, Size = 24)] public struct _RTL_CRITICAL_SECTION { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct HINSTANCE__ { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct HKEY__ { }
[StructLayout(LayoutKind.Sequential, Size = 32)] public struct _iobuf { }
[StructLayout(LayoutKind.Sequential, Size = 8)] public struct curl_slist { }
[StructLayout(LayoutKind.Sequential, Size = 12)] public struct _SECURITY_ATTRIBUTES { }
[StructLayout(LayoutKind.Sequential, Size = 16)] public struct tagVARIANT { }
