namespace main_shared.ModelsDTO.Attributes
{
    /// <summary>
    /// Numeric ids follow no hue order, so appending keeps existing ids stable.
    /// </summary>
    public enum OxColorsId
    {
        White = 0,
        Red = 1,
        Yellow = 2,
        BrightOrange = 3,
        Strawberry = 4,
        Black = 5,
        Pink = 6,
        IceMint = 7,
        Green = 8,
        BlueTurquoise = 9,
        Blue = 10,
        Purple = 11,
        Violet = 12,
        Lilac = 13
    }

    /// <summary>
    /// Unrelated to the ids in the colour enum above.
    /// </summary>
    public enum ColorResultType
    {
        GREEN = 0,
        BLUE = 1,
        RED = 2,

        // The names the app (006) uses
        Green = GREEN,
        Blue = BLUE,
        Red = RED
    }
}
