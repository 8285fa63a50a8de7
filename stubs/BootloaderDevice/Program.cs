// Stand-in for the USB HID bootloader device: starts the updater with the virtual device as the
// only HID device, plugged in after the given seconds.
using System;
using System.Threading;
using LibHid;

namespace BootloaderDevice
{
	static class Program
	{
		/// <summary>
		/// BootloaderDevice.exe [name=value ...] [-PASSWORD n]: the options set the device, and all
		/// arguments go on to the updater.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			BootloaderList list = new BootloaderList();
			Bootloader device = new Bootloader(list)
			{
				Project = Option(args, "project", 100),
				Product = Option(args, "product", 10),
				HwVersion = Option(args, "hw", 3),
				ProductionCode = Option(args, "production", 2345),
				SerialNo = Option(args, "serial", 42),
				ManufacturerId = Option(args, "manufacturer", 7),
				OemId = (ushort)Option(args, "oem", 0xFFFF),
				Version = Option(args, "boot", 0x02000300),
			};
			foreach (string arg in args)
				if (arg.StartsWith("image="))
					device.ImageFile = arg.Substring(6);
			uint plug = Option(args, "plug", 2);
			if (plug == 0)
				list.Plug(device);
			else
				new Thread(() => { Thread.Sleep((int)plug * 1000); list.Plug(device); }) { IsBackground = true }.Start();
			UsbHidPort.Devices = list;
			AppDomain.CurrentDomain.ExecuteAssembly(typeof(UsbApp.fMain).Assembly.Location, args);
		}

		/// <summary>
		/// The value of name=value, decimal or 0x-hex, or the default.
		/// </summary>
		static uint Option(string[] args, string name, uint value)
		{
			foreach (string arg in args)
				if (arg.StartsWith(name + "="))
				{
					string text = arg.Substring(name.Length + 1);
					value = text.StartsWith("0x") ? Convert.ToUInt32(text.Substring(2), 16) : uint.Parse(text);
				}
			return value;
		}
	}
}
