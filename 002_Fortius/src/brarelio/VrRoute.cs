/*
 * Reads and copies route recordings stored as a chain of blocks, each announced by a UhObject
 * header whose type, version, item count and item length are checked before the block is read.
 * read_route_data builds a core.vr.VrRoute from the pilot route header, log items, run header and
 * lap count. read_soldetro_opponent walks the same chain to build an Opponent and register its
 * cyclist as a user. copy_route rewrites a file under a new name. Block order is fixed: start
 * header, pilot route header, log items, run header, cyclist, video name, then the rest. Any
 * failed header check ends the read with null.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.DirectX;

namespace Fortius.brarelio
{
	/// <summary>
	/// Summary description for VrRoute.
	/// </summary>
	public class VrRoute : BrarelioFile
	{
		/// <summary>
		/// Load a route header from a .IMF file
		/// </summary>
		public static core.vr.VrRoute read_route_data(string full_filename_path, bool header_only)
		{
			// The file name alone, without its directory, is stored on the result.
			core.vr.VrRoute result = new core.vr.VrRoute();

			result.set_filename(System.IO.Path.GetFileName(full_filename_path));
			System.IO.FileStream fs = new System.IO.FileStream(full_filename_path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			System.IO.BinaryReader br = new System.IO.BinaryReader(fs, new System.Text.UnicodeEncoding());

			// UhStart
			UhStart start_header = (UhStart) read_object(br, typeof(UhStart));
			// The start header must carry type 4000, version 100 and seven header objects, or the
			// file is rejected.
			if (start_header.nType != 4000 || start_header.nVersion != 100 || start_header.nHObjectCount != 7) return null;

			// FsImPilotRouteHeader
			UhObject Header;
			Header = new UhObject();
			// A block header is compared with Marshal.SizeOf of the expected struct, so a block is
			// only read when its item length matches the packed struct byte for byte.
			Header = (UhObject) read_object(br, Header.GetType());
			if (Header.nType != 4010 || Header.nVersion != 100 || Header.nItemsCount != 1 || Header.nItemLength != Marshal.SizeOf(typeof(FsImPilotRouteHeader))) return null;
			FsImPilotRouteHeader PilotRouteHeader = (FsImPilotRouteHeader) read_object(br, typeof(FsImPilotRouteHeader));

			result.set_crc_check(PilotRouteHeader.nCheckSum);
			result.set_length(PilotRouteHeader.runDistance);
			// With header_only set, only the checksum and run distance are filled in. The log
			// items and later blocks are never read.
			if (header_only)
			{
				fs.Close();
				br.Close();
				return result;
			}

			// FsImLogItems
			Header = (UhObject) read_object(br, Header.GetType());
			if (Header.nType != 4020 || Header.nVersion != 100 || Header.nItemLength != Marshal.SizeOf(typeof(FsImLogItem))) return null;
			// One FsImLogItem is read per item the header announces, and each is added to the
			// route in file order. A count of zero adds none.
			for (int i = 0; i < Header.nItemsCount; ++i)
			{
				FsImLogItem ImLogItem = (FsImLogItem) read_object(br, typeof(FsImLogItem));
				result.add_log_item(ImLogItem);
			}

			// FsImRunHeader
			Header = (UhObject) read_object(br, Header.GetType());
			if (Header.nType != 4030 || Header.nVersion != 100 || Header.nItemLength != Marshal.SizeOf(typeof(FsImRunHeader))) return null;
			result.set_header((FsImRunHeader) read_object(br, typeof(FsImRunHeader)));

			// FsCyclist
			Header = (UhObject) read_object(br, Header.GetType());
			if (Header.nType != 210 || Header.nVersion != 100 || Header.nItemsCount != 1 || Header.nItemLength != Marshal.SizeOf(typeof(Cyclist.FsCyclist))) return null;
			Cyclist.FsCyclist cyclist = (Cyclist.FsCyclist) read_object(br, typeof(Cyclist.FsCyclist));

			// Opponent video
			Header = (UhObject) read_object(br, Header.GetType());
			if (Header.nType != 120 || Header.nVersion != 100 || Header.nItemsCount != 1) return null;
			// Half of the item length in bytes is passed as the string length, which fits the
			// two-byte characters of the UnicodeEncoding the reader uses.
			string video_filename = (string) read_string(br, Header.nItemLength / 2);

			Header = (UhObject) read_object(br, Header.GetType());
			// No lap data follows this block. The lap count is taken from the header's item count,
			// and the item length must equal the size of an int.
			if (Header.nType != 110 || Header.nVersion != 100 || Header.nItemLength != Marshal.SizeOf(typeof(int))) return null;
			result.set_laps(Header.nItemsCount);
			
			fs.Close();
			br.Close();

			return result;
		}

		// struct for header of FortiusIm pilot route
		[StructLayout(LayoutKind.Sequential, Pack=1, CharSet=CharSet.Unicode)]
		public struct FsImPilotRouteHeader
		{
			public UInt32 nCheckSum;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=17)] public String routename;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=17)] public String mapname;
			public float  timefrequency;  // in Hz
			public double runDistance;    // in kms
			public double runTimeSeconds;
			public int    endSampleCount;
			public int    runFlags;
			public int    brakeType;
		};

		// struct for header of FortiusIm run
		[StructLayout(LayoutKind.Sequential, Pack=1, CharSet=CharSet.Unicode)]
		public struct FsImRunHeader
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=17)] public String szRunName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=17)] public String szMapName;
			public DateStruct runDate;
			public float  timefrequency;  // in Hz
			public double runDistance;    // in kms
			public double runTimeSeconds;
			public int    endSampleCount;
			public int    runFlags;
			public byte hfMin;
			public byte hfMax;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=21)] public String szFeeling;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=11)] public String szTemperature;
			public brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_BrakeInfo brarelioUSB_BrakeInfo;
			public brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_CalData    brarelioUSB_CalData;
			public brarelio.BrarelioUsbDllWrapper.tBrarelioUSB_VRParam    brarelioUSB_VRParam;
			public int collisionsOn;
			public int nLazyMode;
			public int nParamExt;
			public float windStrength;
			public float windDirection;
			public float scaleFactor;
			public int crashTimesCount;
		}

		/// <summary>
		/// Copy route, making posible to see you own route when
		/// you drive againt the opponent.
		/// </summary>
		public static void copy_route(string directory, string filename, string new_name)
		{
			System.IO.FileStream src = new System.IO.FileStream(directory + filename + ".imf", System.IO.FileMode.Open, System.IO.FileAccess.Read);
			System.IO.BinaryReader rdr = new System.IO.BinaryReader(src, new System.Text.UnicodeEncoding());
			System.IO.FileStream dst = new System.IO.FileStream(directory + new_name + ".imf", System.IO.FileMode.Create, System.IO.FileAccess.Write);
			System.IO.BinaryWriter wrt = new System.IO.BinaryWriter(dst, new System.Text.UnicodeEncoding());

			// UhStart
			UhStart start_header = (UhStart) read_object(rdr, typeof(UhStart));
			write_object(start_header, wrt);

			// FsImPilotRouteHeader
			UhObject Header = new UhObject();
			Header = (UhObject) read_object(rdr, Header.GetType());
			write_object(Header, wrt);
			FsImPilotRouteHeader PilotRouteHeader = (FsImPilotRouteHeader) read_object(rdr, typeof(FsImPilotRouteHeader));
			PilotRouteHeader.routename = new_name;
			write_object(PilotRouteHeader, wrt);

			// FsImLogItems
			Header = (UhObject) read_object(rdr, Header.GetType());
			write_object(Header, wrt);
			for (int i = 0; i < Header.nItemsCount; ++i)
			{
				FsImLogItem ImLogItem = (FsImLogItem) read_object(rdr, typeof(FsImLogItem));
				write_object(ImLogItem, wrt);
			}

			// FsImRunHeader
			Header = (UhObject) read_object(rdr, Header.GetType());
			write_object(Header, wrt);
			FsImRunHeader ImRunHeader = (FsImRunHeader) read_object(rdr, typeof(FsImRunHeader));
			ImRunHeader.szRunName = new_name;
			write_object(ImRunHeader, wrt);

			// FsCyclist
			Header = (UhObject) read_object(rdr, Header.GetType());
			write_object(Header, wrt);
			Cyclist.FsCyclist cyclist = (Cyclist.FsCyclist) read_object(rdr, typeof(Cyclist.FsCyclist));
			write_object(cyclist, wrt);

			Header = (UhObject) read_object(rdr, Header.GetType());
			write_object(Header, wrt);
			string video_filename = (string) read_string(rdr, Header.nItemLength / 2);
			write_string(wrt, video_filename, Header.nItemLength / 2);

			// Everything after the video name is copied one byte at a time, until ReadByte throws
			// EndOfStreamException at the end of the source.
			try
			{
				// until end of file
				while (true)
				{
					byte read_byte = rdr.ReadByte();
					wrt.Write(read_byte);
				}
			}
			catch (System.IO.EndOfStreamException)
			{}
			
			wrt.Close();
			dst.Close();
			rdr.Close();
			src.Close();
		}

		// struct for Im3DPosition
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		public struct FsIm3dposition
		{
			public float  x;
			public float  y;
			public float  z;
			public float  alpha;
			public float  beta;
			public float  gamma;

			/// <summary>
			/// Only the position is kept; the three angles are dropped.
			/// </summary>
			public Vector3 ToVector3()
			{
				return new Vector3(x, y, z);
			}
		}

		// struct for FsImLogItem
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		public struct FsImLogItem
		{
			public FsIm3dposition position;
			public byte           heartRate;
			public byte           cadence;
			public short          wattage;
			public short          speed;
			public float          terrainAngle;
			public float          forkAngle;
		}
		

		/// <summary>
		/// The opponent's route gets only the map name, run name and checksum. Log items are read
		/// only to move the stream past them.
		/// </summary>
		public static core.common.Opponent read_soldetro_opponent(string full_filepath)
		{
			System.IO.FileStream fs = new System.IO.FileStream(full_filepath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			System.IO.BinaryReader br = new System.IO.BinaryReader(fs, new System.Text.UnicodeEncoding());

			// UhStart
			UhStart start_header = (UhStart) read_object(br, typeof(UhStart));
			if (start_header.nType != 4000 || start_header.nVersion != 100 || start_header.nHObjectCount != 7) return null;

			// FsImPilotRouteHeader
			UhObject Header;
			Header = new UhObject();
			Header = (UhObject) read_object(br, Header.GetType());
			if (Header.nType != 4010 || Header.nVersion != 100 || Header.nItemsCount != 1 || Header.nItemLength != Marshal.SizeOf(typeof(FsImPilotRouteHeader))) return null;
			FsImPilotRouteHeader PilotRouteHeader = (FsImPilotRouteHeader) read_object(br, typeof(FsImPilotRouteHeader));

			core.vr.VrRoute route = new core.vr.VrRoute();
			FsImRunHeader run_header;
			run_header = new FsImRunHeader();
			run_header.szMapName = PilotRouteHeader.mapname;
			run_header.szRunName = PilotRouteHeader.routename;
			route.set_header(run_header);
			route.set_crc_check(PilotRouteHeader.nCheckSum);

			// FsImLogItems
			Header = (UhObject) read_object(br, Header.GetType());
			if (Header.nType != 4020 || Header.nVersion != 100 || Header.nItemLength != Marshal.SizeOf(typeof(FsImLogItem))) return null;
			for (int i = 0; i < Header.nItemsCount; ++i)
			{
				FsImLogItem ImLogItem = (FsImLogItem) read_object(br, typeof(FsImLogItem));
			}

			// FsImRunHeader
			Header = (UhObject) read_object(br, Header.GetType());
			if (Header.nType != 4030 || Header.nVersion != 100 || Header.nItemLength != Marshal.SizeOf(typeof(FsImRunHeader))) return null;
			FsImRunHeader RunHeader = (FsImRunHeader) read_object(br, typeof(FsImRunHeader));
			// An odd runFlags value (lowest bit set) makes the method return null instead of an
			// opponent.
			if (RunHeader.runFlags % 2 == 1)
			{
				br.Close();
				fs.Close();
				return null;
			}

			// FsCyclist
			Header = (UhObject) read_object(br, Header.GetType());
			if (Header.nType != 210 || Header.nVersion != 100 || Header.nItemsCount != 1 || Header.nItemLength != Marshal.SizeOf(typeof(Cyclist.FsCyclist))) return null;
			Cyclist.FsCyclist cyclist = (Cyclist.FsCyclist) read_object(br, typeof(Cyclist.FsCyclist));

			// Opponent video
			Header = (UhObject) read_object(br, Header.GetType());
			if (Header.nType != 120 || Header.nVersion != 100 || Header.nItemsCount != 1) return null;
			string video_filename = (string) read_string(br, Header.nItemLength / 2);
			
			br.Close();
			fs.Close();

			core.user.User user = new core.user.User(cyclist);
			// The cyclist becomes a new user only when UserManager has no user of that name yet.
			// The opponent is named after the user either way.
			if (core.user.UserManager.instance().get_user(user.get_name()) == null)
				core.user.UserManager.instance().add_user(user);

			// The run date is rebuilt from its stored parts. The DateTime constructor throws
			// ArgumentOutOfRangeException when a part is out of range.
			DateTime rundate = new DateTime(RunHeader.runDate.year, RunHeader.runDate.month, RunHeader.runDate.day, RunHeader.runDate.hour, RunHeader.runDate.minute, RunHeader.runDate.second, RunHeader.runDate.millisecond);

			// The run time in seconds is truncated to a whole number of seconds.
			Fortius.core.common.Opponent result = new Fortius.core.common.Opponent(user.get_name(), route, rundate, (int) RunHeader.runTimeSeconds);
			result.set_filename(full_filepath);
			return result;
		}
	}
}
