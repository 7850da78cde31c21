/*
 * Describes one board unit by its color, kind and moved flag, and compares all three fields by
 * value. It converts to and from a DictionaryNode keyed by the constants below, so a unit can be
 * saved and read back.
 */
namespace App.Clock
{
	struct BoardUnit:Common.Support.Formats.INodeSlot
	{
		/// <summary>
		/// GetNode and SetNode use these keys; they are saved, so they must not change.
		/// </summary>
		private const int ColorKey=1;
		private const int KindKey=2;
		private const int HasMovedKey=3;
		public PlayerColor Color;
		public Direction Kind;
		public bool HasMoved;
		public BoardUnit(PlayerColor color,Direction kind,bool hasMoved=false)
		{
			Color=color;
			Kind=kind;
			HasMoved=hasMoved;
		}
		public override bool Equals(object other)
		{
			if(other is BoardUnit)
			{
				BoardUnit a=(BoardUnit)other;
				return this==a;
			}
			return false;
		}
		/// <summary>
		/// HasMoved is left out of the hash, yet equal units still get equal hashes, because ==
		/// compares every field the hash uses.
		/// </summary>
		public override int GetHashCode()
		{
			return Color.GetHashCode()^Kind.GetHashCode();
		}
		public static bool operator ==(BoardUnit left,BoardUnit right)
		{
			return left.Color==right.Color&&left.Kind==right.Kind&&left.HasMoved==right.HasMoved;
		}
		public static bool operator !=(BoardUnit left,BoardUnit right)
		{
			return!(left==right);
		}
		/// <summary>
		/// Enums are stored as their int values, so renumbering PlayerColor or Direction would
		/// change what saved data reads back as.
		/// </summary>
		public Common.Support.Formats.IPersistable GetNode()
		{
			return new Common.Support.Formats.DictionaryNode(){{ColorKey,Common.Support.Formats.NodeConverter.ToNode((int)Color)},{KindKey,Common.Support.Formats.NodeConverter.ToNode((int)Kind)},{HasMovedKey,Common.Support.Formats.NodeConverter.ToNode(HasMoved)}};
		}
		/// <summary>
		/// Reads back the same three keys that GetNode writes and casts the stored ints to the
		/// enums, overwriting every field.
		/// </summary>
		public void SetNode(Common.Support.Formats.IPersistable node)
		{
			Common.Support.Formats.DictionaryNode a=Common.Support.Formats.NodeConverter.Cast<Common.Support.Formats.DictionaryNode>(node);
			Color=(PlayerColor)Common.Support.Formats.NodeConverter.GetInt(a[ColorKey]);
			Kind=(Direction)Common.Support.Formats.NodeConverter.GetInt(a[KindKey]);
			HasMoved=Common.Support.Formats.NodeConverter.GetBool(a[HasMovedKey]);
		}
	}
}
