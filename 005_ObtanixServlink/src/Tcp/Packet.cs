/*
 * Frames outgoing TCP packets as one type byte, a two-byte big-endian length, then the payload.
 * CreateConnect encodes two buffer sizes as a four-byte payload, CreateMessage wraps request
 * bytes, and WriteTo writes the frame and flushes.
 */
using Obtanix.Utility;

namespace Obtanix.Servlink.Tcp
{
   public sealed class Packet
   {
      public enum TypeId
      {
         Connect = 0,
         Request
      }

      /// <summary>
      /// Header size: one type byte plus two length bytes.
      /// </summary>
      public const int MinimumRequestPacketSize = 3;

      private readonly TypeId _channelId;
      private readonly byte[] _serviceData;

      private Packet(TypeId channelId, byte[] serviceData)
      {
         _channelId = channelId;
         _serviceData = serviceData;
      }

      /// <summary>
      /// Each size becomes two big-endian bytes, keeping only its low 16 bits. Example: 4096 gives
      /// 0x10 0x00.
      /// </summary>
      public static Packet CreateConnect(int inBufferSize, int outBufferSize)
      {
         byte[] data = new byte[] { (byte)(0xff & (inBufferSize >> 8)), (byte)(0xff & inBufferSize),
                (byte)(0xff & (outBufferSize >> 8)), (byte)(0xff & outBufferSize) };
         return new Packet(TypeId.Connect, data);
      }

      public static Packet CreateMessage(byte[] serviceData)
      {
         return new Packet(TypeId.Request, serviceData);
      }

      /// <summary>
      /// Flushing here is what pushes the frame through a buffered stream such as the one
      /// ConnectionBuilder writes to.
      /// </summary>
      public void WriteTo(System.IO.Stream outStream)
      {
         outStream.WriteByte((byte)_channelId);
         WriteDataSize(outStream);
         outStream.Write(_serviceData, 0, _serviceData.Length);
         outStream.Flush();
      }

      /// <summary>
      /// Only the low 16 bits of the length are written; a 300-byte payload gives 0x01 0x2C.
      /// </summary>
      private void WriteDataSize(System.IO.Stream outStream)
      {
         outStream.WriteByte((byte)(0xff & (_serviceData.Length >> 8)));
         outStream.WriteByte((byte)(0xff & _serviceData.Length));
      }
   }
}
