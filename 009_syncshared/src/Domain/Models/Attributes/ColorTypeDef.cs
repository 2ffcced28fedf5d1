namespace sync_shared.Domain.Models.Attributes
{
    /// <summary>
    /// Each color is stored by its ordinal, so inserting a member shifts every saved color after
    /// it.
    /// </summary>
    public enum ColorTypeDef
    {
        PWHITEU,
        P1788U,
        P101U,
        P151U,
        P1775U,
        PBLACKU,
        P225U,
        P3255U,
        P375U,
        P298U,
        P307U,
        PPURPLEU,
        P2655U,
        P523U
    }
}
