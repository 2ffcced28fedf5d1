namespace main_shared.ModelsDTO.Attributes
{
    /// <summary>
    /// Whether a service operation of the app went through.
    /// </summary>
    public enum ErrorCode
    {
        NoError = 0,
        Failed = 1
    }

    /// <summary>
    /// The outcome of a service operation: whether it went through, and its value.
    /// </summary>
    public class ServiceResult<T>
    {
        public ServiceResult(bool success, T result)
        {
            Success = success;
            Result = result;
        }

        public bool Success { get; }

        public T Result { get; }
    }

    /// <summary>
    /// The outcome of a service operation that gives no value back.
    /// </summary>
    public class OperationResultDTO
    {
        public OperationResultDTO(bool succeeded) => ErrorCode = succeeded ? ErrorCode.NoError : ErrorCode.Failed;

        public ErrorCode ErrorCode { get; }
    }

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

        // The names the app (Meldaza) uses
        Green = GREEN,
        Blue = BLUE,
        Red = RED
    }
}
