using System.Numerics;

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
	#endregion
}
