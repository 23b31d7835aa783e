/// <summary>
/// The OR of the item types of a model's children (ItemModel.UpdateWeaponRendering).
/// </summary>
[System.Flags]
public enum ItemFlags
{
    None = 0
}
