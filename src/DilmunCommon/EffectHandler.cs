namespace DilmunCommon {
    /// <summary>
    /// The handler ChannelRouter keeps per item variant (plain and weapon) beside its animation and
    /// effect models. ChannelRouter only stores and returns it; nothing in this program calls a
    /// member on it.
    /// </summary>
    public class EffectHandler {
    }
}
