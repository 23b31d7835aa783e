/// <summary>
/// Selects one of two paired entries. Two vocabularies share the values: a model pair
/// (Primary = First, Second; VariantPiece.SelectVariant) and a channel pair (Animation, Effect;
/// ChannelRouter).
/// </summary>
public enum SlotIndex {
    Primary = 0,
    First = Primary,
    Second = 1,
    Animation = 0,
    Effect = 1
}
