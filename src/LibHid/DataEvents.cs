using System;

namespace LibHid
{
	#region events
	/// <summary>
	/// Handler for data received from the device.
	/// </summary>
	public delegate void DataRecievedEventHandler(object sender, DataRecievedEventArgs args);
	/// <summary>
	/// Handler for data sent to the device.
	/// </summary>
	public delegate void DataSendEventHandler(object sender, DataSendEventArgs args);

	/// <summary>
	/// One input report read from the device, report id first.
	/// </summary>
	public class DataRecievedEventArgs : EventArgs
	{
		public readonly byte[] data;
		public DataRecievedEventArgs(byte[] data) { this.data = data; }
	}

	/// <summary>
	/// One output report written to the device, report id first.
	/// </summary>
	public class DataSendEventArgs : EventArgs
	{
		public readonly byte[] data;
		public DataSendEventArgs(byte[] data) { this.data = data; }
	}
	#endregion
}
