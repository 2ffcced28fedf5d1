/*
 * Colour codes numbered 0 to 14 in declaration order, with readable aliases; each alias equals its
 * code, so a stored number is the same whichever name wrote it.
 */
namespace sync_shared.Domain.Models.Attributes
{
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
        P523U,
        /// <summary>
        /// ColorNone is 14 and has no alias.
        /// </summary>
        ColorNone,
        // Names main_shared uses, in the order of its colour titles (DefaultFolderAggregation)
        White = PWHITEU,
        Red = P1788U,
        Orange = P101U,
        Yellow = P151U,
        BloodOrange = P1775U,
        Black = PBLACKU,
        Brown = P225U,
        Green = P3255U,
        Greenapple = P375U,
        Blue = P298U,
        Skyblue = P307U,
        Purple = PPURPLEU,
        Pink = P2655U,
        Gray = P523U
    }
}
