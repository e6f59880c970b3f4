// Stand-in for the Unity engine: UNet's NetworkReader, values read in order from little-endian bytes.
namespace UnityEngine.Networking
{
	public class NetworkReader
	{
		readonly byte[] buffer;
		int position;

		public NetworkReader(byte[] buffer) { this.buffer = buffer; }

		public byte ReadByte() {
			if (position >= buffer.Length)
				throw new System.IndexOutOfRangeException("NetworkReader:ReadByte out of range:" + ToString());
			return buffer[position++];
		}

		public bool ReadBoolean() { return ReadByte() != 0; }

		public short ReadInt16() { return (short)(ReadByte() | ReadByte() << 8); }

		public int ReadInt32() { return ReadByte() | ReadByte() << 8 | ReadByte() << 16 | ReadByte() << 24; }

		public float ReadSingle() { return System.BitConverter.Int32BitsToSingle(ReadInt32()); }

		public Vector3 ReadVector3() { return new Vector3(ReadSingle(), ReadSingle(), ReadSingle()); }

		public Quaternion ReadQuaternion() { return new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }

		public override string ToString() { return "NetBuf sz:" + buffer.Length + " pos:" + position; }
	}
}
