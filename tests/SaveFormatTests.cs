/*
 * Checks the node serializer with a dictionary that holds every node kind: extreme numbers, a
 * non-ASCII string, a time span, a date, a list with an empty node, and a nested dictionary with a
 * negative key. The dictionary is written to bytes, read back, and compared both value by value
 * and byte by byte. Other tests cover an empty clock slot in ClockStateRegistry, streams cut
 * short, and streams that return one byte per read.
 */
using System;
using System.IO;
using App.Clock;
using Common.Support.Formats;
using Xunit;

namespace Program.Tests
{
    public class SaveFormatTests
    {
        private static DictionaryNode Settings()
        {
            // The list holds a value followed by an EmptyNode, and the read-back checks both in
            // that order.
            var list = new ListNode();
            list.Add(NodeConverter.ToNode(7));
            list.Add(new EmptyNode());
            // Keys 1 to 10 each hold one kind. ulong.MaxValue and long.MinValue test the ends of
            // the 64-bit ranges, and key -1 in the inner dictionary tests a negative key.
            return new DictionaryNode
            {
                { 1, NodeConverter.ToNode(-5) },
                { 2, NodeConverter.ToNode(5u) },
                { 3, NodeConverter.ToNode(true) },
                { 4, NodeConverter.ToNode(ulong.MaxValue) },
                { 5, NodeConverter.ToNode(long.MinValue) },
                { 6, NodeConverter.ToNode("Белые") },
                { 7, NodeConverter.ToNode(TimeSpan.FromSeconds(90)) },
                { 8, NodeConverter.ToNode(new DateTime(2026, 12, 14, 6, 30, 0)) },
                { 9, list },
                { 10, new DictionaryNode { { -1, NodeConverter.ToNode(false) } } },
            };
        }

        private static byte[] Write(IPersistable node)
        {
            var stream = new MemoryStream();
            // The whole tree is written before ToArray copies the stream's bytes.
            node.Save(new NodeStreamSerializer(stream));
            return stream.ToArray();
        }

        [Fact]
        public void EveryNodeKindRoundTrips()
        {
            var read = NodeConverter.Cast<DictionaryNode>(new NodeStreamSerializer(new MemoryStream(Write(Settings()))).Exit());

            Assert.Equal(-5, NodeConverter.GetInt(read[1]));
            Assert.Equal(5u, NodeConverter.GetUInt(read[2]));
            Assert.True(NodeConverter.GetBool(read[3]));
            Assert.Equal(ulong.MaxValue, NodeConverter.GetULong(read[4]));
            Assert.Equal(long.MinValue, NodeConverter.GetLong(read[5]));
            Assert.Equal("Белые", NodeConverter.ToString(read[6]));
            Assert.Equal(TimeSpan.FromSeconds(90), NodeConverter.GetTimeSpan(read[7]));
            Assert.Equal(new DateTime(2026, 12, 14, 6, 30, 0), NodeConverter.GetDateTime(read[8]));
            var list = NodeConverter.Cast<ListNode>(read[9]);
            Assert.Equal(2, list.Count);
            Assert.Equal(7, NodeConverter.GetInt(list[0]));
            Assert.IsType<EmptyNode>(list[1]);
            Assert.False(NodeConverter.GetBool(NodeConverter.Cast<DictionaryNode>(read[10])[-1]));
            // Writing the read tree again must give the same bytes as writing the original, so
            // reading loses nothing the writer uses.
            Assert.Equal(Write(Settings()), Write(read));
        }

        [Fact]
        public void EmptyClockSlotIsSavedAsEmptyAgain()
        {
            var registry = ClockStateRegistry.Instance;

            // Restoring an empty node and saving the result must give an EmptyNode again.
            Assert.IsType<EmptyNode>(registry.Save(registry.Restore(new EmptyNode())));
        }

        [Fact]
        public void TruncatedStreamIsRefused()
        {
            byte[] data = Write(Settings());
            // The last three bytes are dropped, so the reader runs out of data near the end of the
            // tree.
            var truncated = new MemoryStream(data, 0, data.Length - 3);

            Assert.Throws<NodeFormatException>(() => new NodeStreamSerializer(truncated).Exit());
            // Cut after the kind byte of the map, before its count.
            Assert.Throws<NodeFormatException>(() => new NodeStreamSerializer(new MemoryStream(data, 0, 1)).Exit());
        }

        [Fact]
        public void StreamGivingOneByteAtATimeIsReadWhole()
        {
            // Trickle gives one byte per Read call, so the reader must keep reading until it has
            // every byte it needs; the rewrite must still match the original bytes.
            var read = new NodeStreamSerializer(new Trickle(Write(Settings()))).Exit();

            Assert.Equal(Write(Settings()), Write(read));
        }

        /// <summary>
        /// A stream that gives at most one byte for each read, as a pipe may.
        /// </summary>
        private class Trickle : MemoryStream
        {
            public Trickle(byte[] data) : base(data) { }

            public override int Read(byte[] buffer, int offset, int count)
            {
                // count is capped at 1, and the base stream advances its position as usual.
                return base.Read(buffer, offset, Math.Min(count, 1));
            }
        }
    }
}
