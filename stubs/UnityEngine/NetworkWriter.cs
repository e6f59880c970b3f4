// Stand-in for the Unity engine: UNet's NetworkWriter, values written in order as little-endian bytes.
using System.IO;

namespace UnityEngine.Networking
{
	public class NetworkWriter
	{
		readonly MemoryStream stream = new MemoryStream();

		// Unity hands out its internal buffer; here it is exactly the bytes written
		public byte[] AsArray() { return stream.ToArray(); }

		public void Write(byte value) { stream.WriteByte(value); }

		public void Write(bool value) { stream.WriteByte(value ? (byte)1 : (byte)0); }

		public void Write(short value) {
			stream.WriteByte((byte)value);
			stream.WriteByte((byte)(value >> 8));
		}

		public void Write(int value) {
			stream.WriteByte((byte)value);
			stream.WriteByte((byte)(value >> 8));
			stream.WriteByte((byte)(value >> 16));
			stream.WriteByte((byte)(value >> 24));
		}

		public void Write(float value) { Write(System.BitConverter.SingleToInt32Bits(value)); }

		public void Write(Vector3 value) {
			Write(value.x);
			Write(value.y);
			Write(value.z);
		}

		public void Write(Quaternion value) {
			Write(value.x);
			Write(value.y);
			Write(value.z);
			Write(value.w);
		}
	}
}
