using System;
using System.Collections;
using System.IO;
using System.Text;
using Xunit;

using Fortius.brarelio;

namespace Fortius.Tests
{
	public class CoreTests
	{
		private static CatalystProgram make_program()
		{
			CatalystProgram program = new CatalystProgram();
			program.header = new CatalystProgram.FsPrgRouteHeader();
			program.header.programName = "Intervals";
			program.header.nTypeProgram = 0;
			program.header.nTypeDistTime = 0;
			program.header.fTotalDistTime = 600;
			program.route_items = new ArrayList();
			foreach (float level in new float[] { 150, 250, 150 })
			{
				CatalystProgram.FsPrgRouteItem item = new CatalystProgram.FsPrgRouteItem();
				item.fValueDistTime = 200;
				item.fLevel = level;
				item.fRollingFriction = 4;
				program.route_items.Add(item);
			}
			return program;
		}

		[Fact]
		public void CatalystProgramIsReadBackWithItsChecksum()
		{
			Assert.Equal(0xCBF43926u, CRC32.calc_crc32(Encoding.ASCII.GetBytes("123456789")));

			string filename = Path.GetTempFileName();
			try
			{
				CatalystProgram program = make_program();
				program.save(filename);

				CatalystProgram loaded = CatalystProgram.load(filename);
				Assert.NotNull(loaded);
				Assert.Equal("Intervals", loaded.header.programName);
				Assert.Equal(3, loaded.route_items.Count);
				Assert.Equal(250f, ((CatalystProgram.FsPrgRouteItem) loaded.route_items[1]).fLevel);

				uint stored = loaded.header.nCheckSum;
				Assert.NotEqual(0u, stored);
				Assert.Equal(program.header.nCheckSum, stored);
				loaded.update_crc();
				Assert.Equal(stored, loaded.header.nCheckSum);
			}
			finally
			{
				File.Delete(filename);
			}
		}

		[Fact]
		public void ShortOrCorruptCatalystProgramIsRefused()
		{
			string filename = Path.GetTempFileName();
			try
			{
				make_program().save(filename);
				byte[] good = File.ReadAllBytes(filename);

				// Cut off in the last step: the step count no longer fits in the file.
				byte[] short_file = new byte[good.Length - 6];
				Array.Copy(good, short_file, short_file.Length);
				File.WriteAllBytes(filename, short_file);
				Assert.Null(CatalystProgram.load(filename));

				// A run file marker (5000) instead of the program marker (1000).
				byte[] wrong_marker = (byte[]) good.Clone();
				BitConverter.GetBytes((short) 5000).CopyTo(wrong_marker, 0);
				File.WriteAllBytes(filename, wrong_marker);
				Assert.Null(CatalystProgram.load(filename));
			}
			finally
			{
				File.Delete(filename);
			}
		}
	}
}
