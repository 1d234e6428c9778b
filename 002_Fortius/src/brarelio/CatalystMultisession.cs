/*
 * Reads and writes a multisession file made of a header, a list of section items and a run of
 * programs, each part framed by a typed section record written through BrarelioFile helpers. save
 * sets the program count, then computes a CRC32 over the serialized section items followed by each
 * program's header and stores it in the header. It then writes a start record and the three
 * sections in order. load reads them back in the same order, checks each section record's type,
 * version, count and item length, and returns null at the first mismatch or refused program. Both
 * sides depend on field order, Pack = 1 and the fixed string sizes of the structs.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;

namespace Fortius.brarelio
{
    /* Structs order: 
     *
     *  CATALYST_MULTISESSION_HEADER
     *  [ ITEM_MULTI_SECTION [FS_PRG AND FS_PRG_ROUTE_HEADER [FSPRG_ROUTE_ITEM]] ]*
     */
    public class CatalystMultisession : BrarelioFile
    {   
        /* struct T_FS_PROGSIM_MULTI_HEADER/CATALYST_MULTISESSION_HEADER */
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
            public struct HeaderMultiSect
        {
            /// <summary>
            /// save overwrites this with the checksum of the section items and program headers;
            /// load keeps the stored value and does not compute it again.
            /// </summary>
            public uint nCRC32;
            /// <summary>
            /// With CharSet.Unicode, SizeConst counts 2-byte characters, so this field takes 66
            /// bytes; the whole struct marshals to 4 + 66 + 522 + 8 + 4 = 604 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
            public string szName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 261)]
            public string szInfoFile;
            public double fTotalDistTime;
            /// <summary>
            /// save overwrites this from catalyst_programs.Count, and load reads exactly this many
            /// programs.
            /// </summary>
            public Int32 nPrgCnt;
        }
      

        /* struct T_MULTI_SECT/ITEM_MULTI_SECTION */
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
            public struct ItemMultiSect
        {
            public uint nCRC32;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
            public string szProgName;
            public Int32 nPrgIdx;
            public double fDistTimeBeg;
            public double fDistTimeEnd;
            /// <summary>
            /// The struct marshals to 4 + 34 + 4 + 8 + 8 + 66 + 522 + 4 = 650 bytes, which load
            /// requires as the section item length.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
            public string szName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 261)]
            public string szInfoFile;
            public Int32 nLapCount;
        }

        public HeaderMultiSect header;
        public ArrayList route_items; // of ItemMultiSect
        // assumption: catalyst_programs is in the same order as the route_items. So: route_items[ route_item_count ].szItemName <-> item.szPrgName -> CatalystProgram.FsPrgRouteHeader.ProgItemName
        public ArrayList catalyst_programs; //of CatalystProgram


        public void save(string filename)
        {
            // Set before the checksum and before the header is written, so the header agrees with
            // the program section count that load compares against it.
            header.nPrgCnt = catalyst_programs.Count;

            Trace.Assert(header.nPrgCnt > 0, "no programs found!");  

            // write (to memory for crc) items
            MemoryStream mem = new MemoryStream();
            // This buffer only feeds the checksum; its bytes are never copied into the file.
            BinaryWriter memWriter = new BinaryWriter(mem,
                new System.Text.UnicodeEncoding());

            foreach (ItemMultiSect item in route_items)
            {
                write_object(item, memWriter);
            }

            foreach (CatalystProgram program in catalyst_programs)
            {
                write_object(program.header, memWriter);
            }


            CRC32.init();
            // The checksum covers all section items, then each program's header in list order, but
            // not the programs' route items or the header itself.
            header.nCRC32 = CRC32.calc_crc32(mem.ToArray());

            System.IO.FileStream file = new System.IO.FileStream(filename, FileMode.Create);
            BinaryWriter writer = new BinaryWriter(file,
                  new System.Text.UnicodeEncoding());
   
            // 1. start
            write_uhstart(7000, 100, 3, writer);

            // 2. header
            write_uhobject(6010, 100, 1, typeof(HeaderMultiSect), writer);
            write_object(header, writer);

            // 3. catalyst route items
            write_uhobject(6020, 100, route_items.Count, typeof(ItemMultiSect), writer);
            Trace.Assert(route_items.Count > 0, filename + " doesn't contain route items");
            foreach (ItemMultiSect item in route_items)
            {
                write_object(item, writer);
            }

            // 4. catalyst program
            write_uhobject(-1000, 100, catalyst_programs.Count, 2, writer);

            foreach (CatalystProgram program in catalyst_programs)
            {
                // Each program is written as two nested sections: its route header, then its route
                // items with their count.
                write_uhobject(1010, 100, 1, typeof(CatalystProgram.FsPrgRouteHeader), writer);
                write_object(program.header, writer);

                write_uhobject(1020, 100, program.route_items.Count, typeof(CatalystProgram.FsPrgRouteItem), writer);
                foreach (CatalystProgram.FsPrgRouteItem item in program.route_items)
                {                               
                    write_object(item, writer);
                }
            }


            writer.Close();
            file.Close();
        }

        public static CatalystMultisession load(string filename)
        {
            CatalystMultisession catalyst = new CatalystMultisession();

            FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
            BinaryReader readStream = new BinaryReader(fileStream,
                  new System.Text.UnicodeEncoding());

            try
            {
                // Too short for the start marker, the header section and the header: refused.
                if (fileStream.Length < System.Runtime.InteropServices.Marshal.SizeOf(typeof(UhStart)) + System.Runtime.InteropServices.Marshal.SizeOf(typeof(UhObject)) + System.Runtime.InteropServices.Marshal.SizeOf(typeof(HeaderMultiSect)))
                {
                    return null;
                }
                UhStart uhstart =
                    (UhStart)read_object(readStream, typeof(UhStart));
                // Any other type, version or section count means the file is refused.
                if (uhstart.nType != 7000 || uhstart.nVersion != 100 || uhstart.nHObjectCount != 3)
                {
                    return null;
                }

                UhObject uhobject = new UhObject();
                uhobject = (UhObject)read_object(readStream, uhobject.GetType());
                // The item length must equal the current marshalled header size of 604, so a file
                // written with a different struct layout is refused.
                if (uhobject.nType != 6010 || uhobject.nVersion != 100 || uhobject.nItemsCount != 1 ||
                    uhobject.nItemLength != System.Runtime.InteropServices.Marshal.SizeOf(typeof(HeaderMultiSect)))
                {
                    return null;
                }
                catalyst.header = (HeaderMultiSect)read_object(readStream, typeof(HeaderMultiSect));


                uhobject = (UhObject)read_object(readStream, uhobject.GetType());
                // Unlike the header section, the count is not checked here; it is taken from the
                // file and may be zero.
                if (uhobject.nType != 6020 || uhobject.nVersion != 100 ||
                    uhobject.nItemLength != System.Runtime.InteropServices.Marshal.SizeOf(typeof(ItemMultiSect)))
                {
                    return null;
                }
                catalyst.route_items = new ArrayList();
                for (int i = 0; i < uhobject.nItemsCount; i++)
                {
                    catalyst.route_items.Add(read_object(readStream, typeof(ItemMultiSect)));
                }

                uhobject = (UhObject)read_object(readStream, uhobject.GetType());
                // The program section must announce exactly the number of programs the header
                // claims.
                if (uhobject.nType != -1000 || uhobject.nVersion != 100 ||
                    uhobject.nItemsCount != catalyst.header.nPrgCnt ||
                    uhobject.nItemLength != 2
                    )
                {
                    return null;
                }

                catalyst.catalyst_programs = new ArrayList();
                for (int i = 0; i < catalyst.header.nPrgCnt; i++)
                {
                    // A program the reader refuses makes the whole multisession refused.
                    CatalystProgram program = CatalystProgram.get_from_stream(readStream);
                    if (program == null)
                    {
                        return null;
                    }
                    catalyst.catalyst_programs.Add(program);
                }
            }
            finally
            {
                // Runs on every exit, including the early null returns, so the file is closed in
                // all cases.
                readStream.Close();
                fileStream.Close();
            }

            // Checked only after a full successful read; an empty section item list still gets
            // this far because its count was not checked above.
            Trace.Assert(catalyst.route_items.Count > 0, "no routeitem found in file "+filename);

            return catalyst;
        }
    }
}
