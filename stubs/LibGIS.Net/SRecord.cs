// Stand-in for LibGIS.Net's S-record reader: only the members the updater calls, written from
// its callers.
using System;
using System.Globalization;

namespace LibGIS.Net
{
	/// <summary>
	/// One S-record: its type digit, address and data bytes.
	/// </summary>
	public struct SRecordStructure
	{
		public int type;
		public uint address;
		public int dataLen;
		public byte[] data;
	}

	public class SRecord
	{
		/// <summary>
		/// Address bytes of S0..S9; S4 is not a record type.
		/// </summary>
		static readonly int[] AddressLength = { 2, 2, 3, 4, 0, 2, 3, 4, 3, 2 };

		/// <summary>
		/// Parses one Motorola S-record: S, type, byte count, address, data and checksum, the ones'
		/// complement of the low byte of the sum of count, address and data. Throws
		/// FormatException when the line does not parse or the checksum does not match.
		/// </summary>
		public SRecordStructure Read(string line)
		{
			line = line.Trim();
			if (line.Length < 4 || line.Length % 2 != 0 || line[0] != 'S' || line[1] < '0' || line[1] > '9' || line[1] == '4')
				throw new FormatException("Not an S-record: " + line);
			byte[] bytes = new byte[line.Length / 2 - 1];
			byte sum = 0;
			for (int i = 0; i < bytes.Length; i++)
			{
				bytes[i] = byte.Parse(line.Substring(2 + 2 * i, 2), NumberStyles.HexNumber);
				if (i < bytes.Length - 1)
					sum += bytes[i];
			}
			SRecordStructure rec = new SRecordStructure();
			rec.type = line[1] - '0';
			int addressLength = AddressLength[rec.type];
			rec.dataLen = bytes[0] - addressLength - 1;
			if (bytes[0] != bytes.Length - 1 || rec.dataLen < 0)
				throw new FormatException("Wrong byte count: " + line);
			if ((byte)~sum != bytes[bytes.Length - 1])
				throw new FormatException("Wrong checksum: " + line);
			for (int i = 1; i <= addressLength; i++)
				rec.address = (rec.address << 8) | bytes[i];
			rec.data = new byte[rec.dataLen];
			Array.Copy(bytes, 1 + addressLength, rec.data, 0, rec.dataLen);
			return rec;
		}
	}
}
