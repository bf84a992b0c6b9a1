// Replacement for the network library: reads and writes little-endian primitives over a byte array (global namespace, as its callers use it).
using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;

/// <summary>
/// Values in order, little-endian: byte, bool (1 byte), int/uint (4), ulong (8), float (4), double (8),
/// string (uint byte count, then UTF-8). One position serves reads and writes; writes grow the array.
/// </summary>
public class MemoryArchive
{
    private byte[] m_aBuffer;
    private int m_nLength;
    private int m_nPosition;

    /// <summary>An empty archive to write into (the game server stand-in builds the game's data blobs with it).</summary>
    public MemoryArchive()
        : this(new byte[0])
    {
    }

    public MemoryArchive(byte[] aBuffer)
    {
        m_aBuffer = aBuffer == null ? new byte[0] : aBuffer;
        m_nLength = m_aBuffer.Length;
    }

    public int p_nPosition
    {
        get { return m_nPosition; }
        set { m_nPosition = value; }
    }

    public int p_nLength
    {
        get { return m_nLength; }
    }

    /// <summary>The archive's bytes (what was given or written).</summary>
    public byte[] ToArray()
    {
        byte[] aBytes = new byte[m_nLength];
        Buffer.BlockCopy(m_aBuffer, 0, aBytes, 0, m_nLength);
        return aBytes;
    }

    public byte GetByte() { return Take(1)[0]; }
    public bool GetBool() { return Take(1)[0] != 0; }
    public int GetInt() { return BinaryPrimitives.ReadInt32LittleEndian(Take(4)); }
    public uint GetUInt() { return BinaryPrimitives.ReadUInt32LittleEndian(Take(4)); }
    public ulong GetULong() { return BinaryPrimitives.ReadUInt64LittleEndian(Take(8)); }
    public float GetFloat() { return BinaryPrimitives.ReadSingleLittleEndian(Take(4)); }
    public double GetDouble() { return BinaryPrimitives.ReadDoubleLittleEndian(Take(8)); }

    public string GetString()
    {
        uint uCount = GetUInt();
        if (uCount > (uint)(m_nLength - m_nPosition))
        {
            throw new EndOfStreamException("MemoryArchive: string of " + uCount + " bytes past the end");
        }
        return Encoding.UTF8.GetString(Take((int)uCount));
    }

    public void SetByte(byte value) { Put(1)[0] = value; }
    public void SetBool(bool value) { Put(1)[0] = (byte)(value ? 1 : 0); }
    public void SetInt(int value) { BinaryPrimitives.WriteInt32LittleEndian(Put(4), value); }
    public void SetUInt(uint value) { BinaryPrimitives.WriteUInt32LittleEndian(Put(4), value); }
    public void SetULong(ulong value) { BinaryPrimitives.WriteUInt64LittleEndian(Put(8), value); }
    public void SetFloat(float value) { BinaryPrimitives.WriteSingleLittleEndian(Put(4), value); }
    public void SetDouble(double value) { BinaryPrimitives.WriteDoubleLittleEndian(Put(8), value); }

    public void SetString(string value)
    {
        byte[] aBytes = Encoding.UTF8.GetBytes(value == null ? string.Empty : value);
        SetUInt((uint)aBytes.Length);
        aBytes.CopyTo(Put(aBytes.Length));
    }

    private Span<byte> Take(int nCount)
    {
        if (m_nPosition + nCount > m_nLength)
        {
            throw new EndOfStreamException("MemoryArchive: read of " + nCount + " bytes at " + m_nPosition + " past the end (" + m_nLength + ")");
        }
        Span<byte> kSpan = new Span<byte>(m_aBuffer, m_nPosition, nCount);
        m_nPosition += nCount;
        return kSpan;
    }

    private Span<byte> Put(int nCount)
    {
        int nEnd = m_nPosition + nCount;
        if (nEnd > m_aBuffer.Length)
        {
            Array.Resize(ref m_aBuffer, Math.Max(nEnd, m_aBuffer.Length * 2));
        }
        if (nEnd > m_nLength)
        {
            m_nLength = nEnd;
        }
        Span<byte> kSpan = new Span<byte>(m_aBuffer, m_nPosition, nCount);
        m_nPosition = nEnd;
        return kSpan;
    }
}
