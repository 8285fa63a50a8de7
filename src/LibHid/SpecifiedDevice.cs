using System;
using System.Threading;
using HidSharp;

namespace LibHid
{
	/// <summary>
	/// The opened device: SendData writes one output report, and a background thread reads the
	/// input reports and raises DataRecieved for each.
	/// </summary>
	public class SpecifiedDevice : IDisposable
	{
		readonly HidStream stream;

		public event DataRecievedEventHandler DataRecieved;
		public event DataSendEventHandler DataSend;

		public SpecifiedDevice(HidStream stream)
		{
			this.stream = stream;
			stream.ReadTimeout = Timeout.Infinite;
			new Thread(ReadReports) { IsBackground = true }.Start();
		}

		/// <summary>
		/// data is the whole report, report id first.
		/// </summary>
		public void SendData(byte[] data)
		{
			stream.Write(data);
			DataSend?.Invoke(this, new DataSendEventArgs(data));
		}

		void ReadReports()
		{
			try
			{
				while (true)
					DataRecieved?.Invoke(this, new DataRecievedEventArgs(stream.Read()));
			}
			catch (Exception)
			{
				// The stream was closed or the device has gone: reading ends.
			}
		}

		/// <summary>
		/// Closes the stream without waiting for the reader thread.
		/// </summary>
		public void Dispose()
		{
			stream.Close();
		}
	}
}
