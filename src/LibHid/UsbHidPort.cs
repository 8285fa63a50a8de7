using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using HidSharp;

namespace LibHid
{
	/// <summary>
	/// Watches the HID devices and opens the one with VendorId and ProductId as SpecifiedDevice.
	/// Its reports are passed on through OnDataRecieved (raised on the reader thread) and
	/// OnDataSend.
	/// </summary>
	public class UsbHidPort : Component
	{
		/// <summary>
		/// The devices the port looks in: the machine's own unless another list is set before use.
		/// </summary>
		public static DeviceList Devices = DeviceList.Local;

		const int WM_DEVICECHANGE = 0x0219;
		string[] knownPaths;
		EventHandler<DeviceListChangedEventArgs> changed;

		public int VendorId { get; set; }
		public int ProductId { get; set; }
		/// <summary>
		/// The opened device, or null while it is not connected.
		/// </summary>
		public SpecifiedDevice SpecifiedDevice { get; private set; }

		public event EventHandler OnSpecifiedDeviceArrived;
		public event EventHandler OnSpecifiedDeviceRemoved;
		public event EventHandler OnDeviceArrived;
		public event EventHandler OnDeviceRemoved;
		public event EventHandler OnDataSend;
		public event DataRecievedEventHandler OnDataRecieved;

		public UsbHidPort(IContainer container)
		{
			container.Add(this);
			knownPaths = HidDevicePaths();
		}

		/// <summary>
		/// Opens the device when it is listed and not yet open, and drops it when it has gone.
		/// </summary>
		public void CheckDevicePresent()
		{
			HidDevice device = Devices.GetHidDeviceOrNull(VendorId, ProductId);
			if (device != null && SpecifiedDevice == null)
			{
				SpecifiedDevice = new SpecifiedDevice(device.Open());
				SpecifiedDevice.DataRecieved += (sender, args) => OnDataRecieved?.Invoke(this, args);
				SpecifiedDevice.DataSend += (sender, args) => OnDataSend?.Invoke(this, args);
				OnSpecifiedDeviceArrived?.Invoke(this, EventArgs.Empty);
			}
			else if (device == null && SpecifiedDevice != null)
			{
				SpecifiedDevice.Dispose();
				SpecifiedDevice = null;
				OnSpecifiedDeviceRemoved?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// From now on a change of the device list is handled on the window's thread.
		/// </summary>
		public void RegisterHandle(IntPtr handle)
		{
			Control window = Control.FromHandle(handle);
			Devices.Changed -= changed;
			changed = (sender, args) => window.BeginInvoke(new MethodInvoker(DevicesChanged));
			Devices.Changed += changed;
		}

		/// <summary>
		/// Windows announces a plugged or unplugged device to the window with WM_DEVICECHANGE.
		/// </summary>
		public void ParseMessages(ref Message m)
		{
			if (m.Msg == WM_DEVICECHANGE)
				DevicesChanged();
		}

		void DevicesChanged()
		{
			string[] paths = HidDevicePaths();
			bool arrived = paths.Except(knownPaths).Any();
			bool removed = knownPaths.Except(paths).Any();
			knownPaths = paths;
			if (arrived)
				OnDeviceArrived?.Invoke(this, EventArgs.Empty);
			if (removed)
				OnDeviceRemoved?.Invoke(this, EventArgs.Empty);
			CheckDevicePresent();
		}

		string[] HidDevicePaths()
		{
			return Devices.GetHidDevices().Select(device => device.DevicePath).ToArray();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Devices.Changed -= changed;
				SpecifiedDevice?.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
