/*
 * BaseResponse is the base of the service result wrappers: one constructor builds a success that
 * carries an item, the other a failure that carries a message.
 */
namespace sync_shared.Domain.Services.Communication
{
    public abstract class BaseResponse<T>
    {
        public bool Success { get; protected set; }
        public string Message { get; protected set; }
        /// <summary>
        /// Item has a private setter, so derived responses cannot replace it; it is set only by the
        /// two constructors below.
        /// </summary>
        public T Item { get; private set; }

        /// <summary>
        /// Success path: Success is true, Message is empty and Item holds the given value, which
        /// may itself be null.
        /// </summary>
        protected BaseResponse(T item)
        {
            Success = true;
            Message = string.Empty;
            Item = item;
        }

        /// <summary>
        /// Failure path: Success is false, the message is kept and Item is default(T), null for
        /// reference types.
        /// </summary>
        protected BaseResponse(string message)
        {
            Success = false;
            Message = message;
            Item = default(T);
        }
    }
}
