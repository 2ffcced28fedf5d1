/*
 * Runs a popup that lets the user change a picture by taking a photo, picking one from the
 * gallery, deleting the current one or closing. Each command ends the popup through the injected
 * PopupHelper with an (ImageStream, DeleteImage) tuple. Closing gives (null, false) and deleting
 * gives (null, true). Picking or taking gives an open stream with false, or (null, false) when
 * nothing was obtained or permission was refused. Permission problems are reported with an alert
 * before that empty result is returned.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using FFImageLoading;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Meldaza.Helpers;
using Meldaza.Resx;
using Xamarin.Essentials;

namespace Meldaza.ViewModels
{
    public class EditPicturePopupViewModel : BlockingBase
    {
        public EditPicturePopupViewModel(PopupHelper<(Stream ImageStream, bool DeleteImage)> helper, bool hideProfileImageDeletion)
        {
            PopupHelper = helper;
            TakePictureCommand = new XCommand(OnTakePictureCommand);
            PickPictureCommand = new XCommand(OnPickPictureCommand);
            DeletePictureCommand = new XCommand(OnDeletePictureCommand);
            CloseCommand = new XCommand(OnCloseCommand);
            HideProfileImageDeletion = hideProfileImageDeletion;
        }

        private PopupHelper<(Stream ImageStream, bool DeleteImage)> PopupHelper { get; }

        public ICommand TakePictureCommand { get; }

        public ICommand PickPictureCommand { get; }

        public ICommand DeletePictureCommand { get; }

        public ICommand CloseCommand { get; }

        /// <summary>
        /// Only stored here; DeletePictureCommand is created whatever its value.
        /// </summary>
        public bool HideProfileImageDeletion { get; }

        #region Commands

        private void OnCloseCommand()
        {
            PopupHelper.ClosePopup((null, false));
        }

        private void OnDeletePictureCommand()
        {
            PopupHelper.ClosePopup((null, true));
        }

        private Task OnPickPictureCommand()
        {
            return PopupHelper.ClosePopupAsync(PickPicture);
        }

        /// <summary>
        /// A null file means the picker was dismissed without a choice, which falls through to
        /// (null, false). The opened stream is returned undisposed, so the receiver of the popup
        /// result owns it.
        /// </summary>
        private async Task<(Stream ImageStream, bool DeleteImage)> PickPicture()
        {
            try
            {
                var file = await MediaPicker.PickPhotoAsync();

                if (file is not null)
                {
                    var stream = await file.OpenReadAsync();

                    return (stream, false);
                }
            }
            catch (PermissionException)
            {
                await DialogServices.DisplayAlertAsync(AppResources.EditPicturePopupPagePermissionsTitle,
                    AppResources.EditPicturePopupPageNeedGalleryPermissions, AppResources.StringOK);
            }

            return (null, false);
        }

        private Task OnTakePictureCommand()
        {
            return PopupHelper.ClosePopupAsync(TakePicture);
        }

        private async Task<(Stream ImageStream, bool DeleteImage)> TakePicture()
        {
            try
            {
                // Plugin.Media has to be initialized before its camera capability flags are read.
                await CrossMedia.Current.Initialize();

                // A missing camera and unsupported photo capture both show the camera-permissions
                // message rather than a separate one.
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await DialogServices.DisplayAlertAsync(AppResources.EditPicturePopupPagePermissionsTitle,
                        AppResources.EditPicturePopupPageNeedCameraPermissions, AppResources.StringOK);

                    return (null, false);
                }

                MediaFile file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions());

                if (file is not null)
                {
                    // As on the gallery path, the stream is handed on without being disposed.
                    Stream stream = file.GetStream();

                    return (stream, false);
                }
            }
            catch (MediaPermissionException)
            {
                await DialogServices.DisplayAlertAsync(AppResources.EditPicturePopupPagePermissionsTitle,
                    AppResources.EditPicturePopupPageNeedCameraPermissions, AppResources.StringOK);
            }

            return (null, false);
        }

        #endregion Commands
    }
}
