namespace Meldaza
{
    /// <summary>
    /// Kinds of alert dialog. A second enum with the same name is declared in Meldaza.ViewModels,
    /// so files that import both namespaces must qualify the name.
    /// </summary>
    public enum NotificationType
    {
        /// <summary>
        /// Alert to confirm one or more actions.
        /// </summary>
        Confirmation,

        /// <summary>
        /// Alert to inform one or more actions.
        /// </summary>
        Notification,
        
        /// <summary>
        /// Alert to report one or more actions have went well.
        /// </summary>
        Success,

        /// <summary>
        /// Alert to report one or more actions have gone wrong.
        /// </summary>
        Error,

        /// <summary>
        /// Alert to warn one or more actions.
        /// </summary>
        Warning
    };
}
