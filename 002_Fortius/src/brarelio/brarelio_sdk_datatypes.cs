using System;
using System.Runtime.InteropServices;

namespace Fortius.brarelio
{
	// myTimeType (see microsoft SDK)
	/// <summary>
	/// Date structure matching the c++ version
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct DateStruct
	{
		public ushort year;			/* 1601 */
		public ushort month;			/* 1..12 */
		public ushort dayofweek;	/* 0..6 */
		public ushort day;			/* 1.. (28,29,30,31) */
		public ushort hour;			/*  0..23 */
		public ushort minute;		/*  0..59 */
		public ushort second;		/*  0..59 */
		public ushort millisecond; /*  0..999 */
	}

	/// <summary>
	/// Type of save file (.ULD, .CUS, ...), followed by all tags that are contained
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct UhStart
	{
		public short nType;     // UD_DATATYPE_START
		public short nVersion;	// UD_VERSION
		public int nHObjectCount;   // number of HObjects following HStart element
	}

	/// <summary>
	/// Block type (user, data, ...) plus length and version (?), used as header for all data that follows
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct UhObject
	{
		public short nType;     // Type of block
		public short nVersion;  // Version of block
		public int nItemsCount; // Item count of collection following
		public int nItemLength; // length of following block
	}
}
