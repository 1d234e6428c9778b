using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

internal partial class Module {
    // The strings of the native blocks are 32-bit handles into this table, never pointers, so the
    // 4-byte fields of the blocks hold them on 64-bit machines too. Handle 0 is the empty string.
    private static Dictionary<uint, string> m_Strings = new Dictionary<uint, string>();
    private static uint m_NextString = 1u;

    // sj is true on the Win9x family; bit 0 of sl records that aeg has already set sj.
    public static bool sj;
    public static uint sl;

    public static uint AllocString(string text) {
        lock (m_Strings) {
            uint handle = m_NextString;
            m_NextString = m_NextString + 1u;
            m_Strings[handle] = text;
            return handle;
        }
    }

    public static string GetString(uint handle) {
        lock (m_Strings) {
            string text;
            if (m_Strings.TryGetValue(handle, out text)) {
                return text;
            }
            return "";
        }
    }

    public static void FreeString(uint handle) {
        lock (m_Strings) {
            m_Strings.Remove(handle);
        }
    }

    /// <summary>
    /// The length in bytes of the text that ToChar writes for this handle, without the terminator,
    /// so a buffer of this length plus one always holds it.
    /// </summary>
    public static uint SysStringLen(uint handle) {
        return (uint)Encoding.Default.GetByteCount(GetString(handle));
    }

    public static unsafe void ToChar(int handle, sbyte* To) {
        // The text is written in the default code page with a terminator; handle 0 gives "".
        byte[] text = Encoding.Default.GetBytes(GetString((uint)handle));
        for (int i = 0; i < text.Length; i++) {
            To[i] = (sbyte)text[i];
        }
        To[text.Length] = 0;
    }

    public static unsafe void* AllocateBuffer(uint size) {
        return Marshal.AllocHGlobal((IntPtr)(long)size).ToPointer();
    }

    public static unsafe void FreeBuffer(void* buffer) {
        Marshal.FreeHGlobal((IntPtr)buffer);
    }

    /// <summary>
    /// A null source gives a null string. A length of -1 converts up to the terminator; any other
    /// length converts that many bytes. The string comes back as a handle of the table above.
    /// </summary>
    public static unsafe ushort* A2WBSTR(sbyte* lp, int nLen) {
        if (lp == null) {
            return null;
        }
        string text = (nLen == -1) ? new string(lp) : new string(lp, 0, nLen);
        return (ushort*)Module.AllocString(text);
    }

    public static unsafe CFortiusRemoteServer.Unmanaged* ConstructRemoteServerData(CFortiusRemoteServer.Unmanaged* self) {
        // Every string handle starts at 0 (empty) and every number and flag at zero.
        byte* data = (byte*)self;
        for (int i = 0; i < sizeof(CFortiusRemoteServer.Unmanaged); i++) {
            data[i] = 0;
        }
        return self;
    }

    public static unsafe FortiusCurl_RegisterData.Unmanaged* ConstructRegisterData(FortiusCurl_RegisterData.Unmanaged* self) {
        // Every text slot starts empty and every flag false.
        byte* data = (byte*)self;
        for (int i = 0; i < sizeof(FortiusCurl_RegisterData.Unmanaged); i++) {
            data[i] = 0;
        }
        return self;
    }

    public static unsafe void aaa(CFortiusRemoteServer.Unmanaged* self) {
        // The string handles of the server block are released: name, description, version, address,
        // map file, route file, password, route MD5 and course name.
        int[] offsets = new int[] { 0, 8, 12, 20, 24, 28, 56, 60, 64 };
        foreach (int offset in offsets) {
            uint* field = (uint*)((byte*)self + offset);
            if (field[0] != 0) {
                Module.FreeString(field[0]);
                field[0] = 0;
            }
        }
    }

    public static unsafe void aar(CFortiusData.Unmanaged* self) {
        // The data block starts with its buffer, which owns its storage.
        Module.abq((Fortius_Buffer*)self);
    }

    public static void ym(int hr) {
        // AtlThrow: the HRESULT is thrown, whatever its value.
        throw new COMException(null, hr);
    }

    public static unsafe void aeb(int locale) {
        // The locale implementation counts its users in the word after its table pointer; the count
        // stops at its maximum.
        int* refs = (int*)locale + 1;
        if ((uint)refs[0] < 0xFFFFFFFFu) {
            System.Threading.Interlocked.Increment(ref refs[0]);
        }
    }

    /// <summary>
    /// Assigns _Count characters of _Right from _Roff on (as many as there are). A position past the
    /// end of _Right is an error. The text stays inline while it fits the capacity in word 6.
    /// </summary>
    public static unsafe std.fj* afq(std.fj* self, std.fj* _Right, uint _Roff, uint _Count) {
        uint size = Module.afi(_Right);
        if (size < _Roff) {
            throw new ArgumentOutOfRangeException("_Roff", "invalid string position");
        }
        uint count = size - _Roff;
        if (_Count < count) {
            count = _Count;
        }
        sbyte* source = Module.afs(_Right) + _Roff;
        uint capacity = (uint)((int*)self)[6];
        if (capacity < count) {
            // Growing only happens when _Right is another string, so the old text need not be kept.
            sbyte* text = Module.age((std.hl*)self, count + 1u);
            if (16u <= capacity) {
                Module.agb((std.hl*)self, (sbyte*)((int*)self)[1], capacity + 1u);
            }
            ((int*)self)[1] = (int)text;
            ((int*)self)[6] = (int)count;
        }
        // Copying forwards is safe when _Right is this string, since the text only moves down.
        sbyte* destination = Module.afs(self);
        for (uint i = 0; i < count; i++) {
            destination[i] = source[i];
        }
        destination[count] = 0;
        ((int*)self)[5] = (int)count;
        return self;
    }
}
