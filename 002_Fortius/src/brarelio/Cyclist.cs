/*
 * Converts a cyclist profile between a fixed-layout record and a binary file. The nested record
 * can be filled from a USB user structure. save writes a file header, an object header and the
 * single record. load reads them back in that same order and returns null when either header lacks
 * the values save writes.
 */
using System.IO;
using System.Text;
using Fortius.brarelio;
using System.Runtime.InteropServices;

namespace Fortius.brarelio
{
	public class Cyclist:BrarelioFile
	{
		/// <summary>
		/// Sequential layout with Pack=1 and two-byte characters gives a marshalled size of 1201
		/// bytes. That is 34+34 for the two 17-char strings, 4+1+4+4 for weight, sex, length and
		/// year, and 2+8 for month, day and the eight heart-rate bytes. Then come 522+66+522 for
		/// mail, country and notes. load rejects any other item length, so field order and sizes
		/// must stay as they are.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1, CharSet = CharSet.Unicode)]
		public class FsCyclist
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=17)]
			public string szTeam;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=17)]
			public string szName;
			public float fWeight;
			public byte Sex;	// 0 = male, 1 = female
			public float fLength;
			public uint Year;
			public byte Month;
			public byte Day;
			public byte nHFmax;
			public byte nHFmin;
			public byte nHFturnover;
			public byte nHF1;
			public byte nHF2;
			public byte nHF3;
			public byte nHF4;
			public byte nHF5;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=261)]
			public string szMail;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=33)]
			public string szCountry;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=261)]
			public string szNotes;

			public FsCyclist()
			{
			}

			/// <summary>
			/// Copies the name, body, birth-date and heart-rate values from the USB user and takes
			/// the team from the argument. Mail, country and notes are left null. Gender MALE maps
			/// to 0 and every other value maps to 1.
			/// </summary>
			public FsCyclist(BrarelioUsbDllWrapper.tBrarelioUSB_User user_struct, string team_name)
			{
				szName = user_struct.szUserName;
				szTeam = team_name;
				fWeight = user_struct.ucWeight;
				Sex = user_struct.ucGender==BrarelioUsbDllWrapper.TACXUSB_GENDER.MALE ? (byte)0 : (byte)1;
				fLength = user_struct.ucHeight;
				Year = user_struct.sBirthDate.uiYear;
				Month = user_struct.sBirthDate.ucMonth;
				Day = user_struct.sBirthDate.ucDay;
				nHFmin = user_struct.ucHRRest;
				nHFmax = user_struct.ucHRMax;
				nHFturnover = user_struct.ucHRThresh;
				nHF1 = user_struct.ucHR1;
				nHF2 = user_struct.ucHR2Hi;
				nHF3 = user_struct.ucHR3Hi;
				nHF4 = user_struct.ucHR4Hi;
				nHF5 = user_struct.ucHR5Hi;
			}
		}

		public static void save(string filename, FsCyclist cyclist)
		{
			FileStream fs = new FileStream(filename, FileMode.Create);
			BinaryWriter bw = new BinaryWriter(fs, new UnicodeEncoding());

			write_uhstart(200, 100, 1, bw);
			write_uhobject(210, 100, 1, typeof(FsCyclist), bw);
			write_object(cyclist, bw);
			bw.Close();
			fs.Close();
		}

		public static FsCyclist load(string filename)
		{
			FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
			BinaryReader br = new BinaryReader(fs, new UnicodeEncoding());
			UhStart uh_start = new UhStart();
			uh_start = (UhStart)read_object(br, uh_start.GetType());
			if (uh_start.nType != 200 || uh_start.nVersion != 100 || uh_start.nHObjectCount != 1)
				return null;
			UhObject uh_object = new UhObject();
			uh_object = (UhObject)read_object(br, uh_object.GetType());
			if (uh_object.nType != 210 || uh_object.nVersion != 100 || uh_object.nItemsCount != 1 || uh_object.nItemLength != 1201)
				return null;
			FsCyclist cyclist = (FsCyclist)read_object(br, typeof(FsCyclist));
			br.Close();
			fs.Close();
			return cyclist;
		}

	}
}
