/*
 * Talks to a native trainer driver library through P/Invoke, keeps one device handle open and
 * exposes polled brake data, driver info, virtual-ride parameters, calibration, and the device's
 * stored teams, users, programs and trips. A threading timer drives the connection: each tick
 * opens a device if none is held, reads brake data (or only free memory for the COSMOS product
 * id), and then re-arms itself. HandleError turns negative library codes into exceptions; the tick
 * catches them, frees the handle and tries again on a later tick. The read properties return
 * values cached by the last tick in m_ActBrake and m_BrakeInfo, while the list and calibration
 * methods call the library directly. Program and trip records carry their step and point arrays as
 * fixed raw byte blocks so they marshal inline with their headers.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using Fortius.brarelio;

namespace Fortius.brarelio
{
	/// <summary>
	/// Wraps BrarelioUSB.dll for a single trainer. A background timer opens the first matching device,
	/// polls it, and closes and retries after any error. Public members lock on this instance so
	/// they cannot interleave with the poller.
	/// </summary>
	public class BrarelioUsbDllWrapper : IDisposable
	{
        public const UInt16 TACXUSB_VENDOR_ID = 0x3561;
        /// <summary>
        /// The _ANY values of zero are what Open passes to AllocBrake, so any attached device is
        /// accepted; the product ids below are compared with m_BrakeInfo.uiProductId by the
        /// *_is_connected methods.
        /// </summary>
        public const UInt16 TACXUSB_VENDOR_ID_ANY = 0x0000;
        public const UInt16 TACXUSB_PRODUCT_ID_SOLDETRO = 0x1902;
        public const UInt16 TACXUSB_PRODUCT_ID_FORTIUS = 0x1942;
        public const UInt16 TACXUSB_PRODUCT_ID_FORTAGIC = 0x1932;
        public const UInt16 TACXUSB_PRODUCT_ID_COSMOS = 0x1972;
        public const UInt16 TACXUSB_PRODUCT_ID_IMAGICVR = 0x1904;
        public const UInt16 TACXUSB_PRODUCT_ID_ANY = 0x0000;
        public const UInt16 TACXUSB_PRODUCT_ID_FITNESSBIKE = 0x2102;
        public const UInt32 TACXUSB_SERNUM_ANY = 0x0000;

        /// <summary>
        /// These lengths are one less than the SizeConst of 17 (and 29 for trips) on the ByValTStr
        /// string fields, because ByValTStr keeps the last character of the buffer for the
        /// terminating null.
        /// </summary>
        public const int TACXUSB_USERNAME_LEN = 16;
        public const int TACXUSB_TEAMNAME_LEN = 16;
        public const int TACXUSB_PROGNAME_LEN = 16;
        public const int TACXUSB_TRIPNAME_LEN = 28;

        /// <summary>
        /// Sizes TripPointList: 18000 points of 6 bytes each give the 108000-byte block that its
        /// SizeConst also states.
        /// </summary>
        public const int TACXUSB_TRIPPOINT_MAX = 18000;
        public const int TACXUSB_TRIPFLAG_NOTFIN = 0x0001;
        public const int TACXUSB_TRIPFLAG_PRGCHANGE = 0x0002;

        /// <summary>
        /// Sizes ProgStepList: 99 steps of 4 bytes each give its 396-byte block.
        /// </summary>
        public const int TACXUSB_STEPSPERPROG = 99;

        public const int TACXUSB_TEAMID_NONE = 0;
        /// <summary>
        /// get_teams and set_teams always hand the library an array of exactly this many entries.
        /// </summary>
        public const int TACXUSB_TEAM_MAX = 10;

        /// <summary>
        /// Besides sizing the user array, this value of 100 is also the re-arm delay in
        /// milliseconds that OnTimer uses while a device is open.
        /// </summary>
        public const int TACXUSB_USER_MAX = 100;

        /// <summary>
        /// Null until the constructor assigns it and again after Dispose; OnTimer checks it both
        /// before polling and before re-arming.
        /// </summary>
        private Timer m_Timer = null;

        public BrarelioUsbDllWrapper()
        {
            Trace.WriteLine("------BrarelioUsbWrapper construction --------");
            Trace.Flush();

            // The timer is made stopped and then given due time 0, so its single immediate tick
            // comes only after m_Timer is assigned (OnTimer returns while it is null). OnTimer re-arms
            // the timer itself each time, and the first tick is the one that opens the device.
            m_Timer = new Timer(new TimerCallback(OnTimer), null, Timeout.Infinite, Timeout.Infinite);
            m_Timer.Change(0, Timeout.Infinite);
        }

        public void Dispose()
        {
            // Holding the lock makes Dispose wait for a tick that is in progress. Because the
            // finally block in OnTimer re-arms only while m_Timer is non-null, nulling it here
            // stops the re-arm chain. A second Dispose finds m_Timer null and a handle of -1, so
            // it does nothing.
            lock (this)
            {
                if (null != m_Timer)
                {
                    m_Timer.Change(Timeout.Infinite, Timeout.Infinite);
                    m_Timer.Dispose();
                    m_Timer = null;
                }
                Close();
            }
        }

        /// <summary>
        /// Reports the virtual-ride parameters held in m_VRParam (library defaults after Open, or
        /// values set through the properties), not the polled brake data; Ceff shows only
        /// fCeffBike.
        /// </summary>
        public override string ToString()
        {
            string Result =
                "CA:" + CA +
                " Ccw: " + Ccw +
                " Crho:" + Crho +
                " Crr:" + Crr + Environment.NewLine +
                "Ceff:" + Ceff +
                " AirSpeedAbs:" + AirSpeedAbs + Environment.NewLine +
                " BikeMass:" + BicycleMass +
                " RiderMass:" + RiderMass;

            return Result;
        }

        /// ------------------------- Properties --------------------

        private byte m_DllVersion = 0;
        /// <summary>
        /// Zero until the first open attempt. Open refreshes it on every attempt, before any device
        /// is allocated.
        /// </summary>
        [CategoryAttribute("Driver")]
        public byte DllVersion
        {
            get
            {
                return m_DllVersion;
            }
        }

        // BrarelioUsb.dll Start - Not for normal users.
        [DllImport("BrarelioUSB.dll")]
        extern static TACXUSB_RETURNCODE BrarelioUSB_GetDllVersion(out byte ucVerNumber);
        [DllImport("BrarelioUSB.dll")]
        extern static TACXUSB_RETURNCODE BrarelioUSB_FreeBrake(int hDevice);
        /// <summary>
        /// Returns the device handle as a plain int. The class treats any value above zero as an
        /// open device and anything else as no device.
        /// </summary>
        [DllImport("BrarelioUSB.dll")]
        extern static int BrarelioUSB_AllocBrake(UInt16 uiVendorid, UInt16 uiProductId, UInt32 ulSerNumIF);
        [DllImport("BrarelioUSB.dll")]
        extern static TACXUSB_RETURNCODE BrarelioUSB_GetVRParamDefault(out tBrarelioUSB_VRParam psVRParam);
        [DllImport("BrarelioUSB.dll")]
        extern static TACXUSB_RETURNCODE BrarelioUSB_SetVRParam(int hDevice, ref tBrarelioUSB_VRParam psVRParam);
        [DllImport("BrarelioUSB.dll")]
        extern static TACXUSB_RETURNCODE BrarelioUSB_SetBrakeVR(int hDevice, ref tBrarelioUSB_VRParam psVRParam);
        [DllImport("BrarelioUSB.dll")]
        extern static TACXUSB_RETURNCODE BrarelioUSB_SetBrakeOff(int hDevice);
        [DllImport("BrarelioUSB.dll")]
        extern static TACXUSB_RETURNCODE BrarelioUSB_GetBrakeData(int hDevice, out tBrarelioUSB_ActBrake psBrakeData);
        [DllImport("BrarelioUSB.dll")]
        extern static TACXUSB_RETURNCODE BrarelioUSB_GetBrakeInfo(int hDevice, out tBrarelioUSB_BrakeInfo psBrakeInfo);
        [DllImport("BrarelioUSB.dll")]
        extern static TACXUSB_RETURNCODE BrarelioUSB_GetMemFree(int hDevice, out UInt32 pulNumBytesFree);
        /// <summary>
        /// The calibration entry points return TACXUSB_CALCODE rather than TACXUSB_RETURNCODE, and
        /// nothing in this class passes their results to HandleError.
        /// </summary>
        [DllImport("BrarelioUSB.dll")]
        extern static TACXUSB_CALCODE BrarelioUSB_GetCalData(int hDevice, out tBrarelioUSB_CalData psCalData);
        [DllImport("BrarelioUSB.dll")]
        extern static TACXUSB_CALCODE BrarelioUSB_SetCalData(int hDevice, ref tBrarelioUSB_CalData psCalData);
        [DllImport("BrarelioUSB.dll")]
        extern static TACXUSB_CALCODE BrarelioUSB_StartCal(int hDevice);
        [DllImport("BrarelioUSB.dll")]
        extern static TACXUSB_CALCODE BrarelioUSB_GetCalStatus(int hDevice, out tBrarelioUSB_ActBrakeCal psActBrakeCal);
        /// <summary>
        /// The team and user arrays are marshalled [In, Out], so the library's writes are copied
        /// back into the caller's array elements.
        /// </summary>
        [DllImport("BrarelioUSB.dll")]
        public extern static TACXUSB_RETURNCODE BrarelioUSB_TeamReadAll(int hDevice, [In, Out] tBrarelioUSB_Team[] pAllTeams);
        [DllImport("BrarelioUSB.dll")]
        public extern static TACXUSB_RETURNCODE BrarelioUSB_TeamWriteAll(int hDevice, [In, Out] tBrarelioUSB_Team[] pAllTeams);
        [DllImport("BrarelioUSB.dll")]
        public extern static TACXUSB_RETURNCODE BrarelioUSB_UserReadAll(int hDevice, [In, Out] tBrarelioUSB_User[] pAllUsers);
        [DllImport("BrarelioUSB.dll")]
        public extern static TACXUSB_RETURNCODE BrarelioUSB_UserWriteAll(int hDevice, [In, Out] tBrarelioUSB_User[] pAllUsers);
        /// <summary>
        /// tBrarelioUSB_Prog is a class, so it is passed as a pointer, and [In, Out] copies the
        /// library's writes back into the same object.
        /// </summary>
        [DllImport("BrarelioUSB.dll")]
        public extern static TACXUSB_RETURNCODE BrarelioUSB_ProgFindFirst(int hDevice, [In, Out] tBrarelioUSB_Prog pProgData);
        [DllImport("BrarelioUSB.dll")]
        public extern static TACXUSB_RETURNCODE BrarelioUSB_ProgFindNext(int hDevice, [In, Out] tBrarelioUSB_Prog pProgData);
        [DllImport("BrarelioUSB.dll")]
        public extern static TACXUSB_RETURNCODE BrarelioUSB_ProgFindClose(int hDevice);
        [DllImport("BrarelioUSB.dll")]
        public extern static TACXUSB_RETURNCODE BrarelioUSB_ProgEraseFound(int hDevice);
        [DllImport("BrarelioUSB.dll")]
        public extern static TACXUSB_RETURNCODE BrarelioUSB_ProgRead(int hDevice, ref string pszProgName, out tBrarelioUSB_Prog pProgData);
        [DllImport("BrarelioUSB.dll")]
        public extern static TACXUSB_RETURNCODE BrarelioUSB_ProgWrite(int hDevice, [In, Out] tBrarelioUSB_Prog pProgData);
        [DllImport("BrarelioUSB.dll")]
        public extern static TACXUSB_RETURNCODE BrarelioUSB_ProgErase(int hDevice, [In, Out] char[] pszProgName);
        /// <summary>
        /// Trip headers are structs, so the find calls take them by ref and fill the caller's
        /// variable.
        /// </summary>
        [DllImport("BrarelioUSB.dll")]
        public extern static TACXUSB_RETURNCODE BrarelioUSB_TripFindFirst(int hDevice, ref tBrarelioUSB_TripHdr pTripHdr);
        [DllImport("BrarelioUSB.dll")]
        public extern static TACXUSB_RETURNCODE BrarelioUSB_TripFindNext(int hDevice, ref tBrarelioUSB_TripHdr pTripHdr);
        [DllImport("BrarelioUSB.dll")]
        public extern static TACXUSB_RETURNCODE BrarelioUSB_TripFindClose(int hDevice);
        [DllImport("BrarelioUSB.dll")]
        public extern static TACXUSB_RETURNCODE BrarelioUSB_TripReadFound(int hDevice, ref tBrarelioUSB_TripMax pTripData);
        [DllImport("BrarelioUSB.dll")]
        public extern static TACXUSB_RETURNCODE BrarelioUSB_TripEraseFound(int hDevice);
        /// <summary>
        /// Trip and program names are passed as the char array made by string.ToCharArray in the
        /// calling method.
        /// </summary>
        [DllImport("BrarelioUSB.dll")]
        public extern static TACXUSB_RETURNCODE BrarelioUSB_TripRead(int hDevice, [In, Out] char[] pszTripName, [In, Out] tBrarelioUSB_TripMax pTripData);
        [DllImport("BrarelioUSB.dll")]
        public extern static TACXUSB_RETURNCODE BrarelioUSB_TripWrite(int hDevice, [In, Out] tBrarelioUSB_TripMax pTripData);
        [DllImport("BrarelioUSB.dll")]
        public extern static TACXUSB_RETURNCODE BrarelioUSB_TripErase(int hDevice, [In, Out] char[] pszTripName);

        /// <summary>
        /// Unlike get_teams, this calls the library without checking m_hDevice and does not pass
        /// the return code to HandleError.
        /// </summary>
        public int get_free_memory()
        {
            UInt32 l_free;
            int Result;
            lock (this)
            {
                BrarelioUSB_GetMemFree(m_hDevice, out l_free);
                // The UInt32 is cast to int in an unchecked context, so only counts up to
                // int.MaxValue come back positive; 4 MB, which is 4194304 bytes, fits easily.
                Result = (int)l_free; // max 4Mb on cosmos
            }
            return Result;
        }
        // Cosmos specific

        public ArrayList get_teams()
        {
            tBrarelioUSB_Team[] l_teams;
            ArrayList Result;
            lock (this)
            {
                // Returns null rather than an empty list when no device is open, so callers can
                // tell "no device" apart from "no teams".
                if (m_hDevice > 0)
                {
                    // The array holds exactly TACXUSB_TEAM_MAX default entries, which the library
                    // fills in place.
                    l_teams = new tBrarelioUSB_Team[TACXUSB_TEAM_MAX];

                    // A negative code throws out of this method to the caller; the lock statement
                    // still releases the lock.
                    HandleError("get_teams-BrarelioUSB_TeamReadAll", BrarelioUSB_TeamReadAll(m_hDevice, l_teams));

                    ArrayList l_myteams = new ArrayList();
                    // The scan stops at the first entry with an empty name, so names after a gap
                    // are dropped: the entries "A", "", "B" give a list holding only "A".
                    for (int i = 0; i < TACXUSB_TEAM_MAX && l_teams[i].szTeamName != ""; i++)
                    {
                        l_myteams.Add(l_teams[i]);
                    }
                    Result = l_myteams;
                }
                else
                {
                    Result = null;
                }
            }
            return Result;
        }
        public void set_teams(ArrayList teams)
        {
            lock (this)
            {
                // With no device open the call returns without writing anything and without
                // signalling that.
                if (m_hDevice > 0)
                {
                    // The list passed in must hold only tBrarelioUSB_Team values, or ToArray below
                    // throws InvalidCastException. More than TACXUSB_TEAM_MAX entries is not
                    // trimmed.
                    ArrayList l_teams = new ArrayList(teams);
                    // Pads with default teams up to TACXUSB_TEAM_MAX: a list of 3 teams gets 7
                    // empty entries appended.
                    while (l_teams.Count < TACXUSB_TEAM_MAX)
                    {
                        l_teams.Add(new tBrarelioUSB_Team());
                    }

                    // ToArray with an element type builds a typed tBrarelioUSB_Team array that the
                    // marshaller can pass.
                    HandleError("set_team-BrarelioUSB_TeamWriteAll", BrarelioUSB_TeamWriteAll(m_hDevice, (tBrarelioUSB_Team[])l_teams.ToArray(typeof(tBrarelioUSB_Team))));
                }
            }
        }

        public ArrayList get_users()
        {
            tBrarelioUSB_User[] l_users;
            ArrayList Result;
            lock (this)
            {
                // Same contract as get_teams: null when no device is open, otherwise the users up
                // to the first empty name.
                if (m_hDevice > 0)
                {
                    // The array holds exactly TACXUSB_USER_MAX default entries for the library to
                    // fill.
                    l_users = new tBrarelioUSB_User[TACXUSB_USER_MAX];

                    HandleError("get_users-BrarelioUSB_UserReadAll", BrarelioUSB_UserReadAll(m_hDevice, l_users));

                    ArrayList l_myusers = new ArrayList();
                    // Entries after the first empty name are not returned, even if they hold
                    // names.
                    for (int i = 0; i < TACXUSB_USER_MAX && l_users[i].szUserName != ""; i++)
                    {
                        l_myusers.Add(l_users[i]);
                    }
                    Result = l_myusers;
                }
                else
                {
                    Result = null;
                }
            }
            return Result;
        }
        public void set_users(ArrayList users)
        {
            lock (this)
            {
                if (m_hDevice > 0)
                {
                    // Same rules as set_teams: every element must be a tBrarelioUSB_User, and the
                    // copy is padded with default users up to TACXUSB_USER_MAX, so 40 users get 60
                    // empty entries.
                    ArrayList l_users = new ArrayList(users);
                    while (l_users.Count < TACXUSB_USER_MAX)
                    {
                        l_users.Add(new tBrarelioUSB_User());
                    }

                    HandleError("set_users-BrarelioUSB_UserWriteAll", BrarelioUSB_UserWriteAll(m_hDevice, (tBrarelioUSB_User[])l_users.ToArray(typeof(tBrarelioUSB_User))));
                }
            }
        }

        public ArrayList get_programs()
        {
            // Enumerates the stored programs with the library's find-first, find-next and
            // find-close calls; END_OF_LIST ends the list, and any other negative code throws.
            ArrayList Result;
            lock (this)
            {
                ArrayList l_programs = new ArrayList();

                // Each program gets its own object because the list stores references to class
                // instances; reusing one object would make every entry the same program.
                tBrarelioUSB_Prog l_prog = new tBrarelioUSB_Prog();
                TACXUSB_RETURNCODE l_retc = BrarelioUSB_ProgFindFirst(m_hDevice, l_prog);
                // END_OF_LIST on the first call means the store is empty, so the list stays empty
                // but FindClose is still called.
                if (l_retc != TACXUSB_RETURNCODE.END_OF_LIST)
                {
                    HandleError("get_programs-BrarelioUSB_ProgFindFirst", l_retc);
                    l_programs.Add(l_prog);
                    l_prog = new tBrarelioUSB_Prog();

                    // The iterator part creates a fresh object before each FindNext call, for the
                    // same reason as above.
                    for (l_retc = BrarelioUSB_ProgFindNext(m_hDevice, l_prog);
                        l_retc != TACXUSB_RETURNCODE.END_OF_LIST;
                        l_prog = new tBrarelioUSB_Prog(), l_retc = BrarelioUSB_ProgFindNext(m_hDevice, l_prog))
                    {
                        HandleError("get_programs-BrarelioUSB_ProgFindNext", l_retc);
                        l_programs.Add(l_prog);
                    }
                }

                // Runs when the enumeration ends at END_OF_LIST; an error from the close call
                // itself also throws.
                HandleError("get_programs-BrarelioUSB_ProgFindClose", BrarelioUSB_ProgFindClose(m_hDevice));

                Result = l_programs;
            }
            return Result;
        }
        public void upload_program(tBrarelioUSB_Prog prog)
        {
            lock (this)
            {
                // The library reads both the header and the inline step block from the passed
                // object.
                HandleError("upload_program-BrarelioUSB_ProgWrite", BrarelioUSB_ProgWrite(m_hDevice, prog));
            }
        }
        public void remove_program(string name)
        {
            lock (this)
            {
                // The name goes to the library as a char array; a negative result throws.
                char[] l_name = name.ToCharArray();
                HandleError("remove_program-BrarelioUSB_ProgErase", BrarelioUSB_ProgErase(m_hDevice, l_name));
            }
        }

        /// <summary>
        /// As in get_programs, the find-first/find-next results end the list at END_OF_LIST, and
        /// any other negative code throws.
        /// </summary>
        public ArrayList get_trips()
        {
            ArrayList Result;
            lock (this)
            {
                ArrayList l_trips = new ArrayList();

                // A default header leaves its sProg field null; only get_trip fills that field
                // before a call.
                tBrarelioUSB_TripHdr l_trip = new tBrarelioUSB_TripHdr();
                TACXUSB_RETURNCODE l_retc = BrarelioUSB_TripFindFirst(m_hDevice, ref l_trip);
                if (l_retc != TACXUSB_RETURNCODE.END_OF_LIST)
                {
                    HandleError("get_trips-BrarelioUSB_TripFindFirst", l_retc);
                    l_trips.Add(l_trip);
                    // Adding a struct to an ArrayList boxes a copy, so the stored entry is already
                    // separate; the new value just clears the fields before the next call.
                    l_trip = new tBrarelioUSB_TripHdr();

                    while ((l_retc = BrarelioUSB_TripFindNext(m_hDevice, ref l_trip)) != TACXUSB_RETURNCODE.END_OF_LIST)
                    {
                        HandleError("get_trips-BrarelioUSB_TripFindNext", l_retc);
                        l_trips.Add(l_trip);
                        l_trip = new tBrarelioUSB_TripHdr();
                    }
                }

                // As in get_programs, the close call runs after END_OF_LIST and its own error also
                // throws.
                HandleError("get_trips-BrarelioUSB_TripFindClose", BrarelioUSB_TripFindClose(m_hDevice));

                Result = l_trips;
            }
            return Result;
        }
        public void upload_trip(tBrarelioUSB_TripMax trip)
        {
            lock (this)
            {
                // Unlike the other store writes, this returns without looking at the library's
                // result.
                BrarelioUSB_TripWrite(m_hDevice, trip);
            }
        }
        public void remove_trip(string name)
        {
            lock (this)
            {
                // The name is converted exactly as in remove_program.
                char[] l_name = name.ToCharArray();
                HandleError("remove_trip-BrarelioUSB_TripErase", BrarelioUSB_TripErase(m_hDevice, l_name));
            }
        }
        public tBrarelioUSB_TripMax get_trip(string name)
        {
            tBrarelioUSB_TripMax Result;
            lock (this)
            {
                char[] l_name = name.ToCharArray();
                // The constructor allocates the 108000-byte point block that the library fills.
                tBrarelioUSB_TripMax l_trip = new tBrarelioUSB_TripMax();
                // Gives the header's inline program field an object, with its step block
                // allocated, before the record is marshalled; a default header would leave it
                // null.
                l_trip.sTripHdr.sProg = new tBrarelioUSB_Prog();
                // The record is a class passed [In, Out], so the library's data lands in l_trip
                // itself, which is then returned.
                HandleError("get_trip-BrarelioUSB_TripRead", BrarelioUSB_TripRead(m_hDevice, l_name, l_trip));
                Result = l_trip;
            }
            return Result;
        }
        /// Cosmos specific ^^^^^

        // Directly from BrarelioUsb.dll
        public enum TACXUSB_RETURNCODE
        {
            /// <summary>
            /// Zero means success. Every negative value counts as an error in HandleError, so
            /// enumerations must test for END_OF_LIST before calling it.
            /// </summary>
            OK = 0x00,
            ERR = -0x01,                // = ERRA4USB_ERR
            NO_BRAKE = -0x02,           // = ERRA4USB_NO_BR
            BRAKE_NOTRESERVED = -0x03,  // = ERRA4USB_BR_NOTRESERVED
            UNSUPPORTED = -0x04,        // = ERRA4USB_NO_VR
            INVALID_HANDLE = -0x05,     // = ERRA4USB_INVALID_HD
            TOO_MANY_BRAKES = -0x06,    // = ERRA4USB_TOO_MANY_BR
            UNKNOWN_DEVICE = -0x07,     // = ERRA4USB_TOO_MANY_BR
            FILE_NOT_FOUND = -0x08,     // = ERRA4USB_FILE_NOT_FND
            TACXUSB_BRAKE_DETACHED = -0x09,     // = ERRA4USB_BRAKE_DETACHED or something like that
            END_OF_LIST = -0x0A,                // = ERRA4USB_END_OF_LIST
            NO_FINDFIRST = -0x0B,       // = ERRA4USB_NO_FINDFIRST
            ERR_FILE = -0x0C,           // = ERRA4USB_ERR_FILE
            TACXUSB_FLASH_NOMEM = -0x0D,        // = ERRA4USB_NO_MEM
            TACXUSB_CMDNACK = -0x0F,    // = ERRA4USB_COMND_NACK
            USB_PORT_ERR = -0x10,       // = USB_PORT_ERR
            IMAGICSYS_VERSION_ERR = -0x11, // = ERRA4USB_IMAGICSYS_VERSION_ERR
            USBIN_TIMEOUT = -0x12,      // = ERRA4USB_TIMEOUT
            CALERR_TIMEOUT = -0x13,     // = ERRA4USB_CALERR_TIMEOUT
            CALERR_PEDAL = -0x14,       // = ERRA4USB_CALERR_PEDAL
            CALERR_BRAKE = -0x15,       // = ERRA4USB_CALERR_BRAKE
            CALERR_REGKEY = -0x16,      // = ERRA4USB_CALERR_REGKEY
            CALERR = -0x17              // = ERRA4USB_CALERR
        };

        private void HandleError(string Action, TACXUSB_RETURNCODE code)
        {
            // Zero and positive codes pass silently. Any negative code is traced with the action
            // label and then thrown as a plain Exception naming the code; END_OF_LIST (-0x0A)
            // would also throw if it reached here.
            if ((int)code < 0)
            {
                Trace.WriteLine("BrarelioUSB.dll error code at (" + Action + ")" + code);
                Trace.Flush();
                throw new Exception("BrarelioUSB.dll error code: " + code);
            }
        }

        public struct tBrarelioUSB_Date
        {
            public UInt16 uiYear;
            public byte ucMonth;
            public byte ucDay;

            public override string ToString()
            {
                // Fields are zero-padded and printed day first: day 5, month 3, year 7 give
                // "05/03/0007".
                return ucDay.ToString("00") + "/" + ucMonth.ToString("00") + "/" + uiYear.ToString("0000");
            }
        };

        public struct tBrarelioUSB_Time
        {
            public byte ucHour;
            public byte ucMin;
            public byte ucSec;
            public byte ucRes;

            public override string ToString()
            {
                // ucRes is not printed; hour 9, minute 5, second 0 give "09:05:00".
                return ucHour.ToString("00") + ":" + ucMin.ToString("00") + ":" + ucSec.ToString("00");
            }
        };

        public struct tBrarelioUSB_VerInfo
        {
            public UInt32 ulSerNum; // serial number
            public UInt32 ulVersion; // version
            public tBrarelioUSB_Date sProdDate;

            public override string ToString()
            {
                // Prints both numbers in decimal, followed by the date in the day-first format of
                // tBrarelioUSB_Date.
                return "serial number: " + ulSerNum + " version: " + ulVersion + " production date: " + sProdDate.ToString();
            }
        };

        public struct tBrarelioUSB_FreeBrakeInfo
        {
            public int hDevice;
            public tBrarelioUSB_BrakeInfo sBrakeInfo;
        };

        public enum TACXUSB_BRAKE_MODE : byte
        {
            OFF = 0x00,
            POWER = 0x01,
            FORCE = 0x02,
            VR = 0x03
        };

        /// <summary>
        /// OnTimer fills this each tick through GetBrakeData. The read properties below divide its
        /// scaled integers into plain units, and the default sequential layout has to match the
        /// library's field order.
        /// </summary>
        public struct tBrarelioUSB_ActBrake
        {
            public UInt32 ulDistance; // Accumulated travel distance in meter*10^2, overflow at 42949672.96 km
            public UInt32 ulVirtualDistance; // Accumulated virtual travel distance in cm, experimental
            public ushort uiVirtualSpeed; // Virtual speed in km/h*36, overflow at 1820.44 km/h, experimental
            public ushort uiVirtualFastSpeed; // Virtual speed in km/h*36, overflow at 1820.44 km/h, experimental (17-12-2009)
            public UInt16 uiActSpeed; // Actual speed in km/h*36, overflow at 1820.44 km/h
            public ushort uiActPower; // Actual brake power in Watt
            public short iActForce; // Actual brake force in Newton*10^2
            public UInt16 uiSetPower; // Set brake power in Watt
            public short iSetForce; // Set brake force in Newton*10^2
            public TACXUSB_STATUS uiStatus; // Status bits
            public UInt16 uiVCCmV; // Supply voltage in mV
            public byte ucCadence; // Revolutions per 2 minutes
            public byte ucHeart; // Heart beats per minute
            public sbyte scSteering; // Left/right steering in -128..127
            public byte ucBrakeLoad; // Actual brake setpoint in %, <= 100
            public TACXUSB_BRAKE_MODE ucBrakeMode; // 0:off 1:power 2:force 3:VR
            public byte ucFastSpeed; // Fast response speed
            public byte ucSpeedUpdate; // Updated speed command set
            public byte ucRes0; // reserved
            public byte ucRes1; // reserved
            public byte ucRes2; // reserved
        };

        public struct tBrarelioUSB_ActBrakeCal
        {
            /// <summary>
            /// OnTimer copies uiSpeed, multiplied by 3.6, into m_ActBrake.uiActSpeed while
            /// calibration runs; ucRes only pads the record to the library's size.
            /// </summary>
            public int iCalStatus;
            public UInt16 uiSpeed;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            byte[] ucRes;
        };

        public enum TACXUSB_CALCODE
        {
            /// <summary>
            /// The status values are zero or positive. The error values -19 to -23 are the same
            /// numbers as CALERR_TIMEOUT to CALERR in TACXUSB_RETURNCODE (-0x13 to -0x17).
            /// </summary>
            TACXUSB_CALSTAT_NOCAL = 0,
            TACXUSB_CALSTAT_WAITSTOP = 1,
            TACXUSB_CALSTAT_ACCELERATE = 2,
            TACXUSB_CALSTAT_KICK = 3,
            TACXUSB_CALSTAT_STOP_PEDAL = 4,
            TACXUSB_CALSTAT_INPROGRESS = 5,
            TACXUSB_CALSTAT_SUCCESS = 6,
            TACXUSB_CALERR_TIMEOUT = -19,
            TACXUSB_CALERR_PEDAL = -20,
            TACXUSB_CALERR_BRAKE = -21,
            TACXUSB_CALERR_REGKEY = -22,
            TACXUSB_CALERR = -23
        };

        [Flags()]
        public enum TACXUSB_STATUS : ushort
        {
            /// <summary>
            /// These are bit flags within uiStatus and are tested with a bitwise AND; DETECTED and
            /// STEER are the ones read in this class.
            /// </summary>
            DETECTED = 0x0001,
            HEARTPULSE = 0x0002,
            CADPULSE = 0x0004,
            KEY_ENTER = 0x0010,
            KEY_DOWN = 0x0020,
            KEY_UP = 0x0040,
            KEY_CANCEL = 0x0080,
            IO1 = 0x0100,
            IO2 = 0x0200,
            IO3 = 0x0400,
            BRAKE_OVERLOAD = 0x0800,
            STEER = 0x1000
        };

        public struct tBrarelioUSB_BrakeInfo
        {
            /// <summary>
            /// Open fills this record and the BrakeVersionInfo getter refreshes it; VendorId and
            /// ProductId only read the cached copy.
            /// </summary>
            public UInt16 uiVendorId;
            public UInt16 uiProductId;
            public tBrarelioUSB_VerInfo sVerIF;
            public tBrarelioUSB_VerInfo sVerBrake;
        };

        public struct tBrarelioUSB_CalData
        {
            /// <summary>
            /// GetCalValue and SetCalValue work on iCalib, while SaveCalValue changes ucFactor only
            /// for values from 80 to 120.
            /// </summary>
            public Int16 iCalib;
            public byte ucFactor;
            public byte ucRes;
            public UInt32 ulReserve;
        };

        public struct tBrarelioUSB_VRParam
        {
            /// <summary>
            /// Open overwrites the whole record with the library defaults, and the write properties
            /// further down change single fields of this managed copy.
            /// </summary>
            public float fCA;
            public float fCcw;
            public float fCrho;
            public float fCrr;
            public float fCeffBike;
            public float fCeffCyclist;
            public float fSlope;
            public Int16 iAirSpeedAbs;
            public byte ucBikeMass;
            public byte ucCyclistMass;
            public float fVirtSpeedAccelFactor;
            public UInt32 ulReserved1;
            public UInt32 ulReserved2;
        };

        private tBrarelioUSB_BrakeInfo m_BrakeInfo;
        [CategoryAttribute("Driver")]
        public UInt16 VendorId
        {
            get
            {
                // Reads the cached record without taking the lock. Close does not clear it, so
                // after a disconnect it still holds the last device's ids; IsReady is what guards
                // the *_is_connected checks.
                return m_BrakeInfo.uiVendorId;
            }
        }

        [CategoryAttribute("Driver")]
        public UInt16 ProductId
        {
            get
            {
                return m_BrakeInfo.uiProductId;
            }
        }

        [CategoryAttribute("Driver")]
        public tBrarelioUSB_VerInfo InterfaceVersionInfo
        {
            get
            {
                return m_BrakeInfo.sVerIF;
            }
        }

        [CategoryAttribute("Driver")]
        public tBrarelioUSB_VerInfo BrakeVersionInfo
        {
            get
            {
                // When a device is open, this getter queries the library on every read and
                // refreshes all of m_BrakeInfo. It can throw through HandleError, and with no
                // device it returns the cached value.
                tBrarelioUSB_VerInfo Result;
                lock (this)
                {
                    if (m_hDevice > 0)
                    {
                        HandleError("BrarelioUSB_GetBrakeInfo", BrarelioUSB_GetBrakeInfo(m_hDevice, out m_BrakeInfo));
                    }
                    Result = m_BrakeInfo.sVerBrake;
                }
                return Result;
            }
        }
        /// <summary>
        /// -1 means no device. Every check in this class tests for a value above zero, so a handle
        /// of 0 from AllocBrake is also treated as no device.
        /// </summary>
        private int m_hDevice = -1;
        [CategoryAttribute("Device")]
        public int DeviceHandle
        {
            get
            {
                return m_hDevice;
            }
        }

        private tBrarelioUSB_ActBrake m_ActBrake;
        [CategoryAttribute("Device")]
        public TACXUSB_STATUS Status
        {
            get
            {
                // Bits from the last successful GetBrakeData. Ticks for the COSMOS product and
                // calibration ticks do not update them.
                return m_ActBrake.uiStatus;
            }
        }

        [CategoryAttribute("Bicycle - read")]
        public float CadenceRPS
        {
            get
            {
                // Divides the raw byte by 60, so a raw value of 180 reports 3.0.
                return (float)m_ActBrake.ucCadence / 60;
            }
        }

        [CategoryAttribute("Bicycle - read")]
        public int SteeringRaw
        {
            get
            {
                return (int)m_ActBrake.scSteering;
            }
        }

        [CategoryAttribute("Bicycle - read")]
        public float HeartBPM
        {
            get
            {
                return m_ActBrake.ucHeart;
            }
        }

        [CategoryAttribute("Bicycle - read")]
        public float Distance
        {
            get
            {
                // Divides the raw counter by 100, so 12345 reports 123.45.
                return (float)m_ActBrake.ulDistance / 100;
            }
        }
        [CategoryAttribute("Bicycle - read")]
        public float VirtualDistance
        {
            get
            {
                // Uses the same division by 100 as Distance.
                return (float)m_ActBrake.ulVirtualDistance / 100;
            }
        }

        [CategoryAttribute("Bicycle - read")]
        public float VirtualSpeed_BUG
        {
            get
            {
                // Divides by 36, so a raw value of 1080 reports 30.
                return (float)m_ActBrake.uiVirtualSpeed / 36;
            }
        }

        [CategoryAttribute("Bicycle - read")]
        public float ActualSpeed
        {
            get
            {
                // Divides by 36, so a raw value of 1080 reports 30. During calibration this shows
                // the calibration speed, which OnTimer stores here multiplied by 3.6.
                return (float)m_ActBrake.uiActSpeed / 36;
            }
        }

        [CategoryAttribute("Bicycle - read")]
        public float ActualPower
        {
            get
            {
                return m_ActBrake.uiActPower;
            }
        }

        [CategoryAttribute("Bicycle - read")]
        public float ActualForce
        {
            get
            {
                // A signed division by 100, so a raw value of -250 reports -2.5.
                return (float)m_ActBrake.iActForce / 100;
            }
        }
        [CategoryAttribute("Bicycle - read")]
        public float SetPower
        {
            get
            {
                return m_ActBrake.uiSetPower;
            }
        }

        [CategoryAttribute("Bicycle - read")]
        public float SetForce
        {
            get
            {
                // Uses the same signed division by 100 as ActualForce.
                return (float)m_ActBrake.iSetForce / 100;
            }
        }

        [CategoryAttribute("Bicycle - read")]
        public float SupplyVoltage
        {
            get
            {
                // Converts millivolts to volts, so 12000 reports 12.0.
                return (float)m_ActBrake.uiVCCmV / 1000;
            }
        }

        [CategoryAttribute("Bicycle - read")]
        public float BrakeLoad
        {
            get
            {
                return (float)m_ActBrake.ucBrakeLoad;
            }
        }
        [CategoryAttribute("Bicycle - read")]
        public TACXUSB_BRAKE_MODE BrakeMode
        {
            get
            {
                return m_ActBrake.ucBrakeMode;
            }
        }

        [CategoryAttribute("Bicycle - read")]
        public float FastSpeed
        {
            get
            {
                // Divides by 3.6, so a raw value of 36 reports 10.
                return (float)m_ActBrake.ucFastSpeed / 3.6F;
            }
        }

        [CategoryAttribute("Bicycle - read")]
        public byte SpeedUpdate
        {
            get
            {
                return m_ActBrake.ucSpeedUpdate;
            }
        }

        private tBrarelioUSB_VRParam m_VRParam;
        [CategoryAttribute("Bicycle - write")]
        public float CA
        {
            get
            {
                return m_VRParam.fCA;
            }
            set
            {
                // The setters of this group write only m_VRParam, and the next Open replaces every
                // field with the library defaults.
                m_VRParam.fCA = value;
            }
        }

        [CategoryAttribute("Bicycle - write")]
        public float Ccw
        {
            get
            {
                return m_VRParam.fCcw;
            }
            set
            {
                m_VRParam.fCcw = value;
            }
        }

        [CategoryAttribute("Bicycle - write")]
        public float Crho
        {
            get
            {
                return m_VRParam.fCrho;
            }
            set
            {
                m_VRParam.fCrho = value;
            }
        }

        [CategoryAttribute("Bicycle - write")]
        public float Crr
        {
            get
            {
                return m_VRParam.fCrr;
            }
            set
            {
                m_VRParam.fCrr = value;
            }
        }

        [CategoryAttribute("Bicycle - write")]
        public float Ceff
        {
            get
            {
                return m_VRParam.fCeffBike;
            }
            set
            {
                m_VRParam.fCeffBike = value;
            }
        }

        [CategoryAttribute("Bicycle - write")]
        public float AirSpeedAbs
        {
            get
            {
                // The setter truncates toward zero when it converts to short, so 12.9 is stored as
                // 12.
                return (float)m_VRParam.iAirSpeedAbs;
            }
            set
            {
                m_VRParam.iAirSpeedAbs = (short)value;
            }
        }

        [CategoryAttribute("Bicycle - write")]
        public float BicycleMass
        {
            get
            {
                // The setter drops the fraction when it converts to byte, so 9.7 is stored as 9.
                return (float)m_VRParam.ucBikeMass;
            }
            set
            {
                m_VRParam.ucBikeMass = (byte)value;
            }
        }

        [CategoryAttribute("Bicycle - write")]
        public float RiderMass
        {
            get
            {
                // Converted the same way as BicycleMass, so 75.5 is stored as 75.
                return (float)m_VRParam.ucCyclistMass;
            }
            set
            {
                m_VRParam.ucCyclistMass = (byte)value;
            }
        }
        // Directly from BrarelioUsb.dll Stop - Not for normal users.

        private void Open()
        {
            // This runs before the lock is taken, but OnTimer, the only caller, already holds the
            // lock, and Monitor locks are re-entrant.
            HandleError("Open-GetDllVersion", BrarelioUSB_GetDllVersion(out m_DllVersion));

            lock (this)
            {
                // Loads the library defaults into m_VRParam on every open attempt, which discards
                // any values set through the write properties since the last attempt.
                HandleError("Open-BrarelioUSB_GetVRParamDefault", BrarelioUSB_GetVRParamDefault(out m_VRParam));

                // Claims the first device the library finds, whatever its vendor, product or
                // serial number.
                m_hDevice = BrarelioUSB_AllocBrake(
                    TACXUSB_VENDOR_ID_ANY,          // no check on vendor id
                    TACXUSB_PRODUCT_ID_ANY,         // no check on product id
                    TACXUSB_SERNUM_ANY);            // no check on serial number

                // Clears calibration mode so that a fresh connection starts with normal polling.
                my_is_calibrating = false;

                if (m_hDevice > 0)
                {
                    // If this throws, the handle has already been stored, and the catch block in
                    // OnTimer frees it through Close.
                    HandleError("Open-BrarelioUSB_GetBrakeInfo", BrarelioUSB_GetBrakeInfo(m_hDevice, out m_BrakeInfo));
                }
            }
        }

        /// <summary>
        /// Takes no lock of its own; both callers, Dispose and the OnTimer catch block, already
        /// hold it. It leaves m_ActBrake and m_BrakeInfo at their last values.
        /// </summary>
        private void Close()
        {
            if (m_hDevice > 0)
            {
                BrarelioUSB_FreeBrake(m_hDevice);
                m_hDevice = -1;
            }
        }

        /// <summary>
        /// While this is true, each tick polls the calibration status instead of the brake data.
        /// </summary>
        private bool my_is_calibrating = false;
        public void StartCalibration()
        {
            lock (this)
            {
                // The flag is set before the library calls, so the next tick polls calibration
                // even if those calls fail.
                my_is_calibrating = true;
                BrarelioUSB_StartCal(m_hDevice);
                // Saves the calibration data as read right after StartCal, so RestoreCalValue can
                // write it back later.
                BrarelioUSB_GetCalData(m_hDevice, out my_old_caldata);
            }
        }
        /// <summary>
        /// Written by OnTimer during calibration and reset to NOCAL by StopCalibration.
        /// </summary>
        private TACXUSB_CALCODE my_calcode = TACXUSB_CALCODE.TACXUSB_CALSTAT_NOCAL;
        public TACXUSB_CALCODE get_calibration_code()
        {
            return my_calcode;
        }
        public void StopCalibration()
        {
            // Runs without taking the lock; the next tick goes back to normal polling.
            my_is_calibrating = false;
            my_calcode = TACXUSB_CALCODE.TACXUSB_CALSTAT_NOCAL;
        }
        public int GetCalValue()
        {
            int Result;
            lock (this)
            {
                // Returns 0 when no device is open; otherwise it reads fresh data from the library
                // rather than from a cache.
                if (m_hDevice <= 0)
                {
                    Result = 0;
                }
                else
                {
                    tBrarelioUSB_CalData l_data;
                    BrarelioUSB_GetCalData(m_hDevice, out l_data);
                    Result = l_data.iCalib;
                }
            }
            return Result;
        }
        public int GetFactorValue()
        {
            int Result;
            lock (this)
            {
                // Same pattern as GetCalValue, but returns the factor byte.
                if (m_hDevice <= 0)
                {
                    Result = 0;
                }
                else
                {
                    tBrarelioUSB_CalData l_data;
                    BrarelioUSB_GetCalData(m_hDevice, out l_data);
                    Result = l_data.ucFactor;
                }
            }
            return Result;
        }

        private tBrarelioUSB_CalData my_old_caldata;
        public void SetCalValue(int val)
        {
            lock (this)
            {
                if (m_hDevice <= 0)
                    return;
                tBrarelioUSB_CalData l_data;
                // Reads the record first so that ucFactor and the reserved fields go back
                // unchanged. The cast to short wraps in an unchecked context, so 40000 is stored
                // as -25536.
                BrarelioUSB_GetCalData(m_hDevice, out l_data);
                l_data.iCalib = (short)val;
                BrarelioUSB_SetCalData(m_hDevice, ref l_data);
            }
        }
        public void SaveCalValue(int factor)
        {
            lock (this)
            {
                if (m_hDevice <= 0)
                    return;
                tBrarelioUSB_CalData l_data;
                BrarelioUSB_GetCalData(m_hDevice, out l_data);
                // A factor outside 80 to 120 leaves the current factor in place, but the record is
                // still written back, so 130 changes nothing.
                if (factor >= 80 && factor <= 120)
                {
                    l_data.ucFactor = (byte)factor;
                }
                BrarelioUSB_SetCalData(m_hDevice, ref l_data);
            }
        }
        public void RestoreCalValue()
        {
            lock (this)
            {
                if (m_hDevice <= 0)
                    return;
                // If StartCalibration has not run, my_old_caldata is still the default struct.
                BrarelioUSB_SetCalData(m_hDevice, ref my_old_caldata);
            }
        }

        private void OnTimer(Object data)
        {
            // This returns during construction, before m_Timer is assigned, and after Dispose.
            if (null == m_Timer)
            {
                return;
            }
            lock (this)
            {
                try
                {
                    if (my_is_calibrating)
                    {
                        if (m_hDevice <= 0)
                        {
                            my_is_calibrating = false;
                        }
                        tBrarelioUSB_ActBrakeCal l_calstatus;
                        my_calcode = BrarelioUSB_GetCalStatus(m_hDevice, out l_calstatus);
                        // The calibration speed is scaled by 3.6 into the field that ActualSpeed
                        // divides by 36: uiSpeed 100 gives 360, which reads as 10.
                        m_ActBrake.uiActSpeed = (ushort)(l_calstatus.uiSpeed * 3.6);
                    }
                    else
                    {
                        if (m_hDevice <= 0)
                        {
                            // Every tick without a device makes a fresh open attempt; a failure
                            // throws into the catch block below.
                            Open();
                        }

                        if (m_hDevice > 0)
                        {
                            // For the COSMOS product the tick only reads free memory, so
                            // m_ActBrake is not updated; an error still closes the handle.
                            if (ProductId == TACXUSB_PRODUCT_ID_COSMOS)
                            {
                                UInt32 l_teams;
                                HandleError("OnTimer-BrarelioUSB_GetMemFree", BrarelioUSB_GetMemFree(m_hDevice, out l_teams));
                            }
                            else
                            {
                                // Switches the brake off on every tick before reading the brake
                                // data.
                                HandleError("OnTimer-BrarelioUSB_SetBrakeOff", BrarelioUSB_SetBrakeOff(m_hDevice));
                                HandleError("OnTimer-BrarelioUSB_SetBrakeOff", BrarelioUSB_GetBrakeData(m_hDevice, out m_ActBrake));
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e);
                    Trace.Flush();
                    // Frees the handle after any failure, so the next tick runs Open again.
                    Close();
                }
                finally
                {
                    if (null != m_Timer)
                    {
                        // Re-arms as a one-shot timer: 100 ms (TACXUSB_USER_MAX) while a device is
                        // open, and 2500 ms between open attempts.
                        m_Timer.Change(m_hDevice > 0 ? TACXUSB_USER_MAX : 2500, Timeout.Infinite);
                    }
                }
            }
        }

        [CategoryAttribute("Device")]
        public bool IsReady
        {
            get
            {
                // Reads the handle without the lock, so it shows the state as of the last tick.
                return m_hDevice > 0;
            }
        }
        public bool interface_is_connected()
        {
            // Returns true for any of the five listed product ids while a device is open; the
            // COSMOS product id is not among them.
            return fortius_is_connected() || soldetro_is_connected() || fortagic_is_connected() || imagicvr_is_connected()
                || fitnessbike_is_connected();
        }
        public bool fortius_is_connected()
        {
            return IsReady && ProductId == TACXUSB_PRODUCT_ID_FORTIUS;
        }
        public bool soldetro_is_connected()
        {
            return IsReady && ProductId == TACXUSB_PRODUCT_ID_SOLDETRO;
        }
        public bool fortagic_is_connected()
        {
            return IsReady && ProductId == TACXUSB_PRODUCT_ID_FORTAGIC;
        }
        public bool imagicvr_is_connected()
        {
            return IsReady && ProductId == TACXUSB_PRODUCT_ID_IMAGICVR;
        }
        public bool fitnessbike_is_connected()
        {
            return IsReady && ProductId == TACXUSB_PRODUCT_ID_FITNESSBIKE;
        }

        public bool brake_is_connected()
        {
            // Each branch can reach BrakeVersionInfo, which queries the library and can throw.
            return electrobrake_is_connected() || motorbrake_is_connected();
        }
        /// <summary>
        /// For these products the brake version field is compared with the SOLDETRO product id. Only
        /// the soldetro product uses the DETECTED status bit.
        /// </summary>
        public bool electrobrake_is_connected()
        {
            return (soldetro_is_connected() && (Status & TACXUSB_STATUS.DETECTED) != 0) ||
                (fortagic_is_connected() && BrakeVersionInfo.ulVersion == TACXUSB_PRODUCT_ID_SOLDETRO) ||
                (imagicvr_is_connected() && BrakeVersionInfo.ulVersion == TACXUSB_PRODUCT_ID_SOLDETRO) ||
                (fitnessbike_is_connected() && BrakeVersionInfo.ulVersion == TACXUSB_PRODUCT_ID_SOLDETRO);
        }
        public bool motorbrake_is_connected()
        {
            // The fortius branch uses the DETECTED bit; the others need a non-zero brake version,
            // and each of those reads calls the library again.
            return (fortius_is_connected() && (Status & TACXUSB_STATUS.DETECTED) != 0) ||
                (fortagic_is_connected() && BrakeVersionInfo.ulVersion != 0) ||
                (soldetro_is_connected() && BrakeVersionInfo.ulVersion != 0) ||
                (fitnessbike_is_connected() && BrakeVersionInfo.ulVersion != 0);
        }
        public bool sensorset_is_connected()
        {
            // Returns true for the three listed products when neither brake check succeeds, so a
            // single call can query the library several times.
            return (soldetro_is_connected() || fortagic_is_connected() || imagicvr_is_connected()) &&
                !electrobrake_is_connected() && !motorbrake_is_connected();
        }

        public bool steer_is_attached()
        {
            // STEER comes from the last polled status bits.
            return interface_is_connected() && (Status & TACXUSB_STATUS.STEER) != 0;
        }

        public enum TACXUSB_PROGTYPE : byte
        {
            SLOPE = 0x00,
            POWER = 0x01,
            HEART = 0x02
        }

        public enum TACXUSB_PROGSTEP : byte
        {
            DIST = 0x00,
            TIME = 0x01,
        }

        public enum TACXUSB_GENDER : byte
        {
            UNKNOWN = 0x00,
            MALE = 0x01,
            FEMALE = 0x02
        }

        public struct tBrarelioUSB_User
        {
            /// <summary>
            /// The 17-character buffer holds at most 16 characters plus the null; get_users stops
            /// at the first entry whose name is empty.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
            public string szUserName;
            public byte ucTeamId;
            public byte ucFlags;
            public TACXUSB_GENDER ucGender;
            public byte ucWeight;
            public byte ucHeight;
            public byte ucHRRest;
            public byte ucHRMax;
            public byte ucHRThresh;
            public byte ucHR1;
            public byte ucHR2Lo;
            public byte ucHR2Hi;
            public byte ucHR3Lo;
            public byte ucHR3Hi;
            public byte ucHR4Lo;
            public byte ucHR4Hi;
            public byte ucHR5Lo;
            public byte ucHR5Hi;
            public byte ucHR6;
            public byte ucRes;
            public tBrarelioUSB_Date sBirthDate;
        };

        public struct tBrarelioUSB_Team
        {
            /// <summary>
            /// Sized like the user name. get_teams stops at the first team whose name is empty.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
            public string szTeamName;
            public byte ucTeamId;
            public byte ucFlags;
            public byte ucRes;
        };

        public struct tBrarelioUSB_ProgHdr
        {
            /// <summary>
            /// Same 17-character buffer as the user and team names.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
            public string szProgName;
            public TACXUSB_PROGTYPE ucProgType;
            public TACXUSB_PROGSTEP ucProgStep;
            public byte ucNumSteps;
            public UInt32 ulLength;
            public UInt32 ulFlags;
        };

        public struct tBrarelioUSB_ProgStep
        {
            /// <summary>
            /// Two 16-bit fields make a 4-byte step, which is the stride that ProgStepList uses.
            /// </summary>
            public ushort uiStepWidth;
            public short iTargetValue;
        };

        /// <summary>
        /// Holds the program steps as a raw byte block. Its SizeConst of 396 is
        /// TACXUSB_STEPSPERPROG (99) times the 4-byte step, so the block marshals inline inside
        /// tBrarelioUSB_Prog.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class ProgStepList
        {
            /// <summary>
            /// The constructor sizes the array to 99 times 4, which is the same 396 bytes as
            /// SizeConst.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 396)]
            byte[] Data;
            public tBrarelioUSB_ProgStep this[int index]
            {
                get
                {
                    tBrarelioUSB_ProgStep Result;
                    // The array is pinned only for this one read, and the step at index n starts
                    // at byte n * 4, so index 2 reads bytes 8 to 11.
                    GCHandle gch = GCHandle.Alloc(Data, GCHandleType.Pinned);
                    try
                    {
                        IntPtr ptr = gch.AddrOfPinnedObject();
                        // The index is not checked against the 99 steps, so PtrToStructure can
                        // read past the buffer.
                        ptr = (IntPtr)(ptr.ToInt64() + (index * Marshal.SizeOf(typeof(tBrarelioUSB_ProgStep))));
                        // The step is returned as a copy, so changing it does not change Data;
                        // writes go through set_step_at.
                        Result = (tBrarelioUSB_ProgStep)Marshal.PtrToStructure(ptr, typeof(tBrarelioUSB_ProgStep));
                    }
                    finally
                    {
                        gch.Free();
                    }
                    return Result;
                }
            }
            public void set_step_at(int index, tBrarelioUSB_ProgStep prog)
            {
                try
                {
                    // The step is serialized into a temporary pinned buffer, and its bytes are
                    // then copied to offset index * 4.
                    int l_size = Marshal.SizeOf(prog);
                    byte[] l_buffer = new byte[l_size];
                    GCHandle l_handle = GCHandle.Alloc(l_buffer, GCHandleType.Pinned);
                    IntPtr l_pBuf = l_handle.AddrOfPinnedObject();
                    Marshal.StructureToPtr(prog, l_pBuf, false);
                    l_handle.Free();
                    for (int l_i = 0; l_i < l_size; l_i++)
                    {
                        Data[index * Marshal.SizeOf(typeof(tBrarelioUSB_ProgStep)) + l_i] = l_buffer[l_i];
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.ToString());
                    Trace.Flush();
                }
            }
            public int Length
            {
                get
                {
                    // 396 bytes divided by 4 gives 99.
                    return Data.Length / Marshal.SizeOf(typeof(tBrarelioUSB_ProgStep));
                }
            }
            public ProgStepList()
            {
                Data = new byte[TACXUSB_STEPSPERPROG * Marshal.SizeOf(typeof(tBrarelioUSB_ProgStep))];
            }
        };

        [StructLayout(LayoutKind.Sequential)]
        public class tBrarelioUSB_Prog
        {
            /// <summary>
            /// Sequential class layout puts the header first and then the 396-byte step block
            /// inline. Being a class, it is passed to the Prog* calls as a pointer.
            /// </summary>
            public tBrarelioUSB_ProgHdr sHdr;
            public ProgStepList sStep;

            public tBrarelioUSB_Prog()
            {
                sStep = new ProgStepList();
            }
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct tBrarelioUSB_TripHdr
        {
            /// <summary>
            /// Pack = 1 leaves no padding between fields; the name buffer holds 28 characters plus
            /// the null.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 29)]
            public string szTripName;
            public byte ucSampleRate;
            public ushort uiCoolDownTime;
            public UInt32 ulTripDistance;
            public UInt32 ulTripDuration;
            public ushort uiNumTripPoints;
            public ushort uiNumTotalPoints;
            public UInt32 ulFlags;
            public ushort uiUSBVendorId;
            public ushort uiUSBProductId;
            public byte ucFactor;
            public byte ucRes0;
            public byte ucRes1;
            public byte ucRes2;
            public UInt32 ulRes0;
            public UInt32 ulRes1;
            public tBrarelioUSB_Date sStartDate;
            public tBrarelioUSB_Time sStartTime;
            public tBrarelioUSB_User sUser;
            public tBrarelioUSB_Team sTeam;
            /// <summary>
            /// This class field marshals inline inside the header, so it needs an object, as
            /// get_trip supplies.
            /// </summary>
            public tBrarelioUSB_Prog sProg;
        };

        public struct tBrarelioUSB_TripPoint
        {
            /// <summary>
            /// Two 16-bit fields and two bytes make a 6-byte point, which is the stride
            /// TripPointList uses.
            /// </summary>
            public ushort uiDistIncr;
            public ushort uiPower;
            public byte ucCadence;
            public byte ucHeart;
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public class TripPointList
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 18000 * 6)]
            public byte[] Data;
            public tBrarelioUSB_TripPoint this[int index]
            {
                get
                {
                    tBrarelioUSB_TripPoint Result;
                    GCHandle gch = GCHandle.Alloc(Data, GCHandleType.Pinned);
                    try
                    {
                        IntPtr ptr = gch.AddrOfPinnedObject();
                        // Same unchecked index as ProgStepList.
                        ptr = (IntPtr)(ptr.ToInt64() + (index * Marshal.SizeOf(typeof(tBrarelioUSB_TripPoint))));
                        Result = (tBrarelioUSB_TripPoint)Marshal.PtrToStructure(ptr, typeof(tBrarelioUSB_TripPoint));
                    }
                    finally
                    {
                        gch.Free();
                    }
                    return Result;
                }
            }
            public void set_point_at(int index, tBrarelioUSB_TripPoint prog)
            {
                try
                {
                    // Works the same way as set_step_at with a stride of 6: an out-of-range index
                    // is traced and nothing reaches the caller.
                    int l_size = Marshal.SizeOf(prog);
                    byte[] l_buffer = new byte[l_size];
                    GCHandle l_handle = GCHandle.Alloc(l_buffer, GCHandleType.Pinned);
                    IntPtr l_pBuf = l_handle.AddrOfPinnedObject();
                    Marshal.StructureToPtr(prog, l_pBuf, false);
                    l_handle.Free();
                    for (int l_i = 0; l_i < l_size; l_i++)
                    {
                        Data[index * Marshal.SizeOf(typeof(tBrarelioUSB_TripPoint)) + l_i] = l_buffer[l_i];
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.ToString());
                    Trace.Flush();
                }
            }
            public int Length
            {
                get
                {
                    // 108000 bytes divided by 6 gives 18000.
                    return Data.Length / Marshal.SizeOf(typeof(tBrarelioUSB_TripPoint));
                }
            }
            public TripPointList()
            {
                Data = new byte[TACXUSB_TRIPPOINT_MAX * Marshal.SizeOf(typeof(tBrarelioUSB_TripPoint))];
            }
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public class tBrarelioUSB_TripMax
        {
            /// <summary>
            /// With Pack = 1, the header is followed directly by the 108000-byte point block, and
            /// the library reads and writes both as one record.
            /// </summary>
            public tBrarelioUSB_TripHdr sTripHdr;
            public TripPointList aTripPoints;
            public tBrarelioUSB_TripMax()
            {
                aTripPoints = new TripPointList();
            }
        };
    }
}
