/*
 * Picks one of four item models and one of two effect handlers by the session's current item
 * variant, which is read through AppContext on every call. The constructor fixes the four models,
 * and SetHandler fills the plain or the weapon handler slot. Both getters throw when the variant
 * is neither Plain nor Weapon, so the session must report one of those two.
 */
using DilmunCommon;

public sealed class ChannelRouter {
    private ItemModel animation;
    private ItemModel effect;
    private ItemModel weaponAnimation;
    private ItemModel weaponEffect;
    private EffectHandler handler;
    private EffectHandler weaponHandler;
    public ChannelRouter(ItemModel anime, ItemModel effe,
        ItemModel animeOnWeapon, ItemModel effeOnWeapon) {
        animation = anime;
        effect = effe;
        weaponAnimation = animeOnWeapon;
        weaponEffect = effeOnWeapon;
    }

    /// <summary>
    /// Variants other than Plain and Weapon leave both handlers unchanged, and a slot never set
    /// stays null, which GetHandler then returns.
    /// </summary>
    public void SetHandler(ItemVariant variant, EffectHandler handler) {
        switch (variant) {
        case ItemVariant.Plain:
            this.handler = handler;
            break;
        case ItemVariant.Weapon:
            this.weaponHandler = handler;
            break;
        default:
            break;
        }
    }

    public ItemModel GetCurrentSlot() {
        ItemVariant variant = AppContext.GetInstance().GetSession().GetVariant();
        // Phase is fixed to Animation, so a Weapon session gets weaponAnimation and a Plain one
        // gets animation.
        SlotIndex phase = SlotIndex.Animation;
        switch (variant) {
        case ItemVariant.Plain:
            switch (phase) {
            case SlotIndex.Animation:
                return animation;
            case SlotIndex.Effect:
                return effect;
            default:
                break;
            }

            break;
        case ItemVariant.Weapon:
            switch (phase) {
            case SlotIndex.Animation:
                return weaponAnimation;
            case SlotIndex.Effect:
                return weaponEffect;
            default:
                break;
            }

            break;
        default:
            break;
        }

        throw new System.Exception();
    }

    public EffectHandler GetHandler() {
        switch (AppContext.GetInstance().GetSession().GetVariant()) {
        case ItemVariant.Plain:
            return this.handler;
        case ItemVariant.Weapon:
            return this.weaponHandler;
        default:
            throw new System.Exception();
        }
    }
}
