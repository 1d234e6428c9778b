/*
 * Reads and writes recorded trainer runs in the Catalyst run format, which is a chain of sections.
 * Each section is introduced by a UhObject header giving its type, version, item count and item
 * length. load checks the UhStart marker and looks at the first section header, then hands the
 * reader, placed just past that header, to read_cat_run for a single-program run or to
 * read_mrlv_run or read_mpgm_run for a multi-session run. Each reader fills the public fields in
 * file order and returns null as soon as a section header does not match. save goes the other way
 * and turns a device trip into a single-program run file.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using System.Runtime.InteropServices;

using Fortius.brarelio;

namespace Fortius.brarelio
{
    /// <summary>
    /// Holds one run read from a file: its route, the run header, the cyclist, the memo and the
    /// logged samples. Single-program runs fill route_header, route_sect and route_items.
    /// Multi-session runs leave those at their defaults and fill multisession instead. run_header,
    /// cyclist, memo and run_items are filled on every reading path.
    /// </summary>
    public class CatalystOpponent : BrarelioFile
    {
        /// <summary>
        /// Run header of section version 110, laid out byte for byte with Pack=1 so that
        /// Marshal.SizeOf equals the item length stored in the file. The readers use that size to
        /// tell it apart from FsCaRunHeader_v100. The strings are fixed-size UTF-16 buffers of 21,
        /// 11 and 17 characters, so longer text is cut to fit when marshalled.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        public struct FsCaRunHeader
        {
            public DateStruct       runDate;
            public float            timeFrequency;
            public double           runDistance;
            public double           runTimeSeconds;
            public int              endSampleCount;
            public UInt32           runFlags;
            public byte             hfMin;
            public byte             hfMax;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst=21)]         public string         szFeeling;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst=11)]          public string         szTemperature;
            public BrarelioUsbDllWrapper.tBrarelioUSB_BrakeInfo    brarelioUSB_BrakeInfo;
            public BrarelioUsbDllWrapper.tBrarelioUSB_CalData brarelioUSB_CalData;
            public BrarelioUsbDllWrapper.tBrarelioUSB_VRParam brarelioUSB_VRParam;
            public int              nLazyMode;
            public int              nVRParamExt;
            public int              nRLVflags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst=17)]          public string         szProgFileName;
        }
        /// <summary>
        /// Version 100 run header. It is identical to FsCaRunHeader up to nRLVflags but has no
        /// trailing program file name, so it is 17 UTF-16 characters (34 bytes) shorter. The
        /// readers widen it into FsCaRunHeader, and save writes this form.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        public struct FsCaRunHeader_v100
        {
            public DateStruct       runDate;
            public float            timeFrequency;
            public double           runDistance;
            public double           runTimeSeconds;
            public int              endSampleCount;
            public UInt32           runFlags;
            public byte             hfMin;
            public byte             hfMax;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst=21)]         public string         szFeeling;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst=11)]          public string         szTemperature;
            public BrarelioUsbDllWrapper.tBrarelioUSB_BrakeInfo    brarelioUSB_BrakeInfo;
            public BrarelioUsbDllWrapper.tBrarelioUSB_CalData brarelioUSB_CalData;
            public BrarelioUsbDllWrapper.tBrarelioUSB_VRParam brarelioUSB_VRParam;
            public int              nLazyMode;
            public int              nVRParamExt;
            public int              nRLVflags;
        }
        /// <summary>
        /// One logged sample, 10 bytes with Pack=1 (a 4-byte float, two bytes and two shorts). The
        /// readers size-check the log section against this struct and bound the sample count with
        /// it, so adding a field changes the file format.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FsCaLogItem
        {
            public float            position;               // Meters travelled
            public byte             heartRate;              // Heart rate in BPM
            public byte             cadence;                // Cadence in RPM
            public short            wattage;                // Power in watts * 10
            public short            speed;                  // Speed in kmh * 10
        }

        /// <summary>
        /// Route header of a single-program run; it stays null for multi-session runs because
        /// FsPrgRouteHeader is a class.
        /// </summary>
        public CatalystProgram.FsPrgRouteHeader   route_header;
        /// <summary>
        /// RLV route section of a single-program run; it is left as a freshly constructed default
        /// value when the file's RLV section is empty.
        /// </summary>
        public RlvProgram.RlvItemRouteSect        route_sect;
        /// <summary>
        /// Boxed FsPrgRouteItem values of a single-program run; the multi-session readers keep
        /// their route items inside multisession instead.
        /// </summary>
        public ArrayList                          route_items;
        public Cyclist.FsCyclist                  cyclist;
        public FsCaRunHeader                      run_header;
        /// <summary>
        /// Logged samples as boxed FsCaLogItem values, in file order.
        /// </summary>
        public ArrayList                          run_items;
        public string                             memo;
        /// <summary>
        /// Set only by the multi-session readers, so null marks a single-program run.
        /// </summary>
        public CatalystMultisession               multisession = null;

        /// <summary>
        /// Tells whether count items of item_length bytes can still be read, so that a corrupt
        /// count is refused before a loop tries to read it. Negative values fail, and a stream that
        /// cannot seek passes unchecked. The product is taken in long, so two large int header
        /// values cannot overflow. For example, 1000 log items of 10 bytes need at least 10000
        /// bytes left after the current position.
        /// </summary>
        private static bool fits_in_stream(BinaryReader r, long count, long item_length)
        {
            if ((count < 0) || (item_length < 0))
                return false;
            if (!r.BaseStream.CanSeek)
                return true;
            return count * item_length <= r.BaseStream.Length - r.BaseStream.Position;
        }

        /// <summary>
        /// Opens the file, checks the start marker and the first section header, and picks a
        /// reader. The chosen reader starts right after that first section header, which load has
        /// already consumed. Returns null for an unknown start type, version or layout, and also
        /// whenever the chosen reader returns null.
        /// </summary>
        public static CatalystOpponent load(string filename)
        {
            CatalystOpponent    result      = new CatalystOpponent();
            FileStream          f           = new FileStream(filename, FileMode.Open, FileAccess.Read);
            // UTF-16 decoding is what lets the readers halve a byte length to get a character
            // count for read_string.
            BinaryReader        r           = new BinaryReader(f, Encoding.Unicode);
            UhStart             header_un_start;
            UhObject            header_un_object;
            int                 count;
            int                 inv_object_type;
            int                 inv_version;

            // The start marker comes first. Its nHObjectCount is kept and used further down to
            // tell the two multi-session layouts apart.
            header_un_start  = (UhStart) read_object(r, typeof(UhStart));
            inv_object_type  = header_un_start.nType;
            inv_version      = header_un_start.nVersion;

            if (inv_object_type != BRARELIO_MULTI_START)
                return null;
            if (inv_version  != 100 && inv_version  != 110)
                return null;

            header_un_object = (UhObject) read_object(r, typeof(UhObject));
            inv_object_type  = header_un_object.nType;
            inv_version      = header_un_object.nVersion;
            count            = header_un_object.nItemsCount;

            // A route-section header that holds exactly one FsPrgRouteHeader marks a
            // single-program run, and read_cat_run reads its payload.
            if ((inv_object_type == BRARELIO_CAT_PRG_ROUTE_SECT) &&
                ((inv_version  == 100) || (inv_version  == 110)) &&
                (count         == 1) &&
                (header_un_object.nItemLength == Marshal.SizeOf(typeof(CatalystProgram.FsPrgRouteHeader))))
            {
                result = read_cat_run(r);
            } 
            else if ( (inv_object_type == BRARELIO_CAT_RUN_MULTISESSION_HEADER) && 
                      ((inv_version  == 100) || (inv_version  == 110)) && 
                      (   count         == 1) && 
                      (header_un_object.nItemLength == Marshal.SizeOf(typeof(CatalystMultisession.HeaderMultiSect))))  
            {
                // Multi-session files are told apart only by the object count in the start marker:
                // 10 selects read_mrlv_run, 8 or 9 selects read_mpgm_run, and any other count is
                // refused.
                if (header_un_start.nHObjectCount == 10)    result = read_mrlv_run(r);
                else if ((header_un_start.nHObjectCount == 9) || (header_un_start.nHObjectCount == 8))  result = read_mpgm_run(r);
                else   return null;
            }
            else
            {
                return null;
            }

            r.Close();
            f.Close();

            return result;
        }

        /// <summary>
        /// Reads the rest of a single-program run, with the stream placed just past the first
        /// route-section header. Sections must come in this order: route header, RLV route section,
        /// route items, an optional RLV header, run header, cyclist, memo and log. Any mismatch in
        /// type, version, count or item length returns null and leaves the stream wherever it
        /// stopped.
        /// </summary>
        public static CatalystOpponent read_cat_run(BinaryReader r)
        {
            // Read parts of catalyst route
            CatalystOpponent    result      = new CatalystOpponent();
            UhObject            header_un_object;
            int                 count;
            int                 inv_object_type;
            int                 inv_version;

            result.route_header     = (CatalystProgram.FsPrgRouteHeader) read_object(r, typeof(CatalystProgram.FsPrgRouteHeader));

            header_un_object        = (UhObject) read_object(r, typeof(UhObject));
            result.route_sect       = new RlvProgram.RlvItemRouteSect();
            // An RLV section declared with item length 0 is empty and has no payload, and
            // route_sect then keeps its default value. A non-empty section must match
            // RlvItemRouteSect exactly in type, version and size.
            if (header_un_object.nItemLength != 0)
            {
                inv_object_type = header_un_object.nType;
                inv_version     = header_un_object.nVersion;
                if (inv_object_type != BRARELIO_RLV_PRG_ROUTE_SECT)               return null;
                if (inv_version     != BRARELIO_RLV_PRG_ROUTE_SECT_VERSION)       return null;
                if (header_un_object.nItemLength != Marshal.SizeOf(typeof(RlvProgram.RlvItemRouteSect))) return null;

                result.route_sect = (RlvProgram.RlvItemRouteSect) read_object(r, typeof(RlvProgram.RlvItemRouteSect));
            }

            header_un_object        = (UhObject) read_object(r, typeof(UhObject));
            inv_object_type         = header_un_object.nType;
            inv_version             = header_un_object.nVersion;
            count                   = header_un_object.nItemsCount;
            // Route items here accept only version 100. Programs inside multi-session runs go
            // through CatalystProgram.get_from_stream, which checks against
            // BRARELIO_CATALYST_VERSION instead.
            if ((inv_object_type    != BRARELIO_CAT_PRG_ROUTE_ITEM) ||
                (inv_version        != 100) ||
                (header_un_object.nItemLength != Marshal.SizeOf(typeof(CatalystProgram.FsPrgRouteItem))))
                return null;
            // The bound is checked before the list is built, so a huge or negative count from a
            // damaged file is refused instead of being read item by item. For example, 50 items of
            // the 12-byte FsPrgRouteItem need 600 bytes left.
            if (!fits_in_stream(r, count, header_un_object.nItemLength))
                return null;

            result.route_items          = new ArrayList();
            for(int i=0; i<count; i++)
                result.route_items.Add(read_object(r, typeof(CatalystProgram.FsPrgRouteItem)));

            header_un_object = (UhObject) read_object(r, typeof(UhObject));
            // An embedded RLV header may sit between the route items and the run header. It is
            // read and dropped, and the next section header is fetched, so both paths reach the
            // run-header check with header_un_object describing the same section.
            if ((header_un_object.nType == BRARELIO_OBJECT_RLV_PRG_START) &&
                (header_un_object.nVersion == 100) &&
                (header_un_object.nItemsCount == 1) &&
                (header_un_object.nItemLength == Marshal.SizeOf(typeof(RlvProgram.RlvHeader))))
            {  // Get rid of RLV part of the catalyst program. (Catalyst programs can include RLV's....)
                RlvProgram.RlvHeader                skip;

                skip            = (RlvProgram.RlvHeader) read_object(r, typeof(RlvProgram.RlvHeader));

                header_un_object = (UhObject) read_object(r, typeof(UhObject));
            }

            // Version 100 run headers are widened field by field into FsCaRunHeader, and
            // szProgFileName, the only field they lack, is set to an empty string. Version and
            // item length must both match, so a version-110 tag carrying the old length is
            // refused.
            if ((header_un_object.nType == BRARELIO_CAT_RUN_INFO) &&         // 3010
                (header_un_object.nVersion == 100) &&
                (header_un_object.nItemsCount == 1) &&
                (header_un_object.nItemLength == Marshal.SizeOf(typeof(FsCaRunHeader_v100))))
            {   // CatRun(v100)
                FsCaRunHeader_v100              old_header;

                old_header = (FsCaRunHeader_v100) read_object(r, typeof(FsCaRunHeader_v100));
                result.run_header.runDate       = old_header.runDate;
                result.run_header.timeFrequency = old_header.timeFrequency;
                result.run_header.runDistance   = old_header.runDistance;
                result.run_header.runTimeSeconds= old_header.runTimeSeconds;
                result.run_header.endSampleCount= old_header.endSampleCount;
                result.run_header.runFlags      = old_header.runFlags;
                result.run_header.hfMin         = old_header.hfMin;
                result.run_header.hfMax         = old_header.hfMax;
                result.run_header.szFeeling     = old_header.szFeeling;
                result.run_header.szTemperature = old_header.szTemperature;
                result.run_header.brarelioUSB_BrakeInfo = old_header.brarelioUSB_BrakeInfo;
                result.run_header.brarelioUSB_CalData = old_header.brarelioUSB_CalData;
                result.run_header.brarelioUSB_VRParam = old_header.brarelioUSB_VRParam;
                result.run_header.nLazyMode     = old_header.nLazyMode;
                result.run_header.nVRParamExt   = old_header.nVRParamExt;
                result.run_header.nRLVflags     = old_header.nRLVflags;
                result.run_header.szProgFileName= "";
            }
            else if ((header_un_object.nType == BRARELIO_CAT_RUN_INFO) &&    // 3010
                (header_un_object.nVersion == 110) &&
                (header_un_object.nItemsCount == 1) && 
                (header_un_object.nItemLength == Marshal.SizeOf(typeof(FsCaRunHeader))))
            {   // CatRun(v110)
                result.run_header = (FsCaRunHeader) read_object(r, typeof(FsCaRunHeader));
            }        
            else
                return null;

            // Runs whose flags include RUN_FLAG_CAT_PERFORMED_RUN are refused, so only runs
            // without that bit load as an opponent.
            if ((result.run_header.runFlags & RUN_FLAG_CAT_PERFORMED_RUN) != 0x00000000)
                return null;

            header_un_object = (UhObject) read_object(r, typeof(UhObject));
            inv_object_type  = header_un_object.nType;
            inv_version      = header_un_object.nVersion;
            count            = header_un_object.nItemsCount;
            if ((inv_object_type != BRARELIO_CYCLIST) ||
                (inv_version     != 100) ||
                (count           != 1) ||
                (header_un_object.nItemLength != Marshal.SizeOf(typeof(Cyclist.FsCyclist))))  
                return null;

            result.cyclist = (Cyclist.FsCyclist) read_object(r, typeof(Cyclist.FsCyclist));

            header_un_object = (UhObject) read_object(r, typeof(UhObject));
            inv_object_type  = header_un_object.nType;
            inv_version      = header_un_object.nVersion;
            count            = header_un_object.nItemsCount;
            if ((inv_object_type != BRARELIO_FS_MEMO) || 
                (inv_version != 100) ||
                (count != 1))
                return null;

            if (!fits_in_stream(r, 1, header_un_object.nItemLength))
                return null;
            // nItemLength counts bytes and the reader decodes UTF-16, so the byte count is halved
            // before read_string: a 40-byte memo is asked for as 20. The fits_in_stream call above
            // bounds the byte count first.
            result.memo      = read_string(r, header_un_object.nItemLength / 2);

            header_un_object = (UhObject) read_object(r, typeof(UhObject));
            inv_object_type  = header_un_object.nType;
            inv_version      = header_un_object.nVersion;
            count            = header_un_object.nItemsCount;
            // Here the size bound is checked before the type, and both checks must pass. A version
            // 100 log must use the 10-byte FsCaLogItem exactly.
            if (!fits_in_stream(r, count, header_un_object.nItemLength))
                return null;
            if ((inv_object_type   != BRARELIO_CAT_RUN_LOG_HEADER) || 
                (inv_version       != 100) ||
                (header_un_object.nItemLength != Marshal.SizeOf(typeof(FsCaLogItem)))) 
                return null;

            result.run_items = new ArrayList();
            for(int i=0; i<count; i++)
                result.run_items.Add(read_object(r, typeof(FsCaLogItem)));

            return result;
        }
        /// <summary>
        /// Reads a multi-session run that load chose because the start marker announced ten section
        /// headers, starting after the multi-session section header. After the multi-session header
        /// and info items it reads nPrgCnt embedded programs, each in the layout
        /// CatalystProgram.get_from_stream expects. It then skips an optional RLV header and reads
        /// the run header, cyclist, memo, a discarded run-info text section and a version-110 log.
        /// </summary>
        public static CatalystOpponent read_mrlv_run(BinaryReader r)
        {
            // Read Catalyst Multi Session run
            CatalystOpponent    result      = new CatalystOpponent();
            UhObject            header_un_object;
            int                 count;
            int                 inv_object_type;
            int                 inv_version;

            // The multi-session header payload follows directly after the section header that load
            // consumed, and its nPrgCnt drives the program loop below.
            result.multisession             = new CatalystMultisession();
            result.multisession.header      = (CatalystMultisession.HeaderMultiSect) read_object(r, typeof(CatalystMultisession.HeaderMultiSect));

            header_un_object = (UhObject) read_object(r, typeof(UhObject));
            inv_object_type  = header_un_object.nType;
            inv_version      = header_un_object.nVersion;
            count            = header_un_object.nItemsCount;
            if ((inv_object_type   != BRARELIO_CAT_RUN_MULTISESSION_INFO) || 
                (inv_version       != 100) ||
                (header_un_object.nItemLength != Marshal.SizeOf(typeof(CatalystMultisession.ItemMultiSect)))) 
                return null;

            // The info item count is not required to be 1; it is only bounded by the bytes left
            // before the items are read.
            if (!fits_in_stream(r, count, header_un_object.nItemLength))
                return null;
            result.multisession.route_items = new ArrayList();
            for(int i=0; i<count; i++)
                result.multisession.route_items.Add(read_object(r, typeof(CatalystMultisession.ItemMultiSect)));

            result.multisession.catalyst_programs = new ArrayList();
            // The program count comes from the multi-session header rather than from a section
            // header, so the programs follow one another with no count of their own. Each call
            // leaves the stream at the start of whatever comes next.
            for (int i=0; i<result.multisession.header.nPrgCnt; i++)
            {
                CatalystProgram     catalyst_program;
                
                catalyst_program = CatalystProgram.get_from_stream(r);
                result.multisession.catalyst_programs.Add(catalyst_program);
            }

            // As in read_cat_run, an embedded RLV header is read and dropped, and the following
            // section header takes its place.
            header_un_object = (UhObject) read_object(r, typeof(UhObject));
            if ((header_un_object.nType == BRARELIO_OBJECT_RLV_PRG_START) &&
                (header_un_object.nVersion == 100) &&
                (header_un_object.nItemsCount == 1) &&
                (header_un_object.nItemLength == Marshal.SizeOf(typeof(RlvProgram.RlvHeader))))
            {  // Get rid of RLV part of the catalyst program. (Catalyst programs can include RLV's....)
                RlvProgram.RlvHeader                skip;

                skip            = (RlvProgram.RlvHeader) read_object(r, typeof(RlvProgram.RlvHeader));

                header_un_object = (UhObject) read_object(r, typeof(UhObject));
            }

            if ((header_un_object.nType == BRARELIO_CAT_RUN_INFO) &&         // 3010
                (header_un_object.nVersion == 100) &&
                (header_un_object.nItemsCount == 1) &&
                (header_un_object.nItemLength == Marshal.SizeOf(typeof(FsCaRunHeader_v100))))
            {   // CatRun(v100)
                FsCaRunHeader_v100              old_header;

                old_header = (FsCaRunHeader_v100) read_object(r, typeof(FsCaRunHeader_v100));
                result.run_header.runDate       = old_header.runDate;
                result.run_header.timeFrequency = old_header.timeFrequency;
                result.run_header.runDistance   = old_header.runDistance;
                result.run_header.runTimeSeconds= old_header.runTimeSeconds;
                result.run_header.endSampleCount= old_header.endSampleCount;
                result.run_header.runFlags      = old_header.runFlags;
                result.run_header.hfMin         = old_header.hfMin;
                result.run_header.hfMax         = old_header.hfMax;
                result.run_header.szFeeling     = old_header.szFeeling;
                result.run_header.szTemperature = old_header.szTemperature;
                result.run_header.brarelioUSB_BrakeInfo = old_header.brarelioUSB_BrakeInfo;
                result.run_header.brarelioUSB_CalData = old_header.brarelioUSB_CalData;
                result.run_header.brarelioUSB_VRParam = old_header.brarelioUSB_VRParam;
                result.run_header.nLazyMode     = old_header.nLazyMode;
                result.run_header.nVRParamExt   = old_header.nVRParamExt;
                result.run_header.nRLVflags     = old_header.nRLVflags;
                result.run_header.szProgFileName= "";
            }
            else if ((header_un_object.nType == BRARELIO_CAT_RUN_INFO) &&    // 3010
                (header_un_object.nVersion == 110) &&
                (header_un_object.nItemsCount == 1) && 
                (header_un_object.nItemLength == Marshal.SizeOf(typeof(FsCaRunHeader))))
            {   // CatRun(v110)
                result.run_header = (FsCaRunHeader) read_object(r, typeof(FsCaRunHeader));
            }        
            else
                return null;

            if ((result.run_header.runFlags & RUN_FLAG_CAT_PERFORMED_RUN) != 0x00000000)
                return null;

            header_un_object = (UhObject) read_object(r, typeof(UhObject));
            inv_object_type  = header_un_object.nType;
            inv_version      = header_un_object.nVersion;
            count            = header_un_object.nItemsCount;
            if ((inv_object_type != BRARELIO_CYCLIST) ||
                (inv_version     != 100) ||
                (count           != 1) ||
                (header_un_object.nItemLength != Marshal.SizeOf(typeof(Cyclist.FsCyclist))))  
                return null;

            result.cyclist = (Cyclist.FsCyclist) read_object(r, typeof(Cyclist.FsCyclist));

            header_un_object = (UhObject) read_object(r, typeof(UhObject));
            inv_object_type  = header_un_object.nType;
            inv_version      = header_un_object.nVersion;
            count            = header_un_object.nItemsCount;
            if ((inv_object_type != BRARELIO_FS_MEMO) || 
                (inv_version != 100) ||
                (count != 1))
                return null;

            if (!fits_in_stream(r, 1, header_un_object.nItemLength))
                return null;
            result.memo      = read_string(r, header_un_object.nItemLength / 2);

            header_un_object = (UhObject) read_object(r, typeof(UhObject));
            inv_object_type  = header_un_object.nType;
            inv_version      = header_un_object.nVersion;
            // The run-info section is read as text and dropped. Only its type and version are
            // checked, and its total byte size is bounded before the read.
            if ((inv_object_type != BRARELIO_CAT_RUN_RUN_INFO_ITEM) || 
                (inv_version != 100))
                return null;
            if (!fits_in_stream(r, header_un_object.nItemsCount, header_un_object.nItemLength))
                return null;

            // Reads nItemLength / 2 characters for each item: 3 items of 64 bytes request 32 × 3 =
            // 96 characters.
            read_string(r, header_un_object.nItemLength / 2 * header_un_object.nItemsCount);

            header_un_object = (UhObject) read_object(r, typeof(UhObject));
            inv_object_type  = header_un_object.nType;
            inv_version      = header_un_object.nVersion;
            count            = header_un_object.nItemsCount;
            // The multi-session log is tagged version 110 and its item length is not compared. The
            // bound below and the reads both use the 10-byte FsCaLogItem layout.
            if ((inv_object_type != BRARELIO_CAT_RUN_LOG_HEADER) || 
                (inv_version != 110))
                return null;
            if (!fits_in_stream(r, count, Marshal.SizeOf(typeof(FsCaLogItem))))
                return null;

            result.run_items = new ArrayList();
            for(int i=0; i<count; i++)
                result.run_items.Add(read_object(r, typeof(FsCaLogItem)));

            return result;
        }
        /// <summary>
        /// Reads a multi-session run that load chose because the start marker announced eight or
        /// nine section headers. It follows the read_mrlv_run layout with two differences: a -1000
        /// section must announce the programs before they are read, and no RLV header is accepted
        /// between the programs and the run header. It returns null if any embedded program fails
        /// to parse.
        /// </summary>
        public static CatalystOpponent read_mpgm_run(BinaryReader r)
        {
            // Read Catalyst Multi Session run
            CatalystOpponent    result      = new CatalystOpponent();
            UhObject            header_un_object;
            int                 count;
            int                 inv_object_type;
            int                 inv_version;

            result.multisession             = new CatalystMultisession();
            result.multisession.header      = (CatalystMultisession.HeaderMultiSect) read_object(r, typeof(CatalystMultisession.HeaderMultiSect));

            header_un_object = (UhObject) read_object(r, typeof(UhObject));
            inv_object_type  = header_un_object.nType;
            inv_version      = header_un_object.nVersion;
            count            = header_un_object.nItemsCount;
            if ((inv_object_type   != BRARELIO_CAT_RUN_MULTISESSION_INFO) || 
                (inv_version       != 100) ||
                (header_un_object.nItemLength != Marshal.SizeOf(typeof(CatalystMultisession.ItemMultiSect)))) 
                return null;

            if (!fits_in_stream(r, count, header_un_object.nItemLength))
                return null;
            result.multisession.route_items = new ArrayList();
            for(int i=0; i<count; i++)
                result.multisession.route_items.Add(read_object(r, typeof(CatalystMultisession.ItemMultiSect)));

            header_un_object = (UhObject) read_object(r, typeof(UhObject));
            inv_object_type  = header_un_object.nType;
            inv_version      = header_un_object.nVersion;
            count            = header_un_object.nItemsCount;
            // This section announces one 2-byte entry per embedded program, so its count has to
            // equal nPrgCnt. No entries follow it (CatalystMultisession.save writes none); the
            // programs come next.
            if ((inv_object_type   != -1000) || 
                (inv_version       != 100) ||
                (count             != result.multisession.header.nPrgCnt) ||
                (header_un_object.nItemLength != sizeof(UInt16))) 
                return null;

            result.multisession.catalyst_programs = new ArrayList();
            for (int i=0; i<result.multisession.header.nPrgCnt; i++)
            {
                CatalystProgram     catalyst_program;
                
                catalyst_program = CatalystProgram.get_from_stream(r);
                // A program that fails to parse stops the whole read, since the stream would not
                // be at the start of the next program.
                if (catalyst_program == null)
                    return null;
                result.multisession.catalyst_programs.Add(catalyst_program);
            }

            // The run header has to follow the last program directly; an RLV header in this place
            // fails the run-header check and returns null.
            header_un_object = (UhObject) read_object(r, typeof(UhObject));

            if ((header_un_object.nType == BRARELIO_CAT_RUN_INFO) &&         // 3010
                (header_un_object.nVersion == 100) &&
                (header_un_object.nItemsCount == 1) &&
                (header_un_object.nItemLength == Marshal.SizeOf(typeof(FsCaRunHeader_v100))))
            {   // CatRun(v100)
                FsCaRunHeader_v100              old_header;

                old_header = (FsCaRunHeader_v100) read_object(r, typeof(FsCaRunHeader_v100));
                result.run_header.runDate       = old_header.runDate;
                result.run_header.timeFrequency = old_header.timeFrequency;
                result.run_header.runDistance   = old_header.runDistance;
                result.run_header.runTimeSeconds= old_header.runTimeSeconds;
                result.run_header.endSampleCount= old_header.endSampleCount;
                result.run_header.runFlags      = old_header.runFlags;
                result.run_header.hfMin         = old_header.hfMin;
                result.run_header.hfMax         = old_header.hfMax;
                result.run_header.szFeeling     = old_header.szFeeling;
                result.run_header.szTemperature = old_header.szTemperature;
                result.run_header.brarelioUSB_BrakeInfo = old_header.brarelioUSB_BrakeInfo;
                result.run_header.brarelioUSB_CalData = old_header.brarelioUSB_CalData;
                result.run_header.brarelioUSB_VRParam = old_header.brarelioUSB_VRParam;
                result.run_header.nLazyMode     = old_header.nLazyMode;
                result.run_header.nVRParamExt   = old_header.nVRParamExt;
                result.run_header.nRLVflags     = old_header.nRLVflags;
                result.run_header.szProgFileName= "";
            }
            else if ((header_un_object.nType == BRARELIO_CAT_RUN_INFO) &&    // 3010
                (header_un_object.nVersion == 110) &&
                (header_un_object.nItemsCount == 1) && 
                (header_un_object.nItemLength == Marshal.SizeOf(typeof(FsCaRunHeader))))
            {   // CatRun(v110)
                result.run_header = (FsCaRunHeader) read_object(r, typeof(FsCaRunHeader));
            }        
            else
                return null;

            if ((result.run_header.runFlags & RUN_FLAG_CAT_PERFORMED_RUN) != 0x00000000)
                return null;

            header_un_object = (UhObject) read_object(r, typeof(UhObject));
            inv_object_type  = header_un_object.nType;
            inv_version      = header_un_object.nVersion;
            count            = header_un_object.nItemsCount;
            if ((inv_object_type != BRARELIO_CYCLIST) ||
                (inv_version     != 100) ||
                (count           != 1) ||
                (header_un_object.nItemLength != Marshal.SizeOf(typeof(Cyclist.FsCyclist))))  
                return null;

            result.cyclist = (Cyclist.FsCyclist) read_object(r, typeof(Cyclist.FsCyclist));

            header_un_object = (UhObject) read_object(r, typeof(UhObject));
            inv_object_type  = header_un_object.nType;
            inv_version      = header_un_object.nVersion;
            count            = header_un_object.nItemsCount;
            if ((inv_object_type != BRARELIO_FS_MEMO) || 
                (inv_version != 100) ||
                (count != 1))
                return null;

            if (!fits_in_stream(r, 1, header_un_object.nItemLength))
                return null;
            result.memo      = read_string(r, header_un_object.nItemLength / 2);

            header_un_object = (UhObject) read_object(r, typeof(UhObject));
            inv_object_type  = header_un_object.nType;
            inv_version      = header_un_object.nVersion;
            if ((inv_object_type != BRARELIO_CAT_RUN_RUN_INFO_ITEM) || 
                (inv_version != 100))
                return null;
            if (!fits_in_stream(r, header_un_object.nItemsCount, header_un_object.nItemLength))
                return null;

            read_string(r, header_un_object.nItemLength / 2 * header_un_object.nItemsCount);

            header_un_object = (UhObject) read_object(r, typeof(UhObject));
            inv_object_type  = header_un_object.nType;
            inv_version      = header_un_object.nVersion;
            count            = header_un_object.nItemsCount;
            if ((inv_object_type != BRARELIO_CAT_RUN_LOG_HEADER) || 
                (inv_version != 110))
                return null;
            if (!fits_in_stream(r, count, Marshal.SizeOf(typeof(FsCaLogItem))))
                return null;

            result.run_items = new ArrayList();
            for(int i=0; i<count; i++)
                result.run_items.Add(read_object(r, typeof(FsCaLogItem)));

            return result;
        }

        /// <summary>
        /// Writes a device trip as a single-program run file with seven sections: route header,
        /// empty RLV section, route items, version-100 run header, cyclist, empty memo and log. The
        /// route checksum is computed first because the route header that carries it is written
        /// before the items.
        /// </summary>
        public static void save(string filename, BrarelioUsbDllWrapper.tBrarelioUSB_TripMax trip)
        {
            MemoryStream memstr = new MemoryStream();
            BinaryWriter memw   = new BinaryWriter(memstr, System.Text.Encoding.Unicode);
            // The checksum covers every entry of the step array whose converted width is nonzero,
            // serialized as a route item into a separate memory stream.
            for (int i=0; i<trip.sTripHdr.sProg.sStep.Length; i++)
            {
                BrarelioUsbDllWrapper.tBrarelioUSB_ProgStep prog_step   = trip.sTripHdr.sProg.sStep[i];
                CatalystProgram.FsPrgRouteItem      prg         = new CatalystProgram.FsPrgRouteItem();

                // Time steps keep their width, and other steps store twice the width, so a width
                // of 500 becomes 1000.
                if (trip.sTripHdr.sProg.sHdr.ucProgStep == BrarelioUsbDllWrapper.TACXUSB_PROGSTEP.TIME)
                    prg.fValueDistTime          = prog_step.uiStepWidth;
                else
                    prg.fValueDistTime          = prog_step.uiStepWidth * 2;
                // Slope targets are divided by 10 (the device keeps tenths of a percent). For
                // example, 25 becomes 2.5. Other program types keep the target unchanged.
                if (trip.sTripHdr.sProg.sHdr.ucProgType == BrarelioUsbDllWrapper.TACXUSB_PROGTYPE.SLOPE)
                    prg.fLevel                  = prog_step.iTargetValue / 10.0f;
                else
                    prg.fLevel                  = prog_step.iTargetValue;
                prg.fRollingFriction        = 4;    // Catalyst Standard
                if (prg.fValueDistTime != 0)
                    BrarelioFile.write_object(prg, memw);
            }
            CRC32.init();
            UInt32      crc32       = CRC32.calc_crc32(memstr.ToArray());

            FileStream                  f               = new FileStream(filename, FileMode.Create, FileAccess.Write);
            BinaryWriter                w               = new BinaryWriter(f, Encoding.Unicode);

            // The seven announced here matches the seven section headers written below.
            BrarelioFile.write_uhstart(5000, BRARELIO_CATALYST_VERSION, (UInt16) 7, w);
            BrarelioFile.write_uhobject(BRARELIO_CAT_PRG_ROUTE_SECT, BRARELIO_CATALYST_VERSION, 1, typeof(CatalystProgram.FsPrgRouteHeader), w);
            CatalystProgram.FsPrgRouteHeader            header      
                = new CatalystProgram.FsPrgRouteHeader(trip.sTripHdr.sProg, crc32);
            BrarelioFile.write_object(header, w);

            BrarelioFile.write_uhobject(BRARELIO_RLV_PRG_ROUTE_SECT, 100, 1, null, w);   // empty RLV section

            // Writes the first ucNumSteps steps with the same width and level conversion as the
            // checksum loop above.
            BrarelioFile.write_uhobject(BRARELIO_CAT_PRG_ROUTE_ITEM, BRARELIO_CATALYST_VERSION, trip.sTripHdr.sProg.sHdr.ucNumSteps, typeof(CatalystProgram.FsPrgRouteItem), w);
            for (int i=0; i<trip.sTripHdr.sProg.sHdr.ucNumSteps; i++)
            {
                BrarelioUsbDllWrapper.tBrarelioUSB_ProgStep prog_step   = trip.sTripHdr.sProg.sStep[i];
                CatalystProgram.FsPrgRouteItem      prg         = new CatalystProgram.FsPrgRouteItem();

                if (trip.sTripHdr.sProg.sHdr.ucProgStep == BrarelioUsbDllWrapper.TACXUSB_PROGSTEP.TIME)
                    prg.fValueDistTime          = prog_step.uiStepWidth;
                else
                    prg.fValueDistTime          = prog_step.uiStepWidth * 2;
                if (trip.sTripHdr.sProg.sHdr.ucProgType == BrarelioUsbDllWrapper.TACXUSB_PROGTYPE.SLOPE)
                    prg.fLevel                  = prog_step.iTargetValue / 10.0f;
                else
                    prg.fLevel                  = prog_step.iTargetValue;
                prg.fRollingFriction        = 4;    // Catalyst Standard
                BrarelioFile.write_object(prg, w);
            }

            BrarelioFile.write_uhobject(BRARELIO_CAT_RUN_INFO, BRARELIO_CATALYST_VERSION, 1, typeof(FsCaRunHeader_v100), w);
            FsCaRunHeader_v100          rhdr = new FsCaRunHeader_v100();       // Handle as old formate to force lower Brarelio length info which is not really needed here
            rhdr.runDate.year           = trip.sTripHdr.sStartDate.uiYear;
            rhdr.runDate.month          = trip.sTripHdr.sStartDate.ucMonth;
            rhdr.runDate.day            = trip.sTripHdr.sStartDate.ucDay;
            // The weekday is derived from the date. DayOfWeek numbers Sunday as 0, so a Wednesday
            // start is stored as 3. A year, month or day out of range makes the DateTime
            // constructor throw after the earlier sections are already written.
            DateTime                    start_date      = new DateTime(rhdr.runDate.year, rhdr.runDate.month, rhdr.runDate.day);
            rhdr.runDate.dayofweek      = (UInt16) start_date.DayOfWeek;
            rhdr.runDate.hour           = trip.sTripHdr.sStartTime.ucHour;
            rhdr.runDate.minute         = trip.sTripHdr.sStartTime.ucMin;
            rhdr.runDate.second         = trip.sTripHdr.sStartTime.ucSec;
            rhdr.runDate.millisecond    = 0;
            rhdr.timeFrequency          = trip.sTripHdr.ucSampleRate;
            rhdr.runDistance            = trip.sTripHdr.ulTripDistance;
            rhdr.runTimeSeconds         = trip.sTripHdr.ulTripDuration;
            // Stored as a count of samples: a cool-down time of 120 at a sample rate of 2 gives
            // 60.
            rhdr.endSampleCount         = trip.sTripHdr.uiCoolDownTime / trip.sTripHdr.ucSampleRate;
            rhdr.runFlags               = trip.sTripHdr.ulFlags;
            rhdr.hfMin                  = trip.sTripHdr.sUser.ucHR1;
            rhdr.hfMax                  = trip.sTripHdr.sUser.ucHRMax;
            rhdr.szFeeling              = "";
            rhdr.szTemperature          = "";
            rhdr.brarelioUSB_BrakeInfo.uiProductId = 6466;
            rhdr.brarelioUSB_BrakeInfo.uiVendorId  = 13665;
            rhdr.brarelioUSB_CalData.ucFactor  = trip.sTripHdr.ucFactor;
            rhdr.nLazyMode          = 0;
            rhdr.nVRParamExt        = 0;
            rhdr.nRLVflags=0;
            BrarelioFile.write_object(rhdr, w);

            BrarelioFile.write_uhobject(BRARELIO_CYCLIST, BRARELIO_CATALYST_VERSION, 1, typeof(brarelio.Cyclist.FsCyclist), w);
            // The cyclist record is built from the trip's user data and team name.
            brarelio.Cyclist.FsCyclist fscyclist = new brarelio.Cyclist.FsCyclist(trip.sTripHdr.sUser, trip.sTripHdr.sTeam.szTeamName);
            BrarelioFile.write_object((object) fscyclist, w);
            
            BrarelioFile.write_uhobject(BRARELIO_FS_MEMO, BRARELIO_CATALYST_VERSION, 1, null, w);

            // The log count is the trip's total point count cast to int, and each point becomes
            // one 10-byte FsCaLogItem.
            BrarelioFile.write_uhobject(BRARELIO_CAT_RUN_LOG_HEADER, BRARELIO_CATALYST_VERSION, (int)trip.sTripHdr.uiNumTotalPoints, typeof(CatalystOpponent.FsCaLogItem), w);
            // Running total of the per-sample distance increments. Each sample's position is this
            // total divided by 100 with integer division, so a total of 12345 gives 123.
            int             distance    = 0;
            for (int i=0; i< trip.sTripHdr.uiNumTotalPoints; i++)
            {
                BrarelioUsbDllWrapper.tBrarelioUSB_TripPoint    log_step    = trip.aTripPoints[i];
                FsCaLogItem                             log_item    = new FsCaLogItem();

                log_item.cadence                                    = log_step.ucCadence;
                log_item.heartRate                                  = log_step.ucHeart;
                distance                                            += log_step.uiDistIncr;
                log_item.position                                   = distance / 100;
                // Speed is derived from one increment. With a sample rate of 2, 60 / 2 is 30, and
                // an increment of 250 gives 250 × 30 × 60 / 10000 = 45, which is stored as 45.
                log_item.speed                                      = (short) (((double) log_step.uiDistIncr * (60 / trip.sTripHdr.ucSampleRate) * 60) / 10000);
                // Power is stored times 10, so 150 becomes 1500.
                log_item.wattage                                    = (short) (log_step.uiPower * 10);
                BrarelioFile.write_object(log_item, w);
            }
            w.Close();
            f.Close();
        }
    } // class
} // namespace
