using System.Collections.Generic;

namespace NorleNo.Common.Base.Containers
{
    // ============================================================
    // CLASS: Byte stream
    //
    // DESCRIPTION:
    //      A byte stream is a first in first out stream of bytes that
    //      may be transmitted.  It is intended for easy serialization
    //      and deserialization of values for communication across to
    //      an alternative medium.
    //
	// REFERENCES:
	//		[1] Horowitz, Sahni, "Fundamentals of Data Structures in
	//		    Pascal", Second Edition, pp 30 - 31
    // ============================================================
    public class CyByteStream
    {
        // The bytes read since the transaction started
        //
        private LinkedList<byte> m_transaction;

        // The internal stream
        //
        private LinkedList<byte> m_stream = new LinkedList<byte>();

        // Returns the number of bytes in the stream
        //
        // @return - the number of bytes in the byte stream
        //
        public int Count { get { return m_stream.Count; } }

        //
        // Add a value to the byte stream
        //
        // @param b - add a byte to the end of the byte stream
        //
        public void Add(byte b)
        {
            // Bytes are appended at the tail and extracted from the head, giving
            // first-in-first-out order.
            m_stream.AddLast(b);
        }

        //
        // Add an array of values to the bye stream
        //
        // @param bytes - add the bytes to the end of the byte stream
        //
        public void AddRange(byte[] bytes)
        {
            for (int i = 0; i < bytes.Length; i++)
            {
                byte b = bytes[i];
                m_stream.AddLast(b);
            }
        }

        //
        // The following functions allow for a mark and abort option.  By doing
        // a transaction start you can write from the byte stream and then do
        // an abort calling the transaction abort method.  This will cause the
        // unread bytes to be copied back into the stream in the same order
        // as from which those bytes were formed.
        //

        // Start a transaction of reading bytes
        //
        public void TransactionStart()
        {
            // Starting a new transaction discards any bytes recorded by an earlier uncommitted
            // one, so those can no longer be restored.
            m_transaction = new LinkedList<byte>();
        }

        // Commit the read bytes since transaction start
        //
        public void TransactionCommit()
        {
            m_transaction = null;
        }

        // Abort the read bytes since transaction start
        //
        public void TransactionAbort()
        {
            // Walks the recorded bytes from last to first, pushing each onto the front, so the
            // stream regains its original order. For recorded bytes 1,2,3 the pushes are 3, then
            // 2, then 1, leaving 1,2,3 at the head. Calling this without TransactionStart throws
            // because m_transaction is null.
            while (m_transaction.Last != null)
                {
                m_stream.AddFirst(m_transaction.Last.Value);
                m_transaction.RemoveLast();
                }
            m_transaction = null;
        }

        // The following routines are geared towards a nice way for
        // deserializing.
        //

        // Removes a byte from the stream and puts it into a transaction
        // stream, if a transaction stream exists
        //
        public void RemoveFirst()
        {
            if (m_transaction != null)
            {
                // The byte is recorded before removal; on an empty stream First is null and this
                // throws.
                m_transaction.AddLast(m_stream.First.Value);
            }

            m_stream.RemoveFirst();
        }

        // Extract a UInt8 value from the byte stream.
        //
        // @return - the value to be extracted from the stream
        //
        public byte ExtractUInt8()
        {
            // Throws on an empty stream because First is null; no bytes are consumed in that case.
            byte result = m_stream.First.Value;
            m_stream.RemoveFirst();
            if (m_transaction != null)
            {
                m_transaction.AddLast(result);
            }

            return result;
        }

        // Extract a UInt16 value from the byte stream
        //
        // @return - the value extracted from the stream
        //
        public ushort ExtractUInt16()
        {
            byte b1 = ExtractUInt8();
            byte b2 = ExtractUInt8();

            // Little-endian: the first byte is the low half. Bytes 0x34, 0x12 give 0x1234.
            return (ushort) (b1 | (b2 << 0x08));
        }

        // Extract a UInt32 value from the byte stream
        //
        // @return - the value extracted from the stream
        //
        public uint ExtractUInt32()
        {
            ushort s1 = ExtractUInt16();
            ushort s2 = ExtractUInt16();

            // Built from two little-endian halves, so the bytes 01 02 03 04 give 0x04030201.
            return (s1 | (uint)(s2 << 0x10));
        }

        // Extract a UInt64 value from the byte stream
        //
        // @return - the value extracted from the stream
        //
        public ulong ExtractUInt64()
        {
            uint l1 = ExtractUInt32();
            uint l2 = ExtractUInt32();
            // The cast to ulong must come before the shift; shifting a 32-bit uint by 32 would
            // wrap the count to zero and lose the high word.
            return l1 | ((ulong) l2 << 0x20);
        }

        // Peek at the next UInt8 in the stream without removing the element
        //
        // @return - the unsigned 8 value
        //
        public byte PeekUInt8()
        {
            return m_stream.First.Value;
        }

        // Peek at the the next UInt16 in the stream without removing the element
        //
        // @return - the unsigned 16 value
        //
        public ushort PeekUInt16()
        {
            byte b1 = m_stream.First.Value;
            byte b2 = m_stream.First.Next.Value;

            // Throws if fewer than two bytes are present, because Next would be null.
            return (ushort) (b1 | (ushort) (b2 << 0x08));
        }

        // Peek at the next UInt32 in the stream without removing the element
        //
        // @return - the unsigned 32 value
        //
        public uint PeekUInt32()
        {
            byte b1 = m_stream.First.Value;
            byte b2 = m_stream.First.Next.Value;
            byte b3 = m_stream.First.Next.Next.Value;
            byte b4 = m_stream.First.Next.Next.Next.Value;

            return (uint) (b1 | (b2 << 0x08) | (b3 << 0x10) | (b4 << 0x18));
        }

        // Peek at the next UInt64 in the stream without removing the element
        //
        // @return - the unsigned 64 value
        //
        public ulong PeekUInt64()
        {
            // Requires at least eight bytes; the stream and any transaction are left unchanged.
            LinkedListNode<byte> iter = m_stream.First;
            byte b1 = iter.Value;
            byte b2 = (iter = iter.Next).Value;
            byte b3 = (iter = iter.Next).Value;
            byte b4 = (iter = iter.Next).Value;
            byte b5 = (iter = iter.Next).Value;
            byte b6 = (iter = iter.Next).Value;
            byte b7 = (iter = iter.Next).Value;
            byte b8 = iter.Next.Value;

            return b1 | ((ulong) b2 << 0x08) | ((ulong) b3 << 0x10) | ((ulong) b4 << 0x18) | ((ulong) b5 << 0x20) | ((ulong) b6 << 0x28) | ((ulong) b7 << 0x30) | ((ulong) b8 << 0x38);
        }
    }
}
