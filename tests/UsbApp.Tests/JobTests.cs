using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BootloaderDevice;
using LibHid;
using Xunit;

namespace UsbApp.Tests
{
	/// <summary>
	/// The updater's jobs through fMain, with the bootloader device stand-in as the only HID device.
	/// </summary>
	public class JobTests : IDisposable
	{
		/// <summary>
		/// Includes Public as well as NonPublic, so these flags find a member whatever its access.
		/// </summary>
		const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
		/// <summary>
		/// No byte here is zero: i * 7 + 1 would need i near 36.4 to reach 256. So a zero at 0x2000
		/// means nothing was written there.
		/// </summary>
		static readonly byte[] Code = Enumerable.Range(0, 64).Select(i => (byte)(i * 7 + 1)).ToArray();

		readonly BootloaderList list = new BootloaderList();
		readonly Bootloader device;
		readonly fMain form;
		/// <summary>
		/// A Windows Forms timer ticks through the message loop, which DoEvents and a modal message
		/// box both run. That lets it answer boxes that block the form's own code.
		/// </summary>
		readonly System.Windows.Forms.Timer boxWatcher = new System.Windows.Forms.Timer { Interval = 50 };
		/// <summary>
		/// Caption and text of each message box, answered with answer.
		/// </summary>
		readonly List<string> boxes = new List<string>();
		DialogResult answer = DialogResult.OK;
		readonly string file = Path.GetTempFileName();

		public JobTests()
		{
			device = new Bootloader(list);
			UsbHidPort.Devices = list;
			form = new fMain();
			form.Show();
			boxWatcher.Tick += AnswerMessageBox;
			boxWatcher.Start();
		}

		public void Dispose()
		{
			// CloseStartsTheApplication has already closed the form.
			if (!form.IsDisposed)
				form.Close();
			boxWatcher.Dispose();
			File.Delete(file);
		}

		void AnswerMessageBox(object sender, EventArgs e)
		{
			// Snapshot first, because setting DialogResult closes the box and changes OpenForms
			// while it is being walked.
			foreach (Form box in Application.OpenForms.Cast<Form>().ToArray())
				if (box.GetType().Name == "MessageBoxForm")
				{
					// Recorded before answering, so tests can assert the exact caption and text in
					// order.
					boxes.Add(box.Text + ": " + box.GetType().GetField("msgbox_text", Private).GetValue(box));
					box.DialogResult = answer;
				}
		}

		/// <summary>
		/// Runs the form's events and timers on this thread. On timeout the failure lists every box
		/// seen so far.
		/// </summary>
		void PumpUntil(Func<bool> done, int seconds = 60)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!done() && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(1);
			}
			Assert.True(done(), "timed out; message boxes: " + string.Join(" | ", boxes));
		}

		T Field<T>(string name)
		{
			return (T)typeof(fMain).GetField(name, Private).GetValue(form);
		}

		object Call(string name, params object[] args)
		{
			return typeof(fMain).GetMethod(name, Private).Invoke(form, args);
		}

		string Status { get { return Field<ToolStripStatusLabel>("toolSSStatus").Text; } }

		void PlugIn()
		{
			list.Plug(device);
			// label4 turns visible only once the serial number has been read, so it marks the end
			// of the connect sequence.
			PumpUntil(() => Field<Label>("label4").Visible);
		}

		static string Record(uint address, byte[] data)
		{
			List<byte> bytes = new List<byte> { (byte)(data.Length + 5) };
			// BitConverter gives host order. Reversing gives the big-endian address an S3 record
			// holds on a little-endian host.
			bytes.AddRange(BitConverter.GetBytes(address).Reverse());
			bytes.AddRange(data);
			// The checksum is the ones' complement of the low byte of the sum of the count,
			// address and data bytes. The count, e.g. 37 for 32 data bytes, covers the 4 address
			// bytes, the data and this byte.
			bytes.Add((byte)~bytes.Sum(b => b));
			return "S3" + string.Concat(bytes.Select(b => b.ToString("X2")));
		}

		/// <summary>
		/// Code at 0x2000 and the info block at 0x3FF5C, in 32-byte S3 records joined by CRLF.
		/// </summary>
		static string Firmware(uint project = 100, uint product = 10, ushort hwMin = 1, ushort hwMax = 5, uint oem = 0xFFFF)
		{
			// 160 bytes is five 32-byte records, ending at 0x3FFFC.
			byte[] info = new byte[160];
			BitConverter.GetBytes(hwMax).CopyTo(info, 96);
			BitConverter.GetBytes(hwMin).CopyTo(info, 100);
			BitConverter.GetBytes(oem).CopyTo(info, 104);
			BitConverter.GetBytes(product).CopyTo(info, 140);
			BitConverter.GetBytes(project).CopyTo(info, 144);
			List<string> lines = new List<string>();
			for (int i = 0; i < Code.Length; i += 32)
				lines.Add(Record(0x2000 + (uint)i, Code.Skip(i).Take(32).ToArray()));
			for (int i = 0; i < info.Length; i += 32)
				lines.Add(Record(0x3FF5C + (uint)i, info.Skip(i).Take(32).ToArray()));
			// The last byte is the checksum. FlashIsRefusedWithoutAFileThatLoads changes it so
			// that the load fails at flash time.
			lines.Add("S70500002000DA");
			return string.Join("\r\n", lines) + "\r\n";
		}

		/// <summary>
		/// What Open does once the dialog has given a file name.
		/// </summary>
		void Open(string firmware)
		{
			File.WriteAllText(file, firmware);
			Assert.True((bool)Call("Extracts19file", file));
			// Open sets this after the dialog; without it Flash reports that no firmware is
			// loaded.
			typeof(fMain).GetField("Firmware_Loaded", Private).SetValue(form, true);
		}

		void Flash()
		{
			Call("bFlashApplicationFile_Click", form, EventArgs.Empty);
		}

		void FlashToTheEnd()
		{
			Flash();
			PumpUntil(() => Field<Label>("lStatus").Text == "Succes flash, Remove USB", 300);
		}

		List<byte> RecordSentCommands()
		{
			List<byte> sent = new List<byte>();
			// Byte 2 of each sent report is the command code.
			Field<UsbHidPort>("usb").OnDataSend += (sender, args) => sent.Add(((DataSendEventArgs)args).data[2]);
			return sent;
		}

		void AssertFlashHoldsFile(int crcTail)
		{
			Assert.Equal(Code, device.Flash.Skip(0x2000).Take(Code.Length));
			// The CRC covers flash from 0x2000 up to the tail and sits little-endian at the tail's
			// start. The tail is 2 bytes for bootloader 2.0.1 and 4 otherwise.
			Assert.Equal(Bootloader.Crc16(device.Flash, 0x2000, device.Flash.Length - 0x2000 - crcTail), BitConverter.ToUInt16(device.Flash, device.Flash.Length - crcTail));
		}

		[Fact]
		public void StartLoadsTitleAndLogo()
		{
			Assert.Equal("Dalvalix Firmware Updater v1.0.4", form.Text);
			Assert.Equal(150, Field<PictureBox>("pLogo").Image.Width);
			Assert.Equal("USB : Not Connected", Status);
		}

		[Fact]
		public void DevicePlugsInAndLeaves()
		{
			PlugIn();
			Assert.Equal("Status: USB Connected", Status);
			Assert.Equal("SN:2345-0042", Field<Label>("label4").Text);
			Assert.Equal("BL: 2.0.3", Field<Label>("label3").Text);

			device.Leave();
			PumpUntil(() => Status == "Status: USB Not Connected");
			Assert.False(Field<Label>("label3").Visible);
			Assert.False(Field<Label>("label4").Visible);
			Flash();
			Assert.Equal(new[] { "Error: Device not connected!" }, boxes);

			PlugIn();
			Assert.Equal("Status: USB Connected", Status);
		}

		[Fact]
		public void OpenSplitsAnExistingFileIntoLines()
		{
			File.WriteAllText(file, "S1\r\nS2");
			Assert.True((bool)Call("Extracts19file", file));
			Assert.Equal(new[] { "S1", "S2" }, Field<string[]>("s19_data_strings"));
			Assert.False((bool)Call("Extracts19file", file + ".missing"));
			Assert.Null(Field<string[]>("s19_data_strings"));
		}

		[Fact]
		public void FlashWithBootloader2()
		{
			PlugIn();
			Open(Firmware());
			FlashToTheEnd();
			AssertFlashHoldsFile(4);
			Assert.Empty(boxes);
		}

		[Fact]
		public void FlashWithBootloader201SendsEachBlockThreeTimes()
		{
			device.Version = 0x00000201;
			List<byte> sent = RecordSentCommands();
			PlugIn();
			Assert.Equal("BL: 2.0.1", Field<Label>("label3").Text);
			Open(Firmware());
			FlashToTheEnd();
			AssertFlashHoldsFile(2);
			Assert.Equal(3 * 248 * 20, sent.Count(command => command == 0x13 || command == 0x12));
		}

		[Fact]
		public void FlashWithBootloader100SkipsTheChecksAndSendsEachBlockThreeTimes()
		{
			device.Version = 1;
			device.Project = 999;
			device.OemId = 5;
			PlugIn();
			Open(Firmware(oem: 2));
			// Recording starts after connecting, so only the flash's commands are counted.
			List<byte> sent = RecordSentCommands();
			FlashToTheEnd();
			Assert.Equal(" BL: 1.0.0", Field<Label>("label3").Text);
			AssertFlashHoldsFile(4);
			Assert.Empty(boxes);
			Assert.DoesNotContain((byte)0x33, sent);
			Assert.Equal(3 * 248 * 20, sent.Count(command => command == 0x13 || command == 0x12));
		}

		[Fact]
		public void FlashIsRefusedWithoutAFileThatLoads()
		{
			PlugIn();
			Flash();
			Assert.Equal("Error: Firmware file not loaded!", boxes.Last());
			Open(Firmware().Replace("S70500002000DA", "S70500002000DB"));
			Flash();
			Assert.StartsWith("Error: Error loading firmware", boxes.Last());
			Assert.Equal("Status: Error", Status);
			Assert.Equal(0, device.Flash[0x2000]);
		}

		[Fact]
		public void FlashRefusesFirmwareThatDoesNotFitTheDevice()
		{
			PlugIn();
			var cases = new[]
			{
				(Firmware(project: 101), "Error: Wrong project!"),
				(Firmware(product: 11), "Error: Wrong product!\r\n\nCurrent : 10\r\nMust be : 11"),
				(Firmware(hwMin: 4), "Error: Wrong hardware version!"),
				(Firmware(oem: 2), "Error: Firmware do not match the hardware OEM id!"),
			};
			device.OemId = 5;
			foreach (var (firmware, message) in cases)
			{
				Open(firmware);
				Flash();
				int count = boxes.Count;
				// Wait for the new box, since the refusal can come after Flash returns.
				PumpUntil(() => boxes.Count > count);
				Assert.StartsWith(message, boxes.Last());
			}
			Assert.Equal(0, device.Flash[0x2000]);
		}

		[Fact]
		public void FlashWritesTheOemIdWhenThePasswordIsGiven()
		{
			typeof(fMain).GetField("OEMID_Write_Active", Private).SetValue(form, true);
			answer = DialogResult.Yes;
			PlugIn();
			Open(Firmware(oem: 2));
			FlashToTheEnd();
			Assert.Equal(new[] { "Question: Write OEMid to hardware?" }, boxes);
			Assert.Equal(2, device.OemId);
		}

		[Fact]
		public void FlashWithoutThePasswordWarnsAndGoesOn()
		{
			PlugIn();
			Open(Firmware(oem: 2));
			FlashToTheEnd();
			Assert.Equal(new[] { "Error: Firmware do not match the hardware OEM id! Check the OEM id in the firmware" }, boxes);
			Assert.Equal(0xFFFF, device.OemId);
		}

		[Fact]
		public void CloseStartsTheApplication()
		{
			PlugIn();
			form.Close();
			PumpUntil(() => !list.GetAllDevices().Any(), 5);
		}
	}
}
