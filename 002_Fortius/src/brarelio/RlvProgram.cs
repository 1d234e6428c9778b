/*
 * Reads and writes a video program file. It holds a header record with a file name, frame rate,
 * weight and frame offset, then three lists: frame/distance pairs, frame/command pairs and named
 * route sections. save writes a start header announcing four sections, then each section as an
 * object header followed by its records, in that fixed order. load reads the same order, checks
 * each section's type, version and item length, and returns null at the first mismatch.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Fortius.brarelio;

namespace Fortius.brarelio
{
	public class RlvProgram:BrarelioFile
	{
		/// <summary>
		/// With Pack=1 and two-byte characters, the 261-char name takes 522 bytes and the three
		/// numeric fields add 4+4+4. That gives the 534-byte item length that load requires.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1, CharSet = CharSet.Unicode)]
		public class RlvHeader
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=261)]
			public string fileName;
			public float fFrameRate;
			public float fOrgRunWeight;
			public int nFrameOffset;
		}
	
		[StructLayout(LayoutKind.Sequential, Pack=1, CharSet = CharSet.Unicode)]
		public class RlvItemFrameDist 
		{
			public int nFrame;
			public float fDist;
															
			/// <summary>
			/// Returns a separate instance with the same two values. ArrayList holds these class
			/// instances by reference, so editing a clone leaves the stored item unchanged.
			/// </summary>
			public RlvItemFrameDist Clone()
			{
				RlvItemFrameDist retval = new RlvItemFrameDist();
				retval.nFrame = nFrame;
				retval.fDist = fDist;
				return retval;
			}
		}

		[StructLayout(LayoutKind.Sequential, Pack=1)]
		public struct RlvItemFrameCmd
		{
			public int nFrame;
			public int nCmd;
		}

		/// <summary>
		/// The marshalled size is 4+4+66+522 = 596 bytes, which is the item length load expects for
		/// the route-section list.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1, CharSet = CharSet.Unicode)]
		public struct RlvItemRouteSect
		{
			public float fDistTimeBeg;
			public float fDistTimeEnd;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=33)]
			public string szName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=261)]
			public string szTextFile;
		}

		/// <summary>
		/// save needs all three lists to be non-null, since it reads Count on each list and
		/// enumerates it. load sets the lists section by section and returns the object only when
		/// all four sections match.
		/// </summary>
		public RlvHeader header;
		public ArrayList frame_dists;
		public ArrayList frame_cmds;
		public ArrayList route_sects;

		public RlvProgram()
		{
		}

		public void save(string filename)
		{
			FileStream fs = new FileStream(filename, FileMode.Create);
			BinaryWriter bw = new BinaryWriter(fs, new UnicodeEncoding());
			write_uhstart(2000, 100, 4, bw);
			write_uhobject(2010, 100, 1, typeof(RlvHeader), bw);
			write_object(header, bw);

			write_uhobject(2020, 100, frame_dists.Count, typeof(RlvItemFrameDist), bw);
			foreach (RlvItemFrameDist frame_dist in frame_dists)
				write_object(frame_dist, bw);
			write_uhobject(2030, 100, frame_cmds.Count, typeof(RlvItemFrameCmd), bw);
			foreach (RlvItemFrameCmd frame_cmd in frame_cmds)
				write_object(frame_cmd, bw);
			write_uhobject(2040, 100, route_sects.Count, typeof(RlvItemRouteSect), bw);
			foreach (RlvItemRouteSect route_sect in route_sects)
				write_object(route_sect, bw);
			bw.Close();
			fs.Close();
		}

		public static RlvProgram load(string filename)
		{
			Trace.WriteLine("read_video_program "+filename);
			Trace.Flush();
			RlvProgram rlv = new RlvProgram();
			FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
			BinaryReader br = new BinaryReader(fs, new UnicodeEncoding());
			UhStart uh_start = new UhStart();
			uh_start = (UhStart)read_object(br, uh_start.GetType());
			if (uh_start.nType != 2000 || uh_start.nVersion != 100 || uh_start.nHObjectCount != 4)
				return null;
			UhObject uh_object = new UhObject();
			uh_object = (UhObject)read_object(br, uh_object.GetType());
			if (uh_object.nType != 2010 || uh_object.nVersion != 100 || uh_object.nItemsCount != 1 || uh_object.nItemLength != 534)
				return null;
			rlv.header = (RlvHeader)read_object(br, typeof(RlvHeader));
			uh_object = (UhObject)read_object(br, uh_object.GetType());
			// Both frame lists use 8-byte items made of two 4-byte fields. Their counts are taken
			// from the section header with no upper limit.
			if (uh_object.nType != 2020 || uh_object.nVersion != 100 || uh_object.nItemLength != 8)
				return null;
			rlv.frame_dists = new ArrayList();
			for (int i=0; i<uh_object.nItemsCount; i++)
				rlv.frame_dists.Add((RlvItemFrameDist)read_object(br, typeof(RlvItemFrameDist)));
			uh_object = (UhObject)read_object(br, uh_object.GetType());
			if (uh_object.nType != 2030 || uh_object.nVersion != 100 || uh_object.nItemLength != 8)
				return null;
			rlv.frame_cmds = new ArrayList();
			for (int i=0; i<uh_object.nItemsCount; i++)
				rlv.frame_cmds.Add((RlvItemFrameCmd)read_object(br, typeof(RlvItemFrameCmd)));
			uh_object = (UhObject)read_object(br, uh_object.GetType());
			if (uh_object.nType != 2040 || uh_object.nVersion != 100 || uh_object.nItemLength != 596)
				return null;
			rlv.route_sects = new ArrayList();
			for (int i=0; i<uh_object.nItemsCount; i++)
				rlv.route_sects.Add((RlvItemRouteSect)read_object(br, typeof(RlvItemRouteSect)));
			br.Close();
			fs.Close();
			Trace.WriteLine("read_video_program: file closed: "+filename);
			Trace.Flush();
			return rlv;
		}

	}
}
