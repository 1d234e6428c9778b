using System.Runtime.InteropServices;

// A native buffer: words 0 and 1 are its sizes, word 2 its storage (see Module.abp, abq and abw).
[StructLayout(LayoutKind.Sequential, Size = 12)]
public struct Fortius_Buffer
{
}
