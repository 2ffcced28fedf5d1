/*
 * Holds the outcome shared by every response wrapper: either a successful Item with an empty
 * Message, or a failure Message with a default Item. On failure, the NotAuthorized and
 * NotConnected flags are parsed from the message.
 */
namespace oauth_shared.Domain.Services.Communication
{
    public abstract class BaseResponse<T>
    {
        public bool Success { get; protected set; }
        /// <summary>
        /// These are public settable fields, unlike Success and Message, so code outside the class
        /// hierarchy can change them.
        /// </summary>
        public bool NotAuthorized;
        public bool NotConnected;
        public string Message { get; protected set; }
        public T Item { get; private set; }

        protected BaseResponse(T item)
        {
            Success = true;
            Message = string.Empty;
            Item = item;
        }

        /// <summary>
        /// On this path Item becomes null for reference types. A null message throws here, before
        /// any subclass check runs.
        /// </summary>
        protected BaseResponse(string message)
        {
            Success = false;
            Message = message;
            Item = default;
            NotAuthorized = message.Contains("Not authorized");
            NotConnected = message.Contains("Not connected");
        }
    }
}
