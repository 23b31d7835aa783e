namespace Fendavio
{
	/// <summary>
	/// Kind of an equipped item part; the values are bits, as ItemModel ORs them into ItemFlags.
	/// </summary>
	public enum EnumItemType
	{
		SPEAR = 1,
		GLOVE = 2,
		SHIELD = 4
	}
}
