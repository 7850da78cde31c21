using System;
using System.Collections.Generic;

namespace Common.Support.Formats
{
    /// <summary>
    /// Serializable wrapper for main data types
    /// </summary>
    internal static class NodeConverter
    {
        /// <summary>
        /// Convert int to serializable object
        /// </summary>
        /// <param name="value">Int value</param>
        /// <returns>Serializable int value</returns>
        public static IntNode ToNode(int value)
        {
            return new IntNode() { Number = value };
        }

        /// <summary>
        /// Convert boolean to serializable object
        /// </summary>
        /// <param name="value">Boolean value</param>
        /// <returns>Serializable boolean value</returns>
        public static BooleanNode ToNode(bool value)
        {
            return new BooleanNode() { Flag = value };
        }

        /// <summary>
        /// Convert uint to serializable object
        /// </summary>
        /// <param name="value">Uint value</param>
        /// <returns>Serializable uint value</returns>
        public static UIntNode ToNode(uint value)
        {
            return new UIntNode() { Number = value };
        }

        /// <summary>
        /// Convert string to serializable object
        /// </summary>
        /// <param name="value">String value</param>
        /// <returns>Serializable string value</returns>
        public static StringNode ToNode(string value)
        {
            return new StringNode() { Text = value };
        }

        /// <summary>
        /// Convert ulong to serializable object
        /// </summary>
        /// <param name="value">Ulong value</param>
        /// <returns>Serializable ulong value</returns>
        public static ULongNode ToNode(ulong value)
        {
            return new ULongNode() { Number = value };
        }

        /// <summary>
        /// Convert long to serializable object
        /// </summary>
        /// <param name="value">Long value</param>
        /// <returns>Serializable long value</returns>
        public static LongNode ToNode(long value)
        {
            return new LongNode() { Number = value };
        }

        /// <summary>
        /// Convert timespan to serializable object
        /// </summary>
        /// <param name="value">Timespan value</param>
        /// <returns>Serializable timespan value</returns>
        public static TimeSpanNode ToNode(TimeSpan value)
        {
            return new TimeSpanNode() { Duration = value };
        }

        /// <summary>
        /// Convert datetime to serializable object
        /// </summary>
        /// <param name="value">DateTime value</param>
        /// <returns>Serializable datetime value</returns>
        public static DateTimeNode ToNode(DateTime value)
        {
            return new DateTimeNode() { Timestamp = value };
        }

        /// <summary>
        /// Convert to serializable void object
        /// </summary>
        /// <param name="value">Serializable object</param>
        /// <returns>Serializable void object</returns>
        public static IPersistable ToNode(INodeSlot value)
        {
            // A null slot is written as an empty node, and readers turn that back into default.
            return value == null ? (IPersistable)new EmptyNode() : value.GetNode();
        }

        /// <summary>
        /// Convert sequence elements to serializable object. 
        /// All elements must implement INodeSlot interface.
        /// </summary>
        /// <param name="items">Sequence to serialization</param>
        /// <returns>Serializable sequence</returns>
        public static ListNode ToNode<T>(IEnumerable<T> items) where T : INodeSlot
        {
            return ToNode<T>(items, new NodeFactory<T>((i) => { return i.GetNode(); }));
        }

        /// <summary>
        /// Convert sequence elements to serializable object. 
        /// All elements must implement INodeSlot interface.
        /// </summary>
        /// <param name="items">Sequence to serialization</param>
        /// <param name="factory">Delegate to convert object to serializable object</param>
        /// <returns>Serializable sequence</returns>
        public static ListNode ToNode<T>(IEnumerable<T> items, NodeFactory<T> factory)
            where T : INodeSlot
        {
            ListNode result = new ListNode();
            foreach (var i in items)
            {
                // Null elements become empty nodes, so the element count and positions are kept.
                if (i == null)
                {
                    result.Add(new EmptyNode());
                }
                else
                {
                    result.Add(factory(i));
                }
            }
            return result;
        }

        /// <summary>
        /// Convert object to serializable object.
        /// </summary>
        /// <param name="value">Object to convert</param>
        /// <param name="factory">Delegate to convert object to serializable object</param>
        /// <returns>Serializable object</returns>
        public static IPersistable ToNode<T>(T value, NodeFactory<T> factory)
        {
            return value == null ? (IPersistable)new EmptyNode() : factory(value);
        }
        /// <summary>
        /// Convert serializable object to INodeSlot object.
        /// </summary>
        /// <param name="node">Object to convert</param>
        /// <param name="selector">Delegate to convert serializable object to object</param>
        /// <returns>INodeSlot object</returns>
        private static T ReadOrDefault<T>(IPersistable node, NodeSelector<T> selector)
            where T : INodeSlot
        {
            // An empty node maps to default(T), which is null for reference types.
            return node is EmptyNode ? default(T) : selector(node);
        }
        /// <summary>
        /// Convert serializable object to INodeSlot object.
        /// </summary>
        /// <param name="node">Object to convert</param>
        /// <returns>INodeSlot object</returns>
        private static T ReadOrDefault<T>(IPersistable node)
            where T : INodeSlot, new()
        {
            if (node is EmptyNode)
            {
                return default(T);
            }
            T result = new T();
            result.SetNode(node);
            return result;
        }

        /// <summary>
        /// Convert serializable object to INodeSlot object.
        /// </summary>
        /// <param name="node">Object to convert</param>
        /// <returns>INodeSlot object</returns>
        private static T ReadInstance<T>(IPersistable node)
            where T : INodeSlot, new()
        {
            T result = new T();
            result.SetNode(node);
            return result;
        }

        /// <summary>
        /// Convert serializable sequence to INodeSlot collection.
        /// </summary>
        /// <param name="collection">Collection to fill</param>
        /// <param name="node">Serializable objects</param>
        public static void FillCollection<T>(ICollection<T> collection, IPersistable node)
            where T : INodeSlot, new()
        {
            // The default selector is ReadInstance, but FillCollection still maps empty nodes to
            // default because it goes through ReadOrDefault.
            FillCollection<T>(collection, node, new NodeSelector<T>(ReadInstance<T>));
        }

        /// <summary>
        /// Convert serializable sequence to INodeSlot collection.
        /// </summary>
        /// <param name="collection">Collection to fill</param>
        /// <param name="node">Serializable objects</param>
        /// <param name="selector">Delegate to convert serializable object to INodeSlot object</param>
        public static void FillCollection<T>(ICollection<T> collection, IPersistable node, NodeSelector<T> selector)
            where T : INodeSlot, new()
        {
            // The collection is cleared first, so on a format error it ends up partly filled
            // rather than unchanged.
            collection.Clear();
            ListNode seq = Cast<ListNode>(node);
            foreach (IPersistable item in seq)
            {
                collection.Add(ReadOrDefault<T>(item, selector));
            }
        }

        /// <summary>
        /// Convert serializable sequence to INodeSlot array.
        /// </summary>
        /// <param name="array">Array to fill</param>
        /// <param name="node">Serializable objects</param>
        public static void FillArray<T>(T[] array, IPersistable node)
            where T : INodeSlot, new()
        {
            FillArray<T>(array, node, new NodeSelector<T>(ReadInstance<T>));
        }

        /// <summary>
        /// Convert serializable sequence to INodeSlot array.
        /// </summary>
        /// <param name="array">Array to fill</param>
        /// <param name="node">Serializable objects</param>
        /// <param name="selector">Delegate to convert serializable object to INodeSlot object</param>
        public static void FillArray<T>(T[] array, IPersistable node, NodeSelector<T> selector)
            where T : INodeSlot
        {
            ListNode seq = Cast<ListNode>(node);
            // Writes one slot per element. An array shorter than the list throws
            // IndexOutOfRangeException, and any extra slots are left untouched.
            for (int i = 0; i < seq.Count; ++i)
            {
                array[i] = ReadOrDefault<T>(seq[i], selector);
            }
        }

        /// <summary>
        /// Cast serializable object to the expected type.
        /// </summary>
        /// <param name="node">Data to cast</param>
        /// <returns>Typed object</returns>
        public static T Cast<T>(IPersistable node)
            where T : class
        {
            // Throws a format exception rather than returning null, so a wrong kind is reported
            // with both the expected and the actual type.
            var result = node as T;
            if (result == null)
            {
                throw new NodeFormatException(typeof(T) + " expected but was " + (node == null ? "null" : node.GetType().ToString()));
            }
            return result;
        }

        /// <summary>
        /// Convert serializable object to INodeSlot object.
        /// </summary>
        /// <param name="node">Data to cast</param>
        /// <returns>INodeSlot object</returns>
        public static T ReadObject<T>(IPersistable node)
            where T : INodeSlot, new()
        {
            if (node is EmptyNode)
            {
                return default(T);
            }
            T result = new T();
            result.SetNode(node);
            return result;
        }

        /// <summary>
        /// Convert serializable object to int object.
        /// </summary>
        /// <param name="node">Data to cast</param>
        /// <returns>Int value</returns>
        public static int GetInt(IPersistable node)
        {
            return Cast<IntNode>(node).Number;
        }

        /// <summary>
        /// Convert serializable object to uint object.
        /// </summary>
        /// <param name="node">Data to cast</param>
        /// <returns>Uint value</returns>
        public static uint GetUInt(IPersistable node)
        {
            return Cast<UIntNode>(node).Number;
        }

        /// <summary>
        /// Convert serializable object to boolean object.
        /// </summary>
        /// <param name="node">Data to cast</param>
        /// <returns>Boolean value</returns>
        public static bool GetBool(IPersistable node)
        {
            return Cast<BooleanNode>(node).Flag;
        }

        /// <summary>
        /// Convert serializable object to string object.
        /// </summary>
        /// <param name="node">Data to cast</param>
        /// <returns>string value</returns>
        public static string ToString(IPersistable node)
        {
            return Cast<StringNode>(node).Text;
        }

        /// <summary>
        /// Convert serializable object to ulong object.
        /// </summary>
        /// <param name="node">Data to cast</param>
        /// <returns>Ulong value</returns>
        public static ulong GetULong(IPersistable node)
        {
            return Cast<ULongNode>(node).Number;
        }

        /// <summary>
        /// Convert serializable object to long object.
        /// </summary>
        /// <param name="node">Data to cast</param>
        /// <returns>Long value</returns>
        public static long GetLong(IPersistable node)
        {
            return Cast<LongNode>(node).Number;
        }

        /// <summary>
        /// Convert serializable object to timespan object.
        /// </summary>
        /// <param name="node">Data to cast</param>
        /// <returns>Timespan value</returns>
        public static TimeSpan GetTimeSpan(IPersistable node)
        {
            return Cast<TimeSpanNode>(node).Duration;
        }

        /// <summary>
        /// Convert serializable object to datetime object.
        /// </summary>
        /// <param name="node">Data to cast</param>
        /// <returns>DateTime value</returns>
        public static DateTime GetDateTime(IPersistable node)
        {
            return Cast<DateTimeNode>(node).Timestamp;
        }
    }
}
