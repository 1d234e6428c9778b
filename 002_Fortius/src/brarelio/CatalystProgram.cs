/*
 * Reads and writes Catalyst training programs, each a route header followed by a list of route
 * items, with every section introduced by a UhObject header. save recomputes the route checksum
 * with update_crc and then writes a start marker announcing two sections. load checks that marker
 * and passes the rest of the stream to get_from_stream. get_from_stream reads only the two
 * sections and no start marker, which lets the multi-session readers in CatalystOpponent call it
 * once per embedded program.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;

using Fortius.brarelio;

namespace Fortius.brarelio
{
    /// <summary>
    /// Holds one program. route_items must contain only FsPrgRouteItem values, because update_crc
    /// and save cast every element to that type.
    /// </summary>
    public class CatalystProgram : BrarelioFile
    {
        /// <summary>
        /// Declared as a class with sequential, byte-packed layout so that it marshals like a
        /// struct. Marshal.SizeOf of it is the item length that get_from_stream and the run readers
        /// require.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        public class FsPrgRouteHeader
        {
            public UInt32           nCheckSum;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst=17)]              public string      programName;  
            public Int32            nTypeProgram;  
            public Int32            nTypeDistTime; 
            public double           fTotalDistTime;
            public double           fEnergyCons;
            public float            fAltitudeStart;
            public Int32            nBrakeCategory;

            public FsPrgRouteHeader()
            {
            }
            /// <summary>
            /// Maps device program types to header codes: power gives 0, slope 1 and heart 2, while
            /// distance steps give 1 and time steps 0. Any other value leaves the field at its
            /// default 0. fAltitudeStart and nBrakeCategory are not set here and also stay 0.
            /// </summary>
            public FsPrgRouteHeader(BrarelioUsbDllWrapper.tBrarelioUSB_Prog prog, UInt32 crc32)
            {
                nCheckSum       = crc32;
                programName     = prog.sHdr.szProgName;
                switch (prog.sHdr.ucProgType)
                {
                    case BrarelioUsbDllWrapper.TACXUSB_PROGTYPE.POWER:  nTypeProgram = 0;   break;
                    case BrarelioUsbDllWrapper.TACXUSB_PROGTYPE.SLOPE:  nTypeProgram = 1;   break;
                    case BrarelioUsbDllWrapper.TACXUSB_PROGTYPE.HEART:  nTypeProgram = 2;   break;
                }
                switch (prog.sHdr.ucProgStep)
                {
                    case BrarelioUsbDllWrapper.TACXUSB_PROGSTEP.DIST:   nTypeDistTime = 1;  break;
                    case BrarelioUsbDllWrapper.TACXUSB_PROGSTEP.TIME:   nTypeDistTime = 0;  break;
                }
                fTotalDistTime = prog.sHdr.ulLength;
                fEnergyCons = 0;
            }
        }
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FsPrgRouteItem
        {
            public float            fValueDistTime;
            public float            fLevel;
            public float            fRollingFriction;
        }

        public CatalystProgram.FsPrgRouteHeader     header;
        public ArrayList                            route_items;

        /// <summary>
        /// Serializes the route items into a memory buffer in the same layout save writes and
        /// stores the CRC of those bytes in the header. It has to run after route_items change and
        /// before the header is written.
        /// </summary>
        public void update_crc()
        {
            MemoryStream    sub_stream  = new MemoryStream(); 
            BinaryWriter    w           = new BinaryWriter(sub_stream, Encoding.Unicode);
            
            foreach (FsPrgRouteItem item in route_items)
            {
                write_object(item, w);
            }
            CRC32.init();
            header.nCheckSum = CRC32.calc_crc32(sub_stream.ToArray());
        }

        public void save(string filename)
        {
            update_crc();

            FileStream                  f           = new FileStream(filename, FileMode.Create);
            BinaryWriter                w           = new BinaryWriter(f, Encoding.Unicode);

            // Mark start of program catalyst structure
            write_uhstart(1000, BrarelioFile.BRARELIO_CATALYST_VERSION, 2, w);

            write_uhobject(BRARELIO_CAT_PRG_ROUTE_SECT, BrarelioFile.BRARELIO_CATALYST_VERSION, 1, typeof(CatalystProgram.FsPrgRouteHeader), w);
            write_object(header, w);

            write_uhobject(BRARELIO_CAT_PRG_ROUTE_ITEM, BrarelioFile.BRARELIO_CATALYST_VERSION, route_items.Count, typeof(CatalystProgram.FsPrgRouteItem), w);
            foreach (FsPrgRouteItem item in route_items)
            {
                write_object(item, w);
            }
            w.Close();
            f.Close();
        }

        public static CatalystProgram load(string filename)
        {
            Trace.WriteLine("read_catalyst_program "+filename);
            Trace.Flush();
            
            FileStream          f       = new FileStream(filename, FileMode.Open, FileAccess.Read);
            BinaryReader        r       = new BinaryReader(f, System.Text.Encoding.Unicode);
            // A file too short for the start marker, both section headers and the route header
            // is refused before any of them is read.
            if (!fits_in_stream(r, 1, Marshal.SizeOf(typeof(UhStart)) + 2 * Marshal.SizeOf(typeof(UhObject)) + Marshal.SizeOf(typeof(FsPrgRouteHeader))))
            {
                r.Close();
                return null;
            }
            UhStart             header_ustart = (UhStart) read_object(r, typeof(UhStart));
            // Program files announce exactly two sections, so a file with another type, version or
            // section count is refused here.
            if ((header_ustart.nType    != 1000) ||
                (header_ustart.nVersion != BrarelioFile.BRARELIO_CATALYST_VERSION) ||
                (header_ustart.nHObjectCount != 2))
                return null;
            
            CatalystProgram     result  = get_from_stream(r);
            r.Close();
            f.Close();

            Trace.WriteLine("read_catalyst_program: file closed: "+filename);
            Trace.Flush();

            return result;
        }
        /// <summary>
        /// Expects the stream at a route-section header holding one FsPrgRouteHeader, followed by a
        /// route-item section. Returns null on any mismatch and leaves the stream wherever the
        /// failed check stopped it.
        /// </summary>
        public static CatalystProgram get_from_stream(BinaryReader r)
        {
            CatalystProgram                 result     = new CatalystProgram();
            UhObject                        header_un_object= (UhObject) read_object(r, typeof(UhObject));
            int                             inv_object_type = header_un_object.nType;
            int                             inv_version     = header_un_object.nVersion;
            int                             count           = header_un_object.nItemsCount;

            if ((inv_object_type != BrarelioFile.BRARELIO_CAT_PRG_ROUTE_SECT) || 
                (inv_version != BrarelioFile.BRARELIO_CATALYST_VERSION) ||
                (count != 1) ||
                (header_un_object.nItemLength != Marshal.SizeOf(typeof(FsPrgRouteHeader))))
                return null;

            result.header = (FsPrgRouteHeader) read_object(r, typeof(FsPrgRouteHeader));
            
            header_un_object = (UhObject) read_object(r, typeof(UhObject));
            inv_object_type  = header_un_object.nType;
            inv_version      = header_un_object.nVersion;
            count            = header_un_object.nItemsCount;
            if ((inv_object_type   != BrarelioFile.BRARELIO_CAT_PRG_ROUTE_ITEM) || 
                (inv_version != BrarelioFile.BRARELIO_CATALYST_VERSION) ||
                (header_un_object.nItemLength != Marshal.SizeOf(typeof(FsPrgRouteItem)))) 
                return null;

            // The count is bounded before reading, so a damaged count is refused: 50 items of the
            // 12-byte FsPrgRouteItem need 600 bytes left.
            if (!fits_in_stream(r, count, header_un_object.nItemLength))
                return null;

            result.route_items          = new ArrayList();
            for(int i=0; i<count; i++)
                result.route_items.Add(read_object(r, typeof(FsPrgRouteItem)));

            return result;
        }

        /// <summary>
        /// Same check as in CatalystOpponent. Negative sizes fail and streams that cannot seek
        /// pass. Otherwise the byte total is compared in long arithmetic with the bytes left after
        /// the current position.
        /// </summary>
        private static bool fits_in_stream(BinaryReader r, long count, long item_length)
        {
            if ((count < 0) || (item_length < 0))
                return false;
            if (!r.BaseStream.CanSeek)
                return true;
            return count * item_length <= r.BaseStream.Length - r.BaseStream.Position;
        }
    } // class
} // namespace
