namespace Fendavio.Data
{
    /// <summary>
    /// Kinds of motion a character or stage object plays.
    /// </summary>
    public enum EnumMotionType
    {
        ATACK,
        DIE,
        EMOTION
    }
}
