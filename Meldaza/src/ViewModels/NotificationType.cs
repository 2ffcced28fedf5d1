using Meldaza;
using Meldaza.Resources.Languages;
using sync_shared.Domain.Models.Base;
using sync_shared.Services.Data.Common;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Meldaza.ViewModels
{
    /// <summary>
	/// Enum that stores the notification type.
	/// </summary>
    public enum NotificationType
    {
        /// <summary>
        /// This NotificationType differs from the alert enum of the same name in the Meldaza
        /// namespace.
        /// </summary>
        News,
        Reminder,
        Filling,
        SharedDocument,
        ContactAdded,
        ContactRequest,
    }
}
