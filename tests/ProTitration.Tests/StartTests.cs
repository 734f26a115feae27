/*
 * Starts MainForm in a test folder and checks it finds one board at position 0 and writes
 * LocalInstrumentDevices.bin. It then overwrites that file with a changed delay and checks that a
 * second start reads the delay back; UnLoadDevice releases each start's board before the next.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

namespace ProTitration.Tests
{
	public class StartTests
	{
		[Fact]
		public void MainForm_FindsTheBoard_WritesAndReadsBack_LocalInstrumentDevices()
		{
			using (var folder = new TestFolder())
			{
				var first = new MainForm();
				Assert.Equal(1, first.used_DeviceList.Count);
				Assert.Equal(0, first.used_DeviceList[0].PCInterfacePos);
				Assert.NotEqual(-1, first.deviceList[0].hDevice);
				string file = Path.Combine(folder.Path, "LocalInstrumentDevices.bin");
				Assert.True(File.Exists(file));

				first.used_DeviceList.secondsDelayBeforeTitration = 7;
				using (Stream stream = new FileStream(file, FileMode.Create))
					first.used_DeviceList.Serialize(stream, new BinaryFormatter());
				first.UnLoadDevice();

				var second = new MainForm();
				Assert.Equal(7, second.used_DeviceList.secondsDelayBeforeTitration);
				Assert.Equal(1, second.used_DeviceList.Count);
				second.UnLoadDevice();
			}
		}
	}
}
