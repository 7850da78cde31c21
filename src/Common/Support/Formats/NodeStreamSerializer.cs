using System;
using System.Text;
using System.IO;
using System.Collections.Generic;

namespace Common.Support.Formats
{
    /// <summary>
    /// Binary serialize object format implementation
    /// </summary>
    internal class NodeStreamSerializer : INodeVisitor
    {
        private Stream stream;

        /// <summary>
        /// Create binary serializator object
        /// </summary>
        /// <param name="stream">Stream object those used for reading and writing.</param>
        public NodeStreamSerializer(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        ///  Read serialized object from stream
        /// </summary>
        /// <returns></returns>
        public IPersistable Exit()
        {
            // Reads one kind byte and builds the matching node. The node then reads its own
            // payload, recursing for lists and maps. An unknown kind throws. At end of stream
            // ReadByte returns -1, which maps to no case and so also throws.
            NodeKind kind = this.ReadKind();
            IPersistable node;
            switch (kind)
            {
                case NodeKind.Kind0: node = new EmptyNode(); break;
                case NodeKind.Kind1: node = new IntNode(); break;
                case NodeKind.Kind2: node = new UIntNode(); break;
                case NodeKind.Kind3: node = new BooleanNode(); break;
                case NodeKind.Kind5: node = new LongNode(); break;
                case NodeKind.Kind8: node = new DateTimeNode(); break;
                case NodeKind.Kind7: node = new TimeSpanNode(); break;
                case NodeKind.Kind4: node = new ULongNode(); break;
                case NodeKind.Kind6: node = new StringNode(); break;
                case NodeKind.Kind9: node = new ListNode(); break;
                case NodeKind.Kind10: node = new DictionaryNode(); break;
                default:
                    throw new NodeFormatException("Incorrect type of node " + kind);
            }
            node.Load(this);
            return node;
        }

        void WriteKind(NodeKind kind)
        {
            this.stream.WriteByte((byte)kind);
        }

        NodeKind ReadKind()
        {
            return (NodeKind)this.stream.ReadByte();
        }

        void WriteBlock(NodeKind kind, byte[] data)
        {
            this.WriteKind(kind);
            // The length is written in BitConverter order, which is the machine's byte order.
            // ReadBlock decodes it the same way.
            byte[] length = BitConverter.GetBytes(data.Length);
            this.stream.Write(length, 0, length.Length);
            this.stream.Write(data, 0, data.Length);
        }

        byte[] ReadBlock()
        {
            byte[] length = new byte[4];
            this.ReadFully(length);
            int size = BitConverter.ToInt32(length, 0);
            // A negative size is rejected, and on seekable streams so is a size larger than the
            // bytes left. This stops a corrupt header from driving an oversized read.
            if (size < 0 || (this.stream.CanSeek && size > this.stream.Length - this.stream.Position))
            {
                throw new NodeFormatException("Incorrect length of node " + size);
            }
            using (MemoryStream data = new MemoryStream())
            {
                // The buffer is capped at 4096 bytes and the data is read in chunks. A zero read
                // before the size is reached means the stream is truncated, so it throws.
                byte[] buffer = new byte[Math.Min(size, 4096)];
                while (data.Length < size)
                {
                    int read = this.stream.Read(buffer, 0, (int)Math.Min(buffer.Length, size - data.Length));
                    if (read <= 0)
                    {
                        throw new NodeFormatException("Incorrect length of node " + size);
                    }
                    data.Write(buffer, 0, read);
                }
                return data.ToArray();
            }
        }

        void WriteInt(int value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            this.stream.Write(bytes, 0, bytes.Length);
        }

        int ReadInt()
        {
            byte[] bytes = new byte[4];
            this.ReadFully(bytes);
            return BitConverter.ToInt32(bytes, 0);
        }

        void ReadFully(byte[] bytes)
        {
            // A stream may give fewer bytes than asked for in one read; a zero read before the
            // buffer is full means the stream is truncated, so it throws.
            for (int done = 0, read; done < bytes.Length; done += read)
            {
                read = this.stream.Read(bytes, done, bytes.Length - done);
                if (read <= 0)
                {
                    throw new NodeFormatException("Unexpected end of stream");
                }
            }
        }

        /// <summary>
        /// Save void object
        /// </summary>
        /// <param name="node">Void object</param>
        public void Enter(EmptyNode node)
        {
            this.WriteKind(NodeKind.Kind0);
        }
        /// <summary>
        /// Save int object
        /// </summary>
        /// <param name="node">Int object</param>
        public void Enter(IntNode node)
        {
            this.WriteBlock(NodeKind.Kind1, BitConverter.GetBytes(node.Number));
        }
        /// <summary>
        /// Load int object
        /// </summary>
        /// <param name="node">Int object</param>
        public void Exit(IntNode node)
        {
            node.Number = BitConverter.ToInt32(this.ReadBlock(), 0);
        }
        /// <summary>
        /// Save boolean object
        /// </summary>
        /// <param name="node">Boolean object</param>
        public void Enter(BooleanNode node)
        {
            // A boolean is stored as a 4-byte integer, 1 or 0. On load, any nonzero value reads
            // back as true.
            this.WriteBlock(NodeKind.Kind3, BitConverter.GetBytes(Convert.ToInt32(node.Flag)));
        }
        /// <summary>
        /// Load boolean object
        /// </summary>
        /// <param name="node">Boolean object</param>
        public void Exit(BooleanNode node)
        {
            node.Flag = Convert.ToBoolean(BitConverter.ToInt32(this.ReadBlock(), 0));
        }
        /// <summary>
        /// Save timespan object
        /// </summary>
        /// <param name="node">Timespan object</param>
        public void Enter(TimeSpanNode node)
        {
            this.WriteBlock(NodeKind.Kind7, BitConverter.GetBytes(node.Duration.Ticks));
        }
        /// <summary>
        /// Load void object
        /// </summary>
        /// <param name="node">Void object</param>
        public void Exit(EmptyNode node)
        {
        }
        /// <summary>
        /// Load timespan object
        /// </summary>
        /// <param name="node">Timespan object</param>
        public void Exit(TimeSpanNode node)
        {
            node.Duration = new TimeSpan(BitConverter.ToInt64(this.ReadBlock(), 0));
        }
        /// <summary>
        /// Save date time object
        /// </summary>
        /// <param name="node">DateTime object</param>
        public void Enter(DateTimeNode node)
        {
            this.WriteBlock(NodeKind.Kind8, BitConverter.GetBytes(node.Timestamp.Ticks));
        }
        /// <summary>
        /// Load date time object
        /// </summary>
        /// <param name="node">DateTime object</param>
        public void Exit(DateTimeNode node)
        {
            node.Timestamp = new DateTime(BitConverter.ToInt64(this.ReadBlock(), 0));
        }
        /// <summary>
        /// Save uint object
        /// </summary>
        /// <param name="node">Uint object</param>
        public void Enter(UIntNode node)
        {
            this.WriteBlock(NodeKind.Kind2, BitConverter.GetBytes(node.Number));
        }
        /// <summary>
        /// Load uint object
        /// </summary>
        /// <param name="node">Uint object</param>
        public void Exit(UIntNode node)
        {
            node.Number = BitConverter.ToUInt32(this.ReadBlock(), 0);
        }
        /// <summary>
        /// Save ulong object
        /// </summary>
        /// <param name="node">Ulong object</param>
        public void Enter(ULongNode node)
        {
            this.WriteBlock(NodeKind.Kind4, BitConverter.GetBytes(node.Number));
        }
        /// <summary>
        /// Load ulong object
        /// </summary>
        /// <param name="node">Ulong object</param>
        public void Exit(ULongNode node)
        {
            node.Number = BitConverter.ToUInt64(this.ReadBlock(), 0);
        }
        /// <summary>
        /// Save long object
        /// </summary>
        /// <param name="node">Long object</param>
        public void Enter(LongNode node)
        {
            this.WriteBlock(NodeKind.Kind5, BitConverter.GetBytes(node.Number));
        }
        /// <summary>
        /// Load long object
        /// </summary>
        /// <param name="node">Long object</param>
        public void Exit(LongNode node)
        {
            node.Number = BitConverter.ToInt64(this.ReadBlock(), 0);
        }
        /// <summary>
        /// Save string object
        /// </summary>
        /// <param name="node">String object</param>
        public void Enter(StringNode node)
        {
            // Null and empty strings are both written as a zero-length block.
            this.WriteBlock(NodeKind.Kind6, string.IsNullOrEmpty(node.Text) ? new byte[0] : System.Text.Encoding.UTF8.GetBytes(node.Text));
        }
        /// <summary>
        /// Load string object
        /// </summary>
        /// <param name="node">String object</param>
        public void Exit(StringNode node)
        {
            byte[] bytes = this.ReadBlock();
            // A zero-length block reads back as null, so an empty string does not round-trip and
            // comes back as null.
            node.Text = bytes.Length > 0 ? new string(System.Text.Encoding.UTF8.GetChars(bytes)) : null;
        }
        /// <summary>
        /// Save sequence object
        /// </summary>
        /// <param name="node">Sequence object</param>
        public void Enter(ListNode node)
        {
            this.WriteKind(NodeKind.Kind9);
            // The element count is written as a raw int with no length prefix, unlike scalar
            // blocks.
            this.WriteInt(node.Count);
            for (int i = 0; i < node.Count; ++i)
            {
                node[i].Save(this);
            }
        }
        /// <summary>
        /// Load sequence object
        /// </summary>
        /// <param name="node">Sequence object</param>
        public void Exit(ListNode node)
        {
            // A negative count just reads no elements.
            for (int count = this.ReadInt(), i = 0; i < count; ++i)
            {
                IPersistable item = this.Exit();
                node.Add(item);
            }
        }
        /// <summary>
        /// Save map object
        /// </summary>
        /// <param name="node">Map object</param>
        public void Enter(DictionaryNode node)
        {
            this.WriteKind(NodeKind.Kind10);
            int count = node.Count;
            this.WriteInt(count);
            foreach (KeyValuePair<int, IPersistable> pair in node)
            {
                // Each key comes before its value. Duplicate keys read back with the last value
                // winning, because Add overwrites.
                this.WriteInt(pair.Key);
                pair.Value.Save(this);
            }
        }
        /// <summary>
        /// Load map object
        /// </summary>
        /// <param name="node">Map object</param>
        public void Exit(DictionaryNode node)
        {
            for (int count = this.ReadInt(), i = 0; i < count; ++i)
            {
                int key = this.ReadInt();
                IPersistable value = this.Exit();
                node.Add(key, value);
            }
        }
    }
}
