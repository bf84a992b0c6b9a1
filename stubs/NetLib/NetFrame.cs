// Replacement for the network library: the frame format that the client (CNetWorkGlobal) and the game server stand-in both speak.
using System;
using System.IO;
using System.Text;

namespace TorteVia_Mobile_NETLIB
{
    /// <summary>
    /// One frame: [int32 LE: length of the rest][uint16 LE: length of the name][message type full name, UTF-8][protobuf bytes].
    /// </summary>
    public static class NetFrame
    {
        public const int MAX_FRAME_LENGTH = 16 * 1024 * 1024;

        /// <summary>Writes one frame in a single write.</summary>
        public static void Write(Stream kStream, string sName, byte[] aBody)
        {
            byte[] aName = Encoding.UTF8.GetBytes(sName);
            if (aName.Length > ushort.MaxValue)
            {
                throw new ArgumentException("message name too long: " + sName);
            }
            int nRest = 2 + aName.Length + aBody.Length;
            byte[] aFrame = new byte[4 + nRest];
            WriteLE(aFrame, 0, (uint)nRest, 4);
            WriteLE(aFrame, 4, (uint)aName.Length, 2);
            Buffer.BlockCopy(aName, 0, aFrame, 6, aName.Length);
            Buffer.BlockCopy(aBody, 0, aFrame, 6 + aName.Length, aBody.Length);
            kStream.Write(aFrame, 0, aFrame.Length);
            kStream.Flush();
        }

        /// <summary>Writes a message under its runtime type's full name (e.g. "vallerel.S2C_CtrlNewConnectResult").</summary>
        public static void Write(Stream kStream, object kMessage)
        {
            Write(kStream, kMessage.GetType().FullName, Serialize(kMessage));
        }

        /// <summary>Reads one frame; null when the stream ends cleanly before a frame begins.</summary>
        public static CNetRecvMsg Read(Stream kStream)
        {
            byte[] aHead = new byte[4];
            if (!ReadFully(kStream, aHead, 4, true))
            {
                return null;
            }
            int nRest = (int)ReadLE(aHead, 0, 4);
            if (nRest < 2 || nRest > MAX_FRAME_LENGTH)
            {
                throw new InvalidDataException("bad frame length " + nRest);
            }
            byte[] aRest = new byte[nRest];
            ReadFully(kStream, aRest, nRest, false);
            int nNameLength = (int)ReadLE(aRest, 0, 2);
            if (2 + nNameLength > nRest)
            {
                throw new InvalidDataException("bad name length " + nNameLength);
            }
            string sName = Encoding.UTF8.GetString(aRest, 2, nNameLength);
            byte[] aBody = new byte[nRest - 2 - nNameLength];
            Buffer.BlockCopy(aRest, 2 + nNameLength, aBody, 0, aBody.Length);
            return new CNetRecvMsg(sName, aBody);
        }

        /// <summary>The protobuf bytes of a message, by its runtime type.</summary>
        public static byte[] Serialize(object kMessage)
        {
            using (MemoryStream kStream = new MemoryStream())
            {
                ProtoBuf.Serializer.NonGeneric.Serialize(kStream, kMessage);
                return kStream.ToArray();
            }
        }

        /// <summary>A message of the given type from its protobuf bytes.</summary>
        public static object Deserialize(Type kType, byte[] aBody)
        {
            using (MemoryStream kStream = new MemoryStream(aBody))
            {
                return ProtoBuf.Serializer.NonGeneric.Deserialize(kType, kStream);
            }
        }

        private static bool ReadFully(Stream kStream, byte[] aBuffer, int nCount, bool bEndAllowed)
        {
            int nRead = 0;
            while (nRead < nCount)
            {
                int n = kStream.Read(aBuffer, nRead, nCount - nRead);
                if (n <= 0)
                {
                    if (nRead == 0 && bEndAllowed)
                    {
                        return false;
                    }
                    throw new EndOfStreamException("connection closed inside a frame");
                }
                nRead += n;
            }
            return true;
        }

        private static void WriteLE(byte[] aBuffer, int nOffset, uint uValue, int nBytes)
        {
            for (int i = 0; i < nBytes; i++)
            {
                aBuffer[nOffset + i] = (byte)(uValue >> (8 * i));
            }
        }

        private static uint ReadLE(byte[] aBuffer, int nOffset, int nBytes)
        {
            uint uValue = 0;
            for (int i = 0; i < nBytes; i++)
            {
                uValue |= (uint)aBuffer[nOffset + i] << (8 * i);
            }
            return uValue;
        }
    }
}
