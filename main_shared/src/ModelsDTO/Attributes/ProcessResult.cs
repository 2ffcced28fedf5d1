namespace main_shared.ModelsDTO.Attributes
{
    /// <summary>
    /// The outcome of a process: whether it went through, and what it gave.
    /// </summary>
    public class ProcessResult<T>
    {
        public ProcessResult(bool isSuccess, T value = default)
        {
            IsSuccess = isSuccess;
            Value = value;
        }

        public bool IsSuccess { get; }

        public T Value { get; }
    }

    /// <summary>
    /// The format an image is written in.
    /// </summary>
    public enum ImageFormatDef
    {
        Jpeg,
        Png
    }
}
