/*
 * Holds navigation parameter keys shared between view models, plus an extension that reacts to the
 * UpdateUserImage key by dropping the cached entry for a profile image file.
 */
using System.Threading.Tasks;
using FFImageLoading;
using FFImageLoading.Cache;
using Prism.Navigation;
using Xamarin.Forms;

namespace Meldaza.ViewModels
{
    public static class GlobalNavigationParameter
    {
        public const string LocalNotificationType = nameof(LocalNotificationType);
        public const string LocalNotificationId = nameof(LocalNotificationId);
        public const string UpdateUserImage = nameof(UpdateUserImage);
        public const string ContactNameFromLink = "AddContacFromLinkFlow";
        public const string ContactStatusFromLink = nameof(ContactStatusFromLink);

        public static async Task<bool> CheckAndUpdateProfileImage(this INavigationParameters parameters, string imageFilePath)
        {
            if (parameters.TryGetValue<bool>(UpdateUserImage, out var updateImage) && updateImage && imageFilePath != null)
            {
                var source = new FileImageSource() {File = imageFilePath};
                await ImageService.Instance.InvalidateCacheEntryAsync(source.File, CacheType.All, true);
            }

            // Returns the flag even when imageFilePath is null and nothing was invalidated. It is
            // false when the key is missing, because the failed TryGetValue leaves the out value
            // at its default.
            return updateImage;
        }
    }
}
