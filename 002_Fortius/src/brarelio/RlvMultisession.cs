/*
 * Reads and writes a multisession route file made of one header record followed by a list of route
 * item records. save serializes the items twice: first into memory to compute a CRC32 that is
 * stored in the header, then to the file after the header. This means header.nCRC32 is overwritten
 * on every save. load checks each section header before reading its records and returns null at
 * the first mismatch.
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
	public class RlvMultisession:BrarelioFile
	{
		public CatalystMultisession.HeaderMultiSect header;
		public ArrayList route_items;

		public RlvMultisession()
		{
		}

		public void save(string filename)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter bw = new BinaryWriter(ms, new UnicodeEncoding());
			foreach (CatalystMultisession.ItemMultiSect route_item in route_items)
				write_object(route_item, bw);
			// The CRC must be known before the header is written, and the header comes first in
			// the file. That is why the items are serialized to memory ahead of it, and init is
			// called before each calculation.
			CRC32.init();
			header.nCRC32 = CRC32.calc_crc32(ms.ToArray());

			FileStream fs = new FileStream(filename, FileMode.Create);
			BinaryWriter sw = new BinaryWriter(fs, new UnicodeEncoding());
			write_uhstart(6000, 100, 2, sw);
			write_uhobject(6010, 100, 1, typeof(CatalystMultisession.HeaderMultiSect), sw);
			write_object(header, sw);
			write_uhobject(6020, 100, route_items.Count, typeof(CatalystMultisession.ItemMultiSect), sw);
			// The item section header has already been written at this point, so an empty list
			// still produces a section that declares zero items.
			Trace.Assert(route_items.Count>0, filename+" doesn't contain route items");
			foreach (CatalystMultisession.ItemMultiSect route_item in route_items)
				write_object(route_item, sw);
			sw.Close();
			fs.Close();
		}

		public static RlvMultisession load(string filename)
		{
			RlvMultisession rlv = new RlvMultisession();
			FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
			BinaryReader br = new BinaryReader(fs, new UnicodeEncoding());
			UhStart uh_start = (UhStart)read_object(br, typeof(UhStart));
			if (uh_start.nType != 6000 || uh_start.nVersion != 100 || uh_start.nHObjectCount != 2)
				return null;
			UhObject uh_object = new UhObject();
			uh_object = (UhObject)read_object(br, uh_object.GetType());
			if (uh_object.nType != 6010 || uh_object.nVersion != 100 || uh_object.nItemsCount != 1 || uh_object.nItemLength != Marshal.SizeOf(typeof(CatalystMultisession.HeaderMultiSect)))
				return null;
			rlv.header = (CatalystMultisession.HeaderMultiSect)read_object(br, typeof(CatalystMultisession.HeaderMultiSect));
			uh_object = (UhObject)read_object(br, uh_object.GetType());
			// Unlike the header section, the item count is not checked here. Whatever count the
			// section header declares is read, one record per item.
			if (uh_object.nType != 6020 || uh_object.nVersion != 100 || uh_object.nItemLength != Marshal.SizeOf(typeof(CatalystMultisession.ItemMultiSect)))
				return null;
			rlv.route_items = new ArrayList();
			for (int i=0; i<uh_object.nItemsCount; i++)
				rlv.route_items.Add((CatalystMultisession.ItemMultiSect)read_object(br, typeof(CatalystMultisession.ItemMultiSect)));
			br.Close();
			fs.Close();
			Trace.Assert(rlv.route_items.Count>0, "no routeitem found in file "+filename);
			return rlv;
		}

	}
}
