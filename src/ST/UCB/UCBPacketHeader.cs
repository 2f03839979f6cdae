using System;

namespace ST.UCB
{
	/// <summary>
	/// Frames a frame upload: a fixed header (frame kind, uncompressed size, data length) and then
	/// the data.
	/// </summary>
	public static class UCBPacketHeader
	{
		public const int HeaderSize = 12;

		/// <summary>
		/// True while the last frame upload timed out.
		/// </summary>
		public static volatile bool lastPacketFailed = false;

		public static byte[] SetUpHeader(byte[] data, bool isKeyFrame, UInt32 unCompressedSize)
		{
			if (data == null || data.Length == 0)
				return null;
			byte[] packet = new byte[HeaderSize + data.Length];
			BitConverter.GetBytes(isKeyFrame ? 1u : 0u).CopyTo(packet, 0);
			BitConverter.GetBytes(unCompressedSize).CopyTo(packet, 4);
			BitConverter.GetBytes((UInt32)data.Length).CopyTo(packet, 8);
			data.CopyTo(packet, HeaderSize);
			return packet;
		}
	}
}
