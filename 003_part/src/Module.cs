internal partial class Module {
    /// <summary>
    /// agh takes no arguments and returns a RakClientInterface pointer. yk calls it twice and
    /// stores the two results as the first two 32-bit fields of a CFortiusClient block.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe RakClientInterface* agh();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void Sleep(uint milliseconds);

    /// <summary>
    /// RakSleep has the same shape as Sleep: one millisecond count and no result.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void RakSleep(uint milliseconds);

    /// <summary>
    /// free releases blocks from malloc or realloc. The ATL array, CComBSTR-free buffer,
    /// Fortius_Buffer and small-buffer helpers below all release their heap storage through it.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe void free(void* memory);

    /// <summary>
    /// Swaps a 32-bit value atomically and returns the previous one. InterlockedExchangePointer and
    /// aeg both store pointers through this int-sized exchange.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe int InterlockedExchange(int* target, int value);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern uint GetACP();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe int GetLocaleInfoA(uint locale, uint type, sbyte* data, int size);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern uint GetThreadLocale();

    /// <summary>
    /// Fills an OS version structure whose size field the caller has to set first. The shown code
    /// picks the platform with GetVersion instead.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe int GetVersionExA(_OSVERSIONINFOA* info);

    /// <summary>
    /// Raises a structured exception with the given code and flags. zc uses it for an out-of-range
    /// index, and zd passes both values straight through with no arguments.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe void RaiseException(uint code, uint flags, uint argumentCount, uint* arguments);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe void _CxxThrowException(void* exception, _s__ThrowInfo* info);

    /// <summary>
    /// yx wraps this call so that a structured exception raised during initialisation becomes an
    /// HRESULT instead of leaving the method.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe void InitializeCriticalSection(_RTL_CRITICAL_SECTION* section);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe void DeleteCriticalSection(_RTL_CRITICAL_SECTION* section);

    /// <summary>
    /// SysAllocString copies a zero-terminated wide string into a new BSTR. The copy stops at the
    /// first zero character.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe ushort* SysAllocString(ushort* text);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe void SysFreeString(ushort* text);

    /// <summary>
    /// Returns the BSTR's stored length in bytes rather than characters. The CComBSTR copy helpers
    /// pair it with SysAllocStringByteLen so that embedded zero characters survive the copy.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe uint SysStringByteLen(ushort* text);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe ushort* SysAllocStringByteLen(sbyte* text, uint length);

    /// <summary>
    /// agi takes a BitStream, a destination byte pointer, a bit count and a right-alignment flag,
    /// and returns a one-byte bool. zu calls it with 32 bits and true.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe bool agi(RakNet.BitStream* stream, byte* data, int bitCount, bool alignRight);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe sbyte* strcat(sbyte* destination, sbyte* source);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe int strcmp(sbyte* left, sbyte* right);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe sbyte* strlwr(sbyte* text);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe uint strlen(sbyte* text);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe HINSTANCE__* GetModuleHandleA(sbyte* moduleName);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe uint GetModuleFileNameA(HINSTANCE__* module, sbyte* fileName, uint size);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    [System.Runtime.InteropServices.DllImport("libc", EntryPoint = "malloc")]
    public static extern unsafe void* @new(uint size);

    /// <summary>
    /// Maps delete onto libc free. Every deleting destructor in this class (yj, zv, zy and the
    /// rest) releases its object through it when bit 0 of the flags is set.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    [System.Runtime.InteropServices.DllImport("libc", EntryPoint = "free")]
    public static extern unsafe void delete(void* memory);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe void agj(RakClientInterface* client);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe ushort* SysAllocStringLen(ushort* text, uint length);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe int MultiByteToWideChar(uint codePage, uint flags, sbyte* source, int sourceLength, ushort* destination, int destinationLength);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe int UnregisterClassA(sbyte* className, HINSTANCE__* instance);

    /// <summary>
    /// agk takes a BitStream pointer and returns nothing. No shown method calls it.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe void agk(RakNet.BitStream* stream);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern uint agl();

    /// <summary>
    /// One overload of agm takes a buffer, a length and a copy flag. The other overload takes only
    /// the stream. Both return the stream pointer.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe RakNet.BitStream* agm(RakNet.BitStream* stream, byte* data, uint length, bool copyData);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void agn();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe uint SysStringLen(ushort* text);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe void ago(void* memory);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe void* agp(uint size);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void agq();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void agr();

    /// <summary>
    /// curl_easy_init creates a libcurl easy handle. my_progress below has the parameter list
    /// libcurl expects for a progress callback.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe void* curl_easy_init();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern int curl_global_init(int flags);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe void* realloc(void* memory, uint size);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe uint fwrite(void* buffer, uint size, uint count, _iobuf* stream);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe _iobuf* fopen(sbyte* fileName, sbyte* mode);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe int fclose(_iobuf* stream);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe int curl_easy_perform(void* handle);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe void curl_easy_reset(void* handle);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe int InternetCanonicalizeUrlA(sbyte* url, sbyte* buffer, uint* length, uint flags);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe sbyte* strstr(sbyte* text, sbyte* search);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe curl_slist* curl_slist_append(curl_slist* list, sbyte* text);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void ags();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void agt();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe bool agu(PlayerID* left, PlayerID* right);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void agv();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void agw();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void agx();

    /// <summary>
    /// agy returns a RakServerInterface pointer. abd stores two of them in fields 3 and 4 of the
    /// server block.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe RakServerInterface* agy();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe void agz(RakServerInterface* server);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe void aha(RakNet.BitStream* stream, byte* data, int bitCount, bool alignRight);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe RakNet.BitStream* agm(RakNet.BitStream* stream);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void ahb();

    /// <summary>
    /// bzip2 buffer-to-buffer decompression. The destination length is passed by pointer so the
    /// library can report how many bytes it produced.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe int BZ2_bzBuffToBuffDecompress(sbyte* destination, uint* destinationLength, sbyte* source, uint sourceLength, int small, int verbosity);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe uint fread(void* buffer, uint size, uint count, _iobuf* stream);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern double ceil(double _X);

    /// <summary>
    /// The compression counterpart takes a block size, a verbosity level and a work factor in
    /// addition to the buffers.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe int BZ2_bzBuffToBuffCompress(sbyte* destination, uint* destinationLength, sbyte* source, uint sourceLength, int blockSize, int verbosity, int workFactor);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe int ftell(_iobuf* stream);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe int fseek(_iobuf* stream, int offset, int origin);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void ahc();

    /// <summary>
    /// ToChar and afv convert UTF-16 to multibyte text through this. A source length of -1 makes
    /// the conversion include the terminating zero.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe int WideCharToMultiByte(uint codePage, uint flags, ushort* source, int sourceLength, sbyte* destination, int destinationLength, sbyte* defaultChar, int* usedDefaultChar);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern short GetAsyncKeyState(int key);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern uint GetTickCount();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void ahd();

    /// <summary>
    /// malloc here backs Fortius_Buffer, acz, the safe-alloca node list (aew) and the ATL small
    /// buffers. Its blocks are released through free.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe void* malloc(uint size);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void ahe();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void ahf();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe int CreateDirectoryA(sbyte* path, _SECURITY_ATTRIBUTES* attributes);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe uint GetFileAttributesA(sbyte* fileName);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe void rewind(_iobuf* stream);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void ahg();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void ahh();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe void ahi(RakNet.BitStream* stream, int value);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe bool ahj(PlayerID* left, PlayerID* right);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe bool ahk(RakNet.BitStream* stream);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void ahl();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void ahm();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void ahn();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern int _resetstkoflw();

    /// <summary>
    /// adb and adc read the thread's last Win32 error through this and turn it into an HRESULT.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern uint GetLastError();

    /// <summary>
    /// VariantCopy clears the destination before copying. For that reason adh marks the destination
    /// empty before the call.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe int VariantCopy(tagVARIANT* destination, tagVARIANT* source);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe int CloseHandle(void* handle);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe void* memmove(void* destination, void* source, uint count);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe void aho(std._Lockit* lockit);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe std._Lockit* ahp(std._Lockit* lockit, int kind);

    /// <summary>
    /// aee maps a view of a duplicated mapping handle through this. The access and offset arguments
    /// come from the copied fields of the mapping object.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe void* MapViewOfFileEx(void* mapping, uint access, uint offsetHigh, uint offsetLow, uint size, void* baseAddress);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe void* GetCurrentProcess();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe int DuplicateHandle(void* sourceProcess, void* sourceHandle, void* targetProcess, void** targetHandle, uint access, int inherit, uint options);

    /// <summary>
    /// aeg reads only bit 31 of the result, and caches it after the first call.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern uint GetVersion();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe int lstrcmpiA(sbyte* left, sbyte* right);

    /// <summary>
    /// Returns the character count without the terminator. afv adds one to it so the converted
    /// buffer also holds the zero.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe int lstrlenW(ushort* text);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe ushort* wcscpy(ushort* destination, ushort* source);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe int lstrlenA(sbyte* text);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe sbyte* CharLowerA(sbyte* text);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe sbyte* CharUpperA(sbyte* text);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe int CompareStringA(uint locale, uint flags, sbyte* left, int leftLength, sbyte* right, int rightLength);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe void ahq(std._String_base* text);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe void __CxxUnregisterExceptionObject(void* storage, int rethrow);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe int __CxxRegisterExceptionObject(void* exceptionPointers, void* storage);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern int __CxxQueryExceptionSize();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe int __CxxDetectRethrow(void* exceptionPointers);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe int __CxxExceptionFilter(void* exceptionPointers, void* type, int adjectives, void* handler);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe uint GetEnvironmentVariableA(sbyte* name, sbyte* buffer, uint size);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe int GetStringTypeExA(uint locale, uint infoType, sbyte* source, int length, ushort* types);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe void ahr(std._String_base* text);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void ahs();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe int aht(void* destination, uint size, void* source);

    /// <summary>
    /// Deleting destructor for CFortiusClient. It frees self through delete only when bit 0 of
    /// flags is set, and returns self either way. This class has no separate cleanup step before
    /// the free.
    /// </summary>
    public static unsafe void* yj(CFortiusClient.Unmanaged* self, uint flags) {
        if ((((uint)(flags)) & 1) != 0) {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// Constructor for CFortiusClient. Fields 0 and 1 each receive their own agh result, byte 8 is
    /// set to 1, and the floats in slots 3 and 4 (bytes 12 to 19) start at 0. The layout assumes
    /// 4-byte pointers, because the pointers are stored as int.
    /// </summary>
    public static unsafe CFortiusClient.Unmanaged* yk(CFortiusClient.Unmanaged* self) {
        ((int*)(self))[0] = ((int)(Module.agh()));
        ((int*)(self))[1] = ((int)(Module.agh()));
        ((sbyte*)(self))[8] = 1;
        ((float*)(self))[3] = 0.0F;
        ((float*)(self))[4] = 0.0F;
        return self;
    }

    /// <summary>
    /// Destructor with an empty body, so the two stored agh pointers are not released here.
    /// </summary>
    public static unsafe void yl(CFortiusClient.Unmanaged* self) {
    }

    /// <summary>
    /// Stores the HRESULT as the exception object's only field and returns self, so callers can
    /// build the object in place.
    /// </summary>
    public static unsafe ATL.CAtlException* yn(ATL.CAtlException* self, int hr) {
        ((int*)(self))[0] = hr;
        return self;
    }

    /// <summary>
    /// Empty-array constructor: the data pointer in field 0, the count in field 1 and the allocated
    /// size in field 2 all start at 0.
    /// </summary>
    public static unsafe ATL.an* ys(ATL.an* self) {
        ((int*)(self))[0] = 0;
        ((int*)(self))[1] = 0;
        ((int*)(self))[2] = 0;
        return self;
    }

    /// <summary>
    /// Releases the array's buffer when field 0 is non-null and clears the pointer. Count and size
    /// are reset even when nothing was freed, so a second call is harmless.
    /// </summary>
    public static unsafe void yt(ATL.an* self) {
        uint data = ((uint)(((int*)(self))[0]));
        if (data != 0) {
            Module.free((void*)data);
            ((int*)(self))[0] = 0;
        }
        ((int*)(self))[1] = 0;
        ((int*)(self))[2] = 0;
    }

    /// <summary>
    /// Same steps as yt: free the buffer if present, then zero the pointer, the count and the size.
    /// </summary>
    public static unsafe void yu(ATL.an* self) {
        uint data = ((uint)(((int*)(self))[0]));
        if (data != 0) {
            Module.free((void*)data);
            ((int*)(self))[0] = 0;
        }
        ((int*)(self))[1] = 0;
        ((int*)(self))[2] = 0;
    }

    /// <summary>
    /// The list being cleared starts at int offset 8 (byte 32) inside the module structure. Only
    /// that embedded array's buffer is freed and its three fields zeroed.
    /// </summary>
    public static unsafe void yv(ATL._ATL_WIN_MODULE70* self) {
        ATL._ATL_WIN_MODULE70* list;
        list = ((ATL._ATL_WIN_MODULE70*)((int*)(self) + 8));
        uint data = ((uint)(((int*)(list))[0]));
        if (data != 0) {
            Module.free((void*)data);
            ((int*)(list))[0] = 0;
        }
        ((int*)(list))[1] = 0;
        ((int*)(list))[2] = 0;
    }

    /// <summary>
    /// Validates and initialises a window-module structure. A null pointer, or a first field that
    /// is not 0x2c (44), gives 0x80070057, the invalid-argument HRESULT. Otherwise field 7 is
    /// zeroed and the result of initialising the critical section at int offset 1 is returned.
    /// </summary>
    public static unsafe int yw(ATL._ATL_WIN_MODULE70* pWinModule) {
        if ((((int)(pWinModule))) == 0) {
            return unchecked((int)0x80070057);
        }
        if (((int*)(pWinModule))[0] != 0x2c) {
            return unchecked((int)0x80070057);
        }
        ((int*)(pWinModule))[7] = 0;
        return yx(((ATL.CComCriticalSection*)((int*)(pWinModule) + 1)));
    }

    /// <summary>
    /// Returns 0 on success. If InitializeCriticalSection raises a structured exception, code
    /// 0xC0000017 (no memory) becomes 0x8007000E (out of memory), and any other code becomes
    /// 0x80004005 (unspecified failure).
    /// </summary>
    public static unsafe int yx(ATL.CComCriticalSection* self) {
        int hRes = 0;
        try {
            Module.InitializeCriticalSection(((_RTL_CRITICAL_SECTION*)(self)));
        } catch {
            if (unchecked((int)0xC0000017) != System.Runtime.InteropServices.Marshal.GetExceptionCode()) {
                hRes = unchecked((int)0x80004005);
            } else {
                hRes = unchecked((int)0x8007000E);
            }
        }
        return hRes;
    }

    /// <summary>
    /// Returns field 1, the element count that zc uses as its upper bound.
    /// </summary>
    public static unsafe int zb(ATL.an* self) {
        return ((int*)(self))[1];
    }

    /// <summary>
    /// Elements are two bytes wide, so the address is base plus nIndex &lt;&lt; 1. For example,
    /// index 3 with base 0x1000 gives 0x1006. A negative index, or one equal to or above the count,
    /// raises 0xC000008C with flag 1 (non-continuable) instead of returning an address.
    /// </summary>
    public static unsafe ushort* zc(ATL.an* self, int nIndex) {
        if (((nIndex >= 0) && (nIndex < ((int*)(self))[1]))) {
            return ((ushort*)(((nIndex << 1) + ((int*)(self))[0])));
        }
        Module.RaiseException(0xC000008Cu, 1u, 0u, ((uint*)(null)));
        // Reached only if the raised exception returns control, in which case the caller gets
        // null.
        return null;
    }

    /// <summary>
    /// Raises the given code and flags with no exception arguments, passing an argument count of 0
    /// and a null array.
    /// </summary>
    public static unsafe void zd(uint dwExceptionCode, uint dwExceptionFlags) {
        Module.RaiseException(dwExceptionCode, dwExceptionFlags, 0u, ((uint*)(null)));
    }

    /// <summary>
    /// Counterpart of yx. It deletes the critical section and reports 0 unconditionally.
    /// </summary>
    public static unsafe int ze(ATL.CComCriticalSection* self) {
        Module.DeleteCriticalSection(((_RTL_CRITICAL_SECTION*)(self)));
        return 0;
    }

    /// <summary>
    /// Returns the instance handle stored in field 1 of the base module, the second 32-bit slot.
    /// </summary>
    public static unsafe HINSTANCE__* zf(ATL.CAtlBaseModule* self) {
        return ((HINSTANCE__*)(((int*)(self))[1]));
    }

    /// <summary>
    /// Copy-assignment from another CComBSTR. When both already hold the same pointer, nothing
    /// happens; this also covers self-assignment. Otherwise the current string is freed first, and
    /// the source is copied by byte length so embedded zeros are kept. If a non-null source yields
    /// a null copy, 0x8007000E is passed to ym.
    /// </summary>
    public static unsafe ATL.CComBSTR* zg(ATL.CComBSTR* self, ATL.CComBSTR* src) {
        if (((((int*)(self))[0]) != (((int*)(src))[0]))) {
            Module.SysFreeString(((ushort*)(((int*)(self))[0])));
            int copy;
            uint source = ((uint)(((int*)(src))[0]));
            // A null source gives a null copy with no allocation, and that path is not treated as
            // a failure.
            if ((source == 0)) {
                copy = 0;
            } else {
                copy = ((int)(Module.SysAllocStringByteLen(((sbyte*)(((int*)(src))[0])), Module.SysStringByteLen(((ushort*)(source))))));
            }
            ((int*)(self))[0] = copy;
            if ((((((int*)(src))[0]) != 0) && (copy == 0))) {
                ym(unchecked((int)0x8007000E));
            }
        }
        return ((ATL.CComBSTR*)(self));
    }

    /// <summary>
    /// Returns a newly allocated BSTR holding the same bytes as the held string, and leaves self
    /// unchanged. A null string gives null. The caller owns the result and must release it with
    /// SysFreeString.
    /// </summary>
    public static unsafe ushort* zh(ATL.CComBSTR* self) {
        uint text = ((uint)(((int*)(self))[0]));
        if ((text == 0)) {
            return ((ushort*)(0u));
        }
        return Module.SysAllocStringByteLen(((sbyte*)(((int*)(self))[0])), Module.SysStringByteLen(((ushort*)(text))));
    }

    /// <summary>
    /// True when no BSTR is held, that is, field 0 is null. An allocated string of length zero
    /// counts as non-empty.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public static unsafe bool zi(ATL.CComBSTR* self) {
        return (((((int*)(self))[0]) == 0));
    }

    /// <summary>
    /// Returns the held pointer without copying it or giving up ownership, so the result must not
    /// be freed by the caller.
    /// </summary>
    public static unsafe ushort* zj(ATL.CComBSTR* self) {
        return ((ushort*)(((int*)(self))[0]));
    }

    /// <summary>
    /// Hands the held BSTR to the caller and clears field 0, so the destructor zl will not free it
    /// afterwards.
    /// </summary>
    public static unsafe ushort* zk(ATL.CComBSTR* self) {
        int text = ((int*)(self))[0];
        ((int*)(self))[0] = 0;
        return ((ushort*)(text));
    }

    /// <summary>
    /// Assignment from a raw wide string. If pSrc is already the held pointer, nothing is done.
    /// Otherwise the old string is freed and pSrc is copied with SysAllocString, which stops at the
    /// first zero. A failed copy of a non-null source passes 0x8007000E to ym.
    /// </summary>
    public static unsafe ATL.CComBSTR* zg(ATL.CComBSTR* self, ushort* pSrc) {
        uint current = ((uint)(((int*)(self))[0]));
        if ((((int)(pSrc)) != ((int)(current)))) {
            Module.SysFreeString(((ushort*)(current)));
            if ((((int)(pSrc)) != 0)) {
                int copy = ((int)(Module.SysAllocString(pSrc)));
                ((int*)(self))[0] = copy;
                if ((copy == 0)) {
                    ym(unchecked((int)0x8007000E));
                }
            } else {
                ((int*)(self))[0] = 0;
            }
        }
        return ((ATL.CComBSTR*)(self));
    }

    /// <summary>
    /// Destructor: releases the held BSTR and does not clear field 0, so the object must not be
    /// used afterwards.
    /// </summary>
    public static unsafe void zl(ATL.CComBSTR* self) {
        Module.SysFreeString(((ushort*)(((int*)(self))[0])));
    }

    /// <summary>
    /// Constructor from a narrow string. A2WBSTR receives length -1, so the whole zero-terminated
    /// input is converted. A non-null input that yields null passes 0x8007000E to ym. A null input
    /// gives an empty object.
    /// </summary>
    public static unsafe ATL.CComBSTR* zm(ATL.CComBSTR* self, sbyte* pSrc) {
        if ((((int)(pSrc)) != 0)) {
            ushort* text = Module.A2WBSTR(pSrc, ((int)(-1)));
            ((int*)(self))[0] = ((int)(text));
            if ((((int)(text))) == 0) {
                ym(unchecked((int)0x8007000E));
            }
        } else {
            ((int*)(self))[0] = 0;
        }
        return ((ATL.CComBSTR*)(self));
    }

    /// <summary>
    /// Returns the constant 3. No other shown method reads it.
    /// </summary>
    public static uint zp() {
        return 3u;
    }

    /// <summary>
    /// Exchanges the pointer as a 32-bit int and converts the previous value back to a pointer.
    /// This holds only while pointers are 4 bytes wide.
    /// </summary>
    public static unsafe void* InterlockedExchangePointer(void** pp, void* pNew) {
        return ((void*)(Module.InterlockedExchange(((int*)(pp)), ((int)(pNew)))));
    }

    /// <summary>
    /// Constructor for the safe-alloca list: field 0, the head of the node chain built by aew,
    /// starts at null.
    /// </summary>
    public static unsafe ATL._ATL_SAFE_ALLOCA_IMPL.av* zr(ATL._ATL_SAFE_ALLOCA_IMPL.av* self) {
        ((int*)(self))[0] = 0;
        return self;
    }

    /// <summary>
    /// Frees p through free, so p must come from malloc or realloc.
    /// </summary>
    public static unsafe void zt(void* p) {
        Module.free(p);
    }

    /// <summary>
    /// Reads a 32-bit unsigned value into var by passing its address to agi with 32 bits and right
    /// alignment. agi's bool is returned unchanged.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public static unsafe bool zu(RakNet.BitStream* self, uint* var) {
        return (Module.agi(self, ((byte*)(((uint*)(var)))), ((int)(32)), true));
    }

    /// <summary>
    /// Deleting destructor for CFortiusPlayer_Name. It only frees when bit 0 of flags is set and
    /// returns self in both cases.
    /// </summary>
    public static unsafe void* zv(CFortiusPlayer_Name.Unmanaged* self, uint flags) {
        if ((((uint)(flags)) & 1) != 0) {
            delete(self);
        }
        return self;
    }

    public static unsafe void zx(CFortiusPlayer_Name.Unmanaged* self) {
    }

    /// <summary>
    /// Deleting destructor for CFortiusRemoteServer. It runs aaa on self first, so cleanup happens
    /// even when flags asks only for destruction. Memory is released only when bit 0 is set.
    /// </summary>
    public static unsafe void* zy(CFortiusRemoteServer.Unmanaged* self, uint flags) {
        aaa(self);
        if ((((uint)(flags)) & 1) != 0) {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// Length in characters from SysStringLen. A null string reports 0, the same as an allocated
    /// empty string, so the result cannot distinguish the two.
    /// </summary>
    public static unsafe uint aac(ATL.CComBSTR* self) {
        uint text = ((uint)(((int*)(self))[0]));
        int length;
        if ((text == 0)) {
            length = 0;
        } else {
            length = ((int)(Module.SysStringLen(((ushort*)(text)))));
        }
        return ((uint)(length));
    }

    /// <summary>
    /// Assignment from a narrow string. Unlike the wide overload, it frees the old string before
    /// any check, so assigning from the object's own text is not specially handled. A null result
    /// counts as out of memory only when pSrc was non-null.
    /// </summary>
    public static unsafe ATL.CComBSTR* zg(ATL.CComBSTR* self, sbyte* pSrc) {
        Module.SysFreeString(((ushort*)(((int*)(self))[0])));
        ushort* text = Module.A2WBSTR(pSrc, ((int)(-1)));
        ((int*)(self))[0] = ((int)(text));
        if ((((int)(text))) == 0) {
            if ((((int)(pSrc)) != 0)) {
                ym(unchecked((int)0x8007000E));
            }
        }
        return ((ATL.CComBSTR*)(self));
    }

    /// <summary>
    /// Default constructor: the object starts with no BSTR.
    /// </summary>
    public static unsafe ATL.CComBSTR* zm(ATL.CComBSTR* self) {
        ((int*)(self))[0] = 0;
        return ((ATL.CComBSTR*)(self));
    }

    /// <summary>
    /// Deleting destructor for CFortiusDebug. No cleanup runs before the optional free.
    /// </summary>
    public static unsafe void* aad(CFortiusDebug.Unmanaged* self, uint flags) {
        if ((((uint)(flags)) & 1) != 0) {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// CFortiusDebug has no fields to set, so its constructor only returns self.
    /// </summary>
    public static unsafe CFortiusDebug.Unmanaged* aae(CFortiusDebug.Unmanaged* self) {
        return self;
    }

    public static unsafe void aaf(CFortiusDebug.Unmanaged* self) {
    }

    /// <summary>
    /// Deleting destructor for CFortiusCurl. It frees self only when bit 0 of flags is set.
    /// </summary>
    public static unsafe void* aah(CFortiusCurl.Unmanaged* self, uint flags) {
        if ((((uint)(flags)) & 1) != 0) {
            delete(self);
        }
        return self;
    }

    public static unsafe void aaj(CFortiusCurl.Unmanaged* self) {
    }

    /// <summary>
    /// Progress callback with the parameter list used by libcurl. It ignores clientp and the upload
    /// figures. It writes the download percentage as a double at byte offset 8 of the CFortiusCurl
    /// singleton's unmanaged block. For example, 50 of 200 bytes stores 25.0. A dltotal of 0 makes
    /// the division give NaN or infinity instead of failing. Returning 0 lets the transfer go on.
    /// </summary>
    public static unsafe int my_progress(void* clientp, double dltotal, double dlnow, double ultotal, double ulnow) {
        ((double*)((int*)(CFortiusCurl.GetInstance().m_Unmanaged) + 2))[0] = ((double)(((((double)(dlnow)) / ((double)(dltotal))) * ((double)(100)))));
        return (0);
    }

    /// <summary>
    /// Deleting destructor for FortiusCurl_RegisterData. No cleanup runs before the optional free.
    /// </summary>
    public static unsafe void* aal(FortiusCurl_RegisterData.Unmanaged* self, uint flags) {
        if ((((uint)(flags)) & 1) != 0) {
            delete(self);
        }
        return self;
    }

    public static unsafe void aan(FortiusCurl_RegisterData.Unmanaged* self) {
    }

    /// <summary>
    /// Deleting destructor for CFortiusData. It calls aar before the optional free, so that step
    /// runs on every call.
    /// </summary>
    public static unsafe void* aap(CFortiusData.Unmanaged* self, uint flags) {
        aar(self);
        if ((((uint)(flags)) & 1) != 0) {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// Copies a PlayerID field by field: a 32-bit value at offset 0 and a 16-bit value at byte
    /// offset 4, six bytes in all. Bytes beyond those six are not touched.
    /// </summary>
    public static unsafe PlayerID* aat(PlayerID* self, PlayerID* input) {
        ((int*)(self))[0] = ((int*)(input))[0];
        ((ushort*)((int*)(self) + 1))[0] = ((ushort*)((int*)(input) + 1))[0];
        return self;
    }

    /// <summary>
    /// Deleting destructor for CFortiusPlayer. It runs aaw first, which releases the player's BSTR,
    /// and then optionally frees the object.
    /// </summary>
    public static unsafe void* aau(CFortiusPlayer.Unmanaged* self, uint flags) {
        aaw(self);
        if ((((uint)(flags)) & 1) != 0) {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// Releases the BSTR held in field 0 without clearing the field.
    /// </summary>
    public static unsafe void aaw(CFortiusPlayer.Unmanaged* self) {
        Module.SysFreeString(((ushort*)(((int*)(self))[0])));
    }

    /// <summary>
    /// Returns the vector's address as a float pointer, so x, y and z can be indexed as elements 0
    /// to 2.
    /// </summary>
    public static unsafe float* aay(Microsoft.DirectX.PrivateImplementationDetails.D3DXVECTOR3* self) {
        return ((float*)(((float*)(self))));
    }

    /// <summary>
    /// Returns the same address typed as the vector itself.
    /// </summary>
    public static unsafe Microsoft.DirectX.PrivateImplementationDetails.D3DXVECTOR3* aaz(Microsoft.DirectX.PrivateImplementationDetails.D3DXVECTOR3* self) {
        return ((Microsoft.DirectX.PrivateImplementationDetails.D3DXVECTOR3*)(((float*)(self))));
    }

    /// <summary>
    /// Deleting destructor for CFortiusServer. No destructor body runs, and the memory is released
    /// only when bit 0 of flags is set.
    /// </summary>
    public static unsafe void* abc(CFortiusServer.Unmanaged* self, uint flags) {
        if ((((uint)(flags)) & 1) != 0) {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// Constructor for CFortiusServer. Byte 0 is cleared, floats 1 and 2 are zeroed, and byte 1 is
    /// then set to 1. This order matters because byte 1 lies inside the int at offset 0. Fields 3
    /// and 4 each receive an agy result, the CFortiusReceive singleton's first byte is set to 1,
    /// and byte 20 is cleared.
    /// </summary>
    public static unsafe CFortiusServer.Unmanaged* abd(CFortiusServer.Unmanaged* self) {
        ((sbyte*)(self))[0] = 0;
        ((float*)(self))[1] = 0.0F;
        ((float*)(self))[2] = 0.0F;
        ((sbyte*)(self))[1] = 1;
        ((int*)(self))[3] = ((int)(Module.agy()));
        ((int*)(self))[4] = ((int)(Module.agy()));
        ((sbyte*)(CFortiusReceive.GetInstance().m_Unmanaged))[0] = 1;
        ((sbyte*)(self))[20] = 0;
        return self;
    }

    /// <summary>
    /// Destructor with an empty body, so the agy pointers in fields 3 and 4 are not released here.
    /// </summary>
    public static unsafe void abe(CFortiusServer.Unmanaged* self) {
    }

    /// <summary>
    /// Deleting destructor for CFortiusCompress, with the same bit 0 test as the other deleting
    /// destructors.
    /// </summary>
    public static unsafe void* abj(CFortiusCompress.Unmanaged* self, uint flags) {
        if ((((uint)(flags)) & 1) != 0) {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// CFortiusCompress has no fields to set, so its constructor only returns self.
    /// </summary>
    public static unsafe CFortiusCompress.Unmanaged* abk(CFortiusCompress.Unmanaged* self) {
        return self;
    }

    public static unsafe void abl(CFortiusCompress.Unmanaged* self) {
    }

    /// <summary>
    /// Rounds up by widening to double, calling ceil and narrowing back. For example, 2.1f gives
    /// 3.0f and -2.5f gives -2.0f.
    /// </summary>
    public static float abn(float _X) {
        return ((float)(Module.ceil(((double)(_X)))));
    }

    /// <summary>
    /// Same computation as abn under the C library name.
    /// </summary>
    public static float ceilf(float _X) {
        return ((float)(Module.ceil(((double)(_X)))));
    }

    /// <summary>
    /// Narrows UTF-16 to bytes by keeping only the low byte of each unit, so any character above
    /// 0xFF loses its high byte. Copying stops at the first zero unit, and no terminating zero is
    /// written to Dest. An empty Source leaves Dest untouched.
    /// </summary>
    public static unsafe void wtoc(sbyte* Dest, ushort* Source) {
        int i = 0;
        ushort character;
        ushort first = ((ushort*)(Source))[0];
        if (first != 0) {
            character = first;
            do {
                ((sbyte*)(i + Dest))[0] = ((sbyte)(character));
                i = i + 1;
                character = Source[i];
            } while (character != 0);
        }
    }

    /// <summary>
    /// Widens bytes to UTF-16 one at a time until the first zero byte, and writes no terminator.
    /// Because the source is signed, bytes 0x80 and above are sign-extended: 0xE9 becomes 0xFFE9,
    /// not 0x00E9.
    /// </summary>
    public static unsafe void ctow(ushort* Dest, sbyte* Source) {
        ushort* destination;
        sbyte* source;
        sbyte character, next;
        sbyte first = ((sbyte*)(Source))[0];
        if (first != 0) {
            character = first;
            source = Source;
            destination = Dest;
            do {
                destination[0] = ((ushort)(character));
                destination = destination + 1;
                source = source + 1;
                next = source[0];
                character = next;
            } while (next != 0);
        }
    }

    /// <summary>
    /// Converts with code page 0, the system ANSI page. Length -1 includes the terminator. The
    /// output is limited to 260 bytes, so To must hold at least that much, and a longer result
    /// fails the call, whose return value is discarded.
    /// </summary>
    public static unsafe void ToChar(ushort* Source, sbyte* To) {
        Module.WideCharToMultiByte(0, 0, Source, (int)(-1), To, 260, (sbyte*)(null), (int*)(null));
    }

    /// <summary>
    /// Buffer constructor: fields 0 and 1 start at 0, and field 2 holds a malloc(0) block. That
    /// block may or may not be null, but abq can free it either way.
    /// </summary>
    public static unsafe Fortius_Buffer* abp(Fortius_Buffer* self) {
        ((int*)(self))[0] = 0;
        ((int*)(self))[1] = 0;
        ((int*)(self))[2] = ((int)(Module.malloc(0u)));
        return self;
    }

    /// <summary>
    /// Releases the data block in field 2 and does not reset the other fields.
    /// </summary>
    public static unsafe void abq(Fortius_Buffer* self) {
        Module.free(((void*)(((int*)(self))[2])));
    }

    /// <summary>
    /// Returns the data pointer stored in field 2 without transferring ownership.
    /// </summary>
    public static unsafe void* abw(Fortius_Buffer* self) {
        return ((void*)(((int*)(self))[2]));
    }

    /// <summary>
    /// Deleting destructor for FortiusHash. acb runs first and releases both global blocks; self is
    /// then freed only when bit 0 of flags is set.
    /// </summary>
    public static unsafe void* abz(FortiusHash.Unmanaged* self, uint flags) {
        acb(self);
        if ((((uint)(flags)) & 1) != 0) {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// Zeros the two pointer fields (0 and 1), the flag byte at 8, and ints 3 to 5. acb can then
    /// free fields 0 and 1 even when nothing was ever allocated.
    /// </summary>
    public static unsafe FortiusHash.Unmanaged* aca(FortiusHash.Unmanaged* self) {
        ((sbyte*)(self))[8] = 0;
        ((int*)(self))[0] = 0;
        ((int*)(self))[1] = 0;
        ((int*)(self))[3] = 0;
        ((int*)(self))[4] = 0;
        ((int*)(self))[5] = 0;
        return self;
    }

    /// <summary>
    /// Releases the blocks in fields 0 and 1 with FreeHGlobal, so both must come from AllocHGlobal
    /// or be zero. Neither field is cleared, so calling this twice would free the same blocks
    /// again.
    /// </summary>
    public static unsafe void acb(FortiusHash.Unmanaged* self) {
        System.IntPtr first = new System.IntPtr();
        first = new System.IntPtr(((int*)(self))[0]);
        System.Runtime.InteropServices.Marshal.FreeHGlobal(first);
        System.IntPtr second;
        second = new System.IntPtr(((int*)(self))[1]);
        System.Runtime.InteropServices.Marshal.FreeHGlobal(second);
    }

    /// <summary>
    /// Rotates value left by bits. For example, 0x80000001 rotated by 1 gives 0x00000003. A bits
    /// value of 0 turns the right shift into 32, which C# masks to 0, so the result is value
    /// itself.
    /// </summary>
    public static unsafe uint RotateLeft(CMD5Checksum* self, uint value, int bits) {
        return ((uint)((((uint)(value >> ((int)(32 - bits))))) | ((uint)((value << bits)))));
    }

    /// <summary>
    /// MD5 round-one step. It adds F(B,C,D) = (B and C) or (not B and D), the message word X and
    /// the constant T to A, rotates the sum left by S with the same inline rotate as RotateLeft,
    /// and adds B. The result is written back through A.
    /// </summary>
    public static unsafe void FF(CMD5Checksum* self, uint* A, uint B, uint C, uint D, uint X, uint S, uint T) {
        A[0] = A[0] + (((~B) & D) | (B & C)) + X + T;
        uint value = A[0];
        A[0] = ((value >> ((int)(32 - S))) | (value << ((int)(S)))) + B;
    }

    /// <summary>
    /// MD5 round-two step with G(B,C,D) = (B and D) or (C and not D). The add, rotate and add-B
    /// sequence is the same as in FF.
    /// </summary>
    public static unsafe void GG(CMD5Checksum* self, uint* A, uint B, uint C, uint D, uint X, uint S, uint T) {
        A[0] = A[0] + (((~D) & C) | (B & D)) + X + T;
        uint value = A[0];
        A[0] = ((value >> ((int)(32 - S))) | (value << ((int)(S)))) + B;
    }

    /// <summary>
    /// MD5 round-three step with H = B xor C xor D. The add, rotate and add-B sequence is the same
    /// as in FF.
    /// </summary>
    public static unsafe void HH(CMD5Checksum* self, uint* A, uint B, uint C, uint D, uint X, uint S, uint T) {
        A[0] = A[0] + ((B ^ C ^ D) + X + T);
        uint value = A[0];
        A[0] = ((value >> ((int)(32 - S))) | (value << ((int)(S)))) + B;
    }

    /// <summary>
    /// MD5 round-four step with I = C xor (B or not D). The add, rotate and add-B sequence is the
    /// same as in FF.
    /// </summary>
    public static unsafe void II(CMD5Checksum* self, uint* A, uint B, uint C, uint D, uint X, uint S, uint T) {
        A[0] = A[0] + ((((~D) | B) ^ C) + X + T);
        uint value = A[0];
        A[0] = ((value >> ((int)(32 - S))) | (value << ((int)(S)))) + B;
    }

    /// <summary>
    /// Packs bytes into little-endian 32-bit words. For example, bytes 01 02 03 04 become
    /// 0x04030201. The word count is ((nLength - 1) &gt;&gt; 2) + 1, so 8 bytes give 2 words and 5
    /// bytes give 2 words. Those 5 bytes are still read in groups of four, so Input must have
    /// readable bytes up to a multiple of four.
    /// </summary>
    public static unsafe void ByteToDWord(CMD5Checksum* self, uint* Output, byte* Input, uint nLength) {
        if ((0u < nLength)) {
            byte* input;
            uint count;
            uint* output = Output;
            count = ((nLength - 1u) >> 2) + 1u;
            // The cursor starts two bytes in, so offsets -2 through 1 cover one four-byte group.
            // It then advances four bytes per word.
            input = (byte*)((byte*)(Input) + 2);
            do {
                output[0] = ((uint)((((((input[1] << 8) | input[0]) << 8) | input[-1]) << 8) | input[-2]));
                output = ((uint*)((int*)(output) + 1));
                input = (byte*)((int*)(input) + 1);
                count = count - 1u;
            } while ((count > 0u));
        }
    }

    /// <summary>
    /// Inverse of ByteToDWord. Each word is split into four bytes, lowest first, so 0x04030201
    /// becomes 01 02 03 04. It writes ((nLength - 1) &gt;&gt; 2) + 1 full groups, so Output must
    /// have room up to a multiple of four bytes.
    /// </summary>
    public static unsafe void DWordToByte(CMD5Checksum* self, byte* Output, uint* Input, uint nLength) {
        if ((0u < nLength)) {
            byte* input;
            byte* output = (byte*)((byte*)(Output) + 1);
            input = (byte*)((byte*)(Input) + 2);
            uint count = ((nLength - 1u) >> 2) + 1u;
            do {
                ((byte*)(output - 1))[0] = input[-2];
                output[0] = input[-1];
                output[1] = input[0];
                output[2] = input[1];
                input = input + 4;
                output = output + 4;
                count = count - 1u;
            } while ((count > 0u));
        }
    }

    /// <summary>
    /// Deleting destructor for CFortiusReceive, using the same flag test as the other deleting
    /// destructors.
    /// </summary>
    public static unsafe void* acr(CFortiusReceive.Unmanaged* self, uint flags) {
        if ((((uint)(flags)) & 1) != 0) {
            delete(self);
        }
        return self;
    }

    public static unsafe void act(CFortiusReceive.Unmanaged* self) {
    }

    /// <summary>
    /// Returns the pointer stored in field 3 of the BitStream as a byte pointer.
    /// </summary>
    public static unsafe byte* acv(RakNet.BitStream* self) {
        return ((byte*)(((int*)(self))[3]));
    }

    /// <summary>
    /// Converts the bit count in field 0 to whole bytes, rounding up. For example, 9 bits gives (9
    /// + 7) &gt;&gt; 3 = 2 bytes, and 0 bits gives 0.
    /// </summary>
    public static unsafe int acw(RakNet.BitStream* self) {
        return ((int)(((int*)(self))[0] + 7 >> 3));
    }

    /// <summary>
    /// Plain malloc wrapper. The block must be released with free.
    /// </summary>
    public static unsafe void* acz(uint nBytes) {
        return ((void*)(Module.malloc(nBytes)));
    }

    /// <summary>
    /// Turns the last Win32 error into an HRESULT and passes it to ym. For example, error 5 becomes
    /// 0x80070005. Values that are zero or negative when read as int are already in HRESULT form,
    /// so they pass through unchanged; a last error of 0 reaches ym as 0.
    /// </summary>
    public static void adb() {
        uint error = Module.GetLastError();
        uint result;
        if ((((int)(error)) <= 0)) {
            result = error;
        } else {
            result = ((error & 0xFFFFu) | 0x80070000u);
        }
        ym(((int)(result)));
    }

    /// <summary>
    /// Same conversion as adb, but the HRESULT is returned instead of handed to ym, so callers such
    /// as aee can clean up first.
    /// </summary>
    public static int adc() {
        uint error = Module.GetLastError();
        uint result;
        if ((((int)(error)) <= 0)) {
            result = error;
        } else {
            result = ((error & 0xFFFFu) | 0x80070000u);
        }
        return ((int)(result));
    }

    /// <summary>
    /// Copy constructor from another CComBSTR. Field 0 is written without freeing anything, because
    /// it has no previous value. A null source gives an empty object. A failed copy of a non-null
    /// source passes 0x8007000E to ym.
    /// </summary>
    public static unsafe ATL.CComBSTR* zm(ATL.CComBSTR* self, ATL.CComBSTR* src) {
        int copy;
        uint source = ((uint)(((int*)(src))[0]));
        if ((source == 0)) {
            copy = 0;
        } else {
            copy = ((int)(Module.SysAllocStringByteLen(((sbyte*)(((int*)(src))[0])), Module.SysStringByteLen(((ushort*)(source))))));
        }
        ((int*)(self))[0] = copy;
        if ((((((int*)(src))[0]) != 0) && (copy == 0))) {
            ym(unchecked((int)0x8007000E));
        }
        return ((ATL.CComBSTR*)(self));
    }

    /// <summary>
    /// Copy constructor for a variant. The type tag is set to 0 first so that VariantCopy, which
    /// clears the destination, sees an empty value instead of random memory. On failure the tag
    /// becomes 10 (VT_ERROR) and the HRESULT is stored at byte offset 8.
    /// </summary>
    public static unsafe ATL.CComVariant* adh(ATL.CComVariant* self, ATL.CComVariant* varSrc) {
        ((short*)(self))[0] = 0;
        int result = ((int)(Module.VariantCopy(((tagVARIANT*)(self)), ((tagVARIANT*)(varSrc)))));
        if ((result < 0)) {
            ((short*)(self))[0] = 10;
            ((int*)(self))[2] = result;
        }
        return self;
    }

    /// <summary>
    /// Copies pSrc into self and returns VariantCopy's HRESULT, changing nothing further on
    /// failure.
    /// </summary>
    public static unsafe int adi(ATL.CComVariant* self, tagVARIANT* pSrc) {
        return (Module.VariantCopy(((tagVARIANT*)(self)), pSrc));
    }

    /// <summary>
    /// Like adi, but a failure is recorded in the variant as type 10 with the HRESULT at byte
    /// offset 8, and nothing is returned.
    /// </summary>
    public static unsafe void adj(ATL.CComVariant* self, tagVARIANT* pSrc) {
        int result = ((int)(Module.VariantCopy(((tagVARIANT*)(self)), pSrc)));
        if ((result < 0)) {
            ((short*)(self))[0] = 10;
            ((int*)(self))[2] = result;
        }
    }

    /// <summary>
    /// Move constructor: self takes the source's handle and the source is left at 0, so only one of
    /// the two will close it.
    /// </summary>
    public static unsafe ATL.CHandle* adk(ATL.CHandle* self, ATL.CHandle* source) {
        ((int*)(self))[0] = 0;
        void* handle = ((void*)(((int*)(source))[0]));
        ((int*)(source))[0] = 0;
        ((int*)(self))[0] = ((int)(handle));
        return self;
    }

    /// <summary>
    /// Closes the handle only when it is non-zero, then clears it so a later call or the destructor
    /// will not close it again.
    /// </summary>
    public static unsafe void adl(ATL.CHandle* self) {
        uint handle = ((uint)(((int*)(self))[0]));
        if ((handle != 0)) {
            Module.CloseHandle((void*)handle);
            ((int*)(self))[0] = 0;
        }
    }

    /// <summary>
    /// Stores the handle without closing the previous one, so any earlier handle must already be
    /// closed or detached.
    /// </summary>
    public static unsafe void adm(ATL.CHandle* self, void* handle) {
        ((int*)(self))[0] = ((int)(handle));
    }

    /// <summary>
    /// Returns the handle and clears the field, so ownership passes to the caller and closing
    /// becomes the caller's job.
    /// </summary>
    public static unsafe void* adn(ATL.CHandle* self) {
        int handle = ((int*)(self))[0];
        ((int*)(self))[0] = 0;
        return (void*)handle;
    }

    /// <summary>
    /// Same close-and-clear steps as adl.
    /// </summary>
    public static unsafe void ado(ATL.CHandle* self) {
        uint handle = ((uint)(((int*)(self))[0]));
        if ((handle != 0)) {
            Module.CloseHandle((void*)handle);
            ((int*)(self))[0] = 0;
        }
    }

    /// <summary>
    /// Move constructor for a registry key wrapper. The key handle moves to self and the source is
    /// zeroed.
    /// </summary>
    public static unsafe ATL.CRegKey* adq(ATL.CRegKey* self, ATL.CRegKey* key) {
        ((int*)(self))[0] = 0;
        HKEY__* handle = ((HKEY__*)(((int*)(key))[0]));
        ((int*)(key))[0] = 0;
        ((int*)(self))[0] = ((int)(handle));
        return self;
    }

    /// <summary>
    /// Returns the key handle and clears the field, so the wrapper will no longer close it.
    /// </summary>
    public static unsafe HKEY__* adr(ATL.CRegKey* self) {
        int handle = ((int*)(self))[0];
        ((int*)(self))[0] = 0;
        return (HKEY__*)handle;
    }

    /// <summary>
    /// Stores hKey without releasing any key held before.
    /// </summary>
    public static unsafe void ads(ATL.CRegKey* self, HKEY__* hKey) {
        ((int*)(self))[0] = ((int)(hKey));
    }

    /// <summary>
    /// Releases the name BSTR in field 0 of the entry without clearing it.
    /// </summary>
    public static unsafe void adu(ATL.CComTypeInfoHolder.stringdispid* self) {
        Module.SysFreeString(((ushort*)(((int*)(self))[0])));
    }

    public static unsafe void adv(sbyte* _Left, sbyte* _Right) {
        _Left[0] = _Right[0];
    }

    /// <summary>
    /// Uses memmove, so the source and destination ranges may overlap. It returns _First1.
    /// </summary>
    public static unsafe sbyte* adx(sbyte* _First1, sbyte* _First2, uint _Count) {
        return ((sbyte*)(Module.memmove((void*)_First1, (void*)_First2, _Count)));
    }

    /// <summary>
    /// The type carries no state, so copy-assignment only returns self.
    /// </summary>
    public static unsafe std.fi* ady(std.fi* self, std.fi* source) {
        return self;
    }

    /// <summary>
    /// Transfers the pointer held in _Right's field 0 to self and zeroes it in _Right, so only self
    /// will release it. Any value self held before is overwritten without release.
    /// </summary>
    public static unsafe std._Timevec* adz(std._Timevec* self, std._Timevec* _Right) {
        ((int*)(self))[0] = ((int*)(_Right))[0];
        ((int*)(_Right))[0] = 0;
        return self;
    }

    /// <summary>
    /// Same transfer as adz: self takes _Right's field 0 and _Right is zeroed.
    /// </summary>
    public static unsafe std._Timevec* aea(std._Timevec* self, std._Timevec* _Right) {
        ((int*)(self))[0] = ((int*)(_Right))[0];
        ((int*)(_Right))[0] = 0;
        return self;
    }

    /// <summary>
    /// Copies the locale's implementation pointer and passes it to aeb, so both objects now refer
    /// to the same value.
    /// </summary>
    public static unsafe std.locale* aec(std.locale* self, std.locale* _Right) {
        int locale = ((int*)(_Right))[0];
        ((int*)(self))[0] = locale;
        aeb(locale);
        return self;
    }

    /// <summary>
    /// Move constructor for a file wrapper. The file handle moves to self and the source is left at
    /// 0.
    /// </summary>
    public static unsafe ATL.CAtlFile* aed(ATL.CAtlFile* self, ATL.CAtlFile* file) {
        ((int*)(self))[0] = 0;
        void* handle = ((void*)(((int*)(file))[0]));
        ((int*)(file))[0] = 0;
        ((int*)(self))[0] = ((int)(handle));
        return self;
    }

    /// <summary>
    /// Copies one file mapping into another. Copying an object onto itself returns 0 at once.
    /// Otherwise the access flags, the 64-bit offset and the view size are copied, the mapping
    /// handle is duplicated into self, and a new view is mapped from the duplicate.
    /// </summary>
    public static unsafe int aee(ATL.CAtlFileMappingBase* self, ATL.CAtlFileMappingBase* orig) {
        if ((((int)(self)) == ((int)(orig)))) {
            return 0;
        }
        ((int*)(self))[6] = ((int*)(orig))[6];
        ((long*)((int*)(self) + 4))[0] = ((long*)((int*)(orig) + 4))[0];
        ((int*)(self))[1] = ((int*)(orig))[1];
        ATL.CAtlFileMappingBase* mapping = ((ATL.CAtlFileMappingBase*)((int*)(self) + 2));
        // Duplicates into the current process with inheritance allowed (1) and option 2, which
        // keeps the source handle's access rights, and writes the duplicate straight into self's
        // field 2. A failure returns the HRESULT from adc.
        if ((Module.DuplicateHandle(Module.GetCurrentProcess(), ((void*)(((int*)(orig))[2])), Module.GetCurrentProcess(), ((void**)(mapping)), 0u, 1, 2u) == 0)) {
            return (int)(Module.adc());
        }
        int view = ((int)(Module.MapViewOfFileEx(((void*)(((int*)(mapping))[0])), ((uint)(((int*)(self))[6])), ((uint)(((int*)(self))[5])), ((uint)(((int*)(self))[4])), ((uint)(((int*)(self))[1])), ((void*)(null)))));
        ((int*)(self))[0] = view;
        // If the view cannot be mapped, the HRESULT is read before CloseHandle can change the last
        // error. The duplicate is then closed and cleared so self holds no half-built state.
        if ((view == 0)) {
            int hr = Module.adc();
            Module.CloseHandle(((void*)(((int*)(mapping))[0])));
            ((int*)(mapping))[0] = 0;
            return hr;
        }
        return 0;
    }

    /// <summary>
    /// Copy constructor built on aee. The view and handle fields are zeroed first so that they are
    /// 0 if aee fails early. A negative HRESULT is passed to ym.
    /// </summary>
    public static unsafe ATL.CAtlFileMappingBase* aef(ATL.CAtlFileMappingBase* self, ATL.CAtlFileMappingBase* orig) {
        ((int*)(self))[0] = 0;
        ((int*)(self))[2] = 0;
        int hr = Module.aee(self, orig);
        if ((hr < 0)) {
            ym(hr);
        }
        return self;
    }

    /// <summary>
    /// Picks between the two function pointers by platform and stores the choice atomically in
    /// *ppThunk. Bit 0 of sl marks that sj, the cached state of bit 31 of GetVersion, has been
    /// filled in. When that bit is set, pfnWin9x is chosen, otherwise pfnNT.
    /// </summary>
    public static unsafe void aeg(void** ppThunk, void* pfnWin9x, void* pfnNT) {
        if ((sl & 1u) == 0u) {
            sl = sl | 1u;
            sj = (Module.GetVersion() >> (int)(31) & 1u) != 0u;
        }
        void* pfn;
        if (sj) {
            pfn = pfnWin9x;
        } else {
            pfn = pfnNT;
        }
        Module.InterlockedExchange(((int*)(ppThunk)), ((int)(pfn)));
    }

    /// <summary>
    /// Copies the 16-bit half-float value and returns self.
    /// </summary>
    public static unsafe Microsoft.DirectX.PrivateImplementationDetails.D3DXFLOAT16* aet(Microsoft.DirectX.PrivateImplementationDetails.D3DXFLOAT16* self, Microsoft.DirectX.PrivateImplementationDetails.D3DXFLOAT16* source) {
        ((ushort*)(self))[0] = ((ushort*)(source))[0];
        return self;
    }

    /// <summary>
    /// Allocates nRequestedSize plus an 8-byte header and links the new node in front of the list
    /// kept in field 0. The caller gets the address just after the header, so the list can be
    /// walked later to free every node. A failed malloc returns null and leaves the list unchanged.
    /// </summary>
    public static unsafe void* aew(ATL._ATL_SAFE_ALLOCA_IMPL.av* self, uint nRequestedSize) {
        ATL._ATL_SAFE_ALLOCA_IMPL.av.CAtlSafeAllocBufferNode* node = ((ATL._ATL_SAFE_ALLOCA_IMPL.av.CAtlSafeAllocBufferNode*)(Module.malloc(nRequestedSize + 8u)));
        if ((((int)(node))) == 0) {
            return ((void*)(0u));
        }
        ((int*)(node))[0] = ((int*)(self))[0];
        ((int*)(self))[0] = ((int)(node));
        return ((void*)(((int*)(node) + 2)));
    }

    /// <summary>
    /// Constructor for the small-buffer string: the buffer pointer starts at null.
    /// </summary>
    public static unsafe ATL.cs* afb(ATL.cs* self) {
        ((int*)(self))[0] = 0;
        return self;
    }

    /// <summary>
    /// Frees the buffer only when field 0 does not point at the inline storage that starts at self
    /// + 4. This keeps inline storage from ever reaching free.
    /// </summary>
    public static unsafe void afc(ATL.cs* self) {
        if ((((int*)(self))[0] != (((((int)(self))) + 4)))) {
            afo(self);
        }
    }

    /// <summary>
    /// Returns the current buffer pointer, either the inline one or the heap one.
    /// </summary>
    public static unsafe sbyte* afd(ATL.cs* self) {
        return ((sbyte*)(((int*)(self))[0]));
    }

    /// <summary>
    /// Requests above 0x80 (128) go to the heap through afx. Smaller ones use the inline storage at
    /// self + 4. For example, 100 elements stay inline and 200 are allocated. The count is treated
    /// as bytes, so this suits one-byte elements.
    /// </summary>
    public static unsafe sbyte* afe(ATL.cs* self, uint nElements) {
        if ((nElements > 0x80u)) {
            afx(self, nElements);
        } else {
            ((int*)(self))[0] = ((int)(((int)(((int*)(self) + 1)))));
        }
        return ((sbyte*)(((int*)(self))[0]));
    }

    /// <summary>
    /// Copy constructor for the narrow standard string. It first creates an empty string with
    /// capacity 15 (field 6), size 0 (field 5) and a zero first character in the inline buffer. It
    /// then assigns all of _Right through afq, from position 0 with a count of 0xFFFFFFFF, meaning
    /// the rest of the string.
    /// </summary>
    public static unsafe std.fj* afh(std.fj* self, std.fj* _Right) {
        ((int*)(self))[6] = 15;
        ((int*)(self))[5] = 0;
        ((sbyte*)((int*)(self) + 1))[0] = 0;
        afq(self, _Right, 0u, 4294967295u);
        return self;
    }

    /// <summary>
    /// Returns the string's length from field 5.
    /// </summary>
    public static unsafe uint afi(std.fj* self) {
        return ((uint)(((int*)(self))[5]));
    }

    /// <summary>
    /// Frees the converted buffer only when it is not the inline storage at self + 4.
    /// </summary>
    public static unsafe void afk(ATL.fr* self) {
        uint buffer = ((uint)(((int*)(self))[0]));
        if (((int)(buffer) != ((((int)(self))) + 4))) {
            Module.free(((void*)(buffer)));
        }
    }

    /// <summary>
    /// Returns the converted text.
    /// </summary>
    public static unsafe sbyte* afl(ATL.fr* self) {
        return ((sbyte*)(((int*)(self))[0]));
    }

    /// <summary>
    /// Same size rule as afe: more than 128 bytes goes to the heap through afx, otherwise the
    /// inline storage at self + 4 is used.
    /// </summary>
    public static unsafe sbyte* afn(ATL.cs* self, uint nBytes) {
        if ((nBytes > 0x80u)) {
            afx(self, nBytes);
        } else {
            ((int*)(self))[0] = ((int)(((int)(((int*)(self) + 1)))));
        }
        return ((sbyte*)(((int*)(self))[0]));
    }

    /// <summary>
    /// Frees the buffer in field 0 without checking for inline storage, which is why afc performs
    /// that check before calling it.
    /// </summary>
    public static unsafe void afo(ATL.cs* self) {
        Module.free(((void*)(((int*)(self))[0])));
    }

    /// <summary>
    /// The text location depends on capacity. A capacity of 16 or more means field 1 holds a heap
    /// pointer; below that, the characters lie inline starting at self + 4. A new string with
    /// capacity 15 therefore reads inline.
    /// </summary>
    public static unsafe sbyte* afs(std.fj* self) {
        sbyte* text;
        if ((16u <= ((uint)(((int*)(self))[6])))) {
            text = ((sbyte*)(((int*)(self))[1]));
        } else {
            text = ((sbyte*)((int*)(self) + 1));
        }
        return text;
    }

    /// <summary>
    /// Constructs from an allocator that has no state, so nothing is stored.
    /// </summary>
    public static unsafe std.hu* aft(std.hu* self, std.hl* _Al) {
        return self;
    }

    /// <summary>
    /// Allocator copy. It has no state, so self is returned unchanged.
    /// </summary>
    public static unsafe std.hl* afu(std.hl* self, std.hl* source) {
        return self;
    }

    /// <summary>
    /// Converts a wide string to the given code page. A null psz leaves the object empty. The
    /// buffer size is (lstrlenW + 1) * 2 bytes; for "abc" that is 8 bytes. Sizes up to 128 keep
    /// using the buffer already in field 0, so the caller must have pointed it at the inline
    /// storage first.
    /// </summary>
    public static unsafe void afv(ATL.fr* self, ushort* psz, uint nCodePage) {
        if ((((int)(psz)) == 0)) {
            ((int*)(self))[0] = 0;
        } else {
            int nDestSize = ((int)(Module.lstrlenW(psz) + 1));
            uint nAllocSize = ((uint)((nDestSize * 2)));
            if ((nAllocSize > 0x80u)) {
                // Only larger strings reach the heap. If malloc fails, 0x8007000E is passed to ym
                // before any conversion is attempted.
                int buffer = ((int)(Module.malloc(nAllocSize)));
                ((int*)(self))[0] = buffer;
                if ((buffer == 0)) {
                    ym(unchecked((int)0x8007000E));
                }
            }
            // A zero result from the conversion means failure, so adb reports the last Win32
            // error.
            if ((Module.WideCharToMultiByte(nCodePage, 0u, psz, nDestSize, ((sbyte*)(((int*)(self))[0])), ((int)(nAllocSize)), (sbyte*)(null), (int*)(null)) == 0)) {
                Module.adb();
            }
        }
    }

    /// <summary>
    /// Returns the address just after the 8-byte node header, the same address aew hands out.
    /// </summary>
    public static unsafe void* afw(ATL._ATL_SAFE_ALLOCA_IMPL.av.CAtlSafeAllocBufferNode* self) {
        return ((void*)(((int*)(self) + 2)));
    }

    /// <summary>
    /// Allocates exactly nBytes on the heap, stores the address in field 0, and passes 0x8007000E
    /// to ym when malloc returns null.
    /// </summary>
    public static unsafe void afx(ATL.cs* self, uint nBytes) {
        sbyte* buffer = ((sbyte*)(Module.malloc(nBytes)));
        if ((buffer == (sbyte*)(null))) {
            ym(unchecked((int)0x8007000E));
        }
        ((int*)(self))[0] = ((int)(buffer));
    }

    /// <summary>
    /// Same capacity test as afs. Capacity 16 or more reads the heap pointer in field 1; anything
    /// lower uses the inline characters at self + 4.
    /// </summary>
    public static unsafe sbyte* aia(std.fj* self) {
        sbyte* text;
        if ((16u <= ((uint)(((int*)(self))[6])))) {
            text = ((sbyte*)(((int*)(self))[1]));
        } else {
            text = ((sbyte*)((int*)(self) + 1));
        }
        return text;
    }

    /// <summary>
    /// Releases through delete, that is, libc free. The size argument is ignored.
    /// </summary>
    public static unsafe void agb(std.hl* self, sbyte* _Ptr, uint size) {
        Module.delete(((void*)(_Ptr)));
    }

    /// <summary>
    /// Reports the largest allowed string size as 0xFFFFFFFE, one below the count that afh uses to
    /// mean "to the end".
    /// </summary>
    public static unsafe uint agc(std.fj* self) {
        return 4294967294u;
    }

    public static unsafe sbyte* age(std.hl* self, uint _Count) {
        return ((sbyte*)(Module.@new(_Count)));
    }

    /// <summary>
    /// Reports the largest count the allocator accepts as 0xFFFFFFFF.
    /// </summary>
    public static unsafe uint agf(std.hl* self) {
        return 4294967295u;
    }

    public static unsafe sbyte* agg(uint _Count, sbyte* hint) {
        return ((sbyte*)(Module.@new(_Count)));
    }
}
