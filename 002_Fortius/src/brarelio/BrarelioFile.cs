/*
 * Reads and writes fixed-layout binary records. Strings are stored as fixed-width char fields
 * padded with NULs. Structs become raw bytes through Marshal, which copies them through an
 * unmanaged buffer in both directions. The header helpers fill an UhStart or UhObject struct with
 * a type, a version and a count and write its raw bytes; the object header also carries the byte
 * size of one item. CalcCRC serialises every log item of a route the same way and runs CRC32 over
 * the joined bytes.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using Fortius.core.vr;

namespace Fortius.brarelio
{

public class BrarelioFile
	{
	
	#region General constants

	public const int _MAX_PATH      = 260;
	public const int TEAMNAME_LEN   = 16;
	public const int USERNAME_LEN   = 16;
	public const int PROGNAME_LEN   = 16;
	public const int TRIPNAME_LEN   = 16;
	public const int ROUTENAME_LEN  = 16;
	public const int MAPNAME_LEN    = 16;
	public const int FEELING_LEN    = 20;
	public const int TEMPERATURE_LEN = 10;
	public const int COUNTRY_LEN    = 32;
	public const int NOTES_LEN      = 260;
	public const int MAIL_LEN       = 260;
    public const int SECTIONNAME_LEN = 32;

    #endregion

	#region Section constants

	public const short BRARELIO_CATALYST_VERSION            = 100;

	public const short BRARELIO_CYCLIST                     = 210;
	public const short BRARELIO_FS_MEMO                     = 130;

	public const short BRARELIO_CAT_PRG_ROUTE_SECT          = 1010;
	public const short BRARELIO_CAT_PRG_ROUTE_ITEM          = 1020;

	public const short BRARELIO_OBJECT_RLV_PRG_START        = 2010;
	public const short BRARELIO_RLV_PRG_ROUTE_SECT          = 2040;
	public const short BRARELIO_RLV_PRG_ROUTE_SECT_VERSION  = 100;

	public const short BRARELIO_CAT_RUN_INFO                = 3010;
	public const short BRARELIO_CAT_RUN_RUN_INFO_ITEM       = 3020;
	public const short BRARELIO_CAT_RUN_LOG_HEADER          = 3030;

	public const short BRARELIO_MULTI_START                 = 5000;

	public const short BRARELIO_CAT_RUN_MULTISESSION_HEADER = 6010;
	public const short BRARELIO_CAT_RUN_MULTISESSION_INFO   = 6020;

	/// <summary>
	/// Only bit 2 is set, so this flag can be tested on its own inside a wider flags word.
	/// </summary>
	public const uint  RUN_FLAG_CAT_PERFORMED_RUN           = 0x00000004;

	#endregion

    public BrarelioFile()
		{
		}



	#region IO Helpers

	#region Plain IO



		/// <summary>
		/// Always consumes length chars from the reader, but keeps only those before the first NUL,
		/// so a padded field "abc\0\0" gives "abc".
		/// </summary>
		protected static string read_string (BinaryReader r, int length)
		{
			string str = "";
			char[] ch = r.ReadChars(length);

			for (int i=0; i<length && ch[i] != '\0'; i++)
				str+=ch[i];

			return str;
		}

		/// <summary>
		/// Writes exactly length chars. Longer strings are cut off, and shorter ones are padded
		/// with the default '\0' of the new array, so the field width stays fixed for read_string.
		/// </summary>
		protected static void write_string(BinaryWriter w, string str, int length)
		{
			if (str == null) str = "";
			char[] c_str = str.ToCharArray();

			char[] ch = new char[length];
			for (int i=0; i<Math.Min(length,c_str.Length); i++)
				ch[i] = c_str[i];
			
			w.Write(ch);
		}
	#endregion


		/// <summary>
		/// The size comes from the object's marshalled layout, not its managed size. StructureToPtr
		/// gets false for fDeleteOld because the buffer was just allocated and holds nothing to
		/// release.
		/// </summary>
		public static byte[] RawSerialize(object anything)
		{
			int rawsize = Marshal.SizeOf(anything);
			IntPtr buffer = Marshal.AllocHGlobal(rawsize);
			Marshal.StructureToPtr(anything,buffer,false);
			byte[] rawdatas = new byte[rawsize];
			Marshal.Copy(buffer,rawdatas,0,rawsize);
			Marshal.FreeHGlobal(buffer);
			return rawdatas;
		}

		/// <summary>
		/// Returns null instead of reading past the array when fewer bytes are supplied than the
		/// type's marshalled size; extra bytes are ignored.
		/// </summary>
		public static object RawDeserialize(byte[] rawdatas, Type anytype)
		{
			int rawsize = Marshal.SizeOf(anytype);
			if (rawsize>rawdatas.Length) return null;
			IntPtr buffer = Marshal.AllocHGlobal(rawsize);
			Marshal.Copy(rawdatas,0,buffer,rawsize);
			object o = Marshal.PtrToStructure(buffer,anytype);
			Marshal.FreeHGlobal(buffer);
			return o;
		}



	#region My IO

		/// <summary>
		/// If the stream ends early, ReadBytes returns a shorter array and RawDeserialize then
		/// gives null.
		/// </summary>
		protected static object read_object (BinaryReader r, Type type)
		{
			byte[] buffer = new byte[Marshal.SizeOf(type)];
			buffer = r.ReadBytes(Marshal.SizeOf(type));
			return RawDeserialize(buffer, type);
		}	

		protected static void write_object (object o, BinaryWriter w)
		{	
			w.Write(RawSerialize(o));
		}	

		protected static void write_uhstart(short type, short version, int objects,BinaryWriter w)
		{
			UhStart uh;
			uh.nType = type;
			uh.nVersion = version;
			uh.nHObjectCount = objects;

			byte[] b = RawSerialize(uh);
			w.Write(b);
		}

		/// <summary>
		/// With a null type_obj the item length is written as 0; the overload below takes the
		/// length directly.
		/// </summary>
		protected static void write_uhobject(short type, short version, int items, Type type_obj, BinaryWriter w)
		{
			UhObject uh;
			uh.nType = type;
			uh.nVersion = version;
			uh.nItemsCount = items;
			if (type_obj != null)
				uh.nItemLength = Marshal.SizeOf(type_obj);
			else
				uh.nItemLength = 0;

			byte[] b = RawSerialize(uh);
			w.Write(b);
		}

		protected static void write_uhobject(short type, short version, int items, int length,BinaryWriter w)
		{
			UhObject uh;
			uh.nType = type;
			uh.nVersion = version;
			uh.nItemsCount = items;
			uh.nItemLength = length;

			byte[] b = RawSerialize(uh);
			w.Write(b);
		}


		#endregion
	#endregion


	/// <summary>
	/// Each log item is written in its marshalled byte form, so the checksum depends on the struct
	/// layout and the order of the items. The writer's text encoding plays no part, because only
	/// byte arrays are written.
	/// </summary>
	private static uint CalcCRC(core.vr.VrRoute route)
	{
		MemoryStream s = new MemoryStream();
		BinaryWriter w = new BinaryWriter(s,new System.Text.UnicodeEncoding ());

		// Verzamel alle gegevens om de crc mee te berekenen
		for (int i=0; i<route.get_log_items_count(); i++)
		{
			write_object(route.get_log_item(i),w);
		}

		// CRC32.init is called before each calculation.
		CRC32.init();

		byte[] bla = s.ToArray();
		return CRC32.calc_crc32(bla);
	}
	}
}
