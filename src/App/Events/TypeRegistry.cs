/*
 * Maps keys to factories for INodeSlot types so that items can be created by key, saved with their
 * type id and data, and restored as the same type. Register fills both dictionaries, Save finds
 * the id by runtime type, and Restore creates the item by id and then loads its data.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Common.Support.Formats;

namespace App.Events
{
	class TypeRegistry<TKey, TItem>
		where TKey : IConvertible
		where TItem : INodeSlot
	{
		const int TypeKey = 1;
		const int DataKey = 2;

		Dictionary<int, Factory<TItem>> factories = new Dictionary<int, Factory<TItem>>();
		Dictionary<Type, int> typeIds = new Dictionary<Type, int>();

		public void Register<T>(TKey key) where T : TItem, new()
		{
			var factory = new Factory<TItem>(() => new T());
			var id = ToId(key);
			// Dictionary.Add throws on a repeated key or type, so each key and each type can be
			// registered once.
			factories.Add(id, factory);
			typeIds.Add(typeof(T), id);
		}

		public TItem Create(TKey key)
		{
			return CreateById(ToId(key));
		}

		public TItem Restore(IPersistable node)
		{
			if (node is EmptyNode)
				return default(TItem);

			var dic = NodeConverter.Cast<DictionaryNode>(node);
			var id = NodeConverter.GetInt(dic[TypeKey]);
			var item = CreateById(id);
			item.SetNode(dic[DataKey]);
			return item;
		}

		public IPersistable Save(TItem item)
		{
			// A null slot saves as an empty node, which Restore reads back as null.
			if (item == null)
				return new EmptyNode();
			var id = GetId(item);
			return new DictionaryNode
			       {
			           {TypeKey, NodeConverter.ToNode(id)},
			           {DataKey, NodeConverter.ToNode(item)},
			       };
		}

		int ToId(TKey key)
		{
			// Keys become ints through IConvertible, so an enum key registers under its numeric
			// value.
			return key.ToInt32(CultureInfo.CurrentCulture);
		}

		TItem CreateById(int id)
		{
			// An id that was never registered throws KeyNotFoundException; GetId does the same for
			// an unregistered type.
			var factory = factories[id];
			return factory();
		}

		int GetId(TItem item)
		{
			return typeIds[item.GetType()];
		}
	}
}
