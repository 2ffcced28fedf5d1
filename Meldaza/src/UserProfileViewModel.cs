/*
 * A user profile view model that wraps a UserProfileDTO. Create fills a new DTO and the view model
 * from the profile, auth, backup-email and image services, and it can also load the picture path.
 * The three profile option properties read and write through to the DTO. ProfileProgress scores
 * those options, and ProgressDouble and IsProfileCompleted derive from that score. Username,
 * HasUsername and HasBackupEmail read static service members rather than this instance's Email or
 * BackupEmail.
 */
using System;
using System.Threading.Tasks;
using main_shared.Domain.Services;
using Meldaza.Helpers;
using sync_shared.Services.OpenAPI.v4;
using Xamarin.Forms;

namespace Meldaza
{
    public class UserProfileViewModel : BlockingBase
    {
        private string _image;
        public string EvernoteName;

        public UserProfileViewModel(UserProfileDTO dto)
        {
            Dto = dto;
        }

        public string Image
        {
            get => _image;
            // DisplayImage is computed from Image, so setting Image also raises a change
            // notification for DisplayImage.
            set => SetProperty(ref _image, value, nameof(Image), new[] { nameof(DisplayImage) });
        }

        /// <summary>
        /// A null or empty path falls back to a bundled avatar SVG, taking Item1 of the helper's
        /// result.
        /// </summary>
        public ImageSource DisplayImage =>
             string.IsNullOrEmpty(Image) ? SvgHelper.CreateAvatarSvg("avatar_000.svg").Item1 : ImageSource.FromFile(Image);

        public string UserId => Dto.UserId;
        public string Username => _getUsername();
        public bool HasOneNoteFolder => Dto.HasOneNoteFolder;
        public int? EvernoteSubscription => Dto.EvernoteSubscription;
        public bool HasEvernoteSubscription => Dto.EvernoteSubscription != null;
        /// <summary>
        /// Reads the static service value, not the BackupEmail property set by Create.
        /// </summary>
        public bool HasBackupEmail => !string.IsNullOrEmpty(BackUpEmailService.BackupEmailAddress);
        public bool IsExternalUser { get; set; }
        public string Email { get; set; }
        public bool EvernoteExportFiledNotes { get; set; }
        public bool EvernoteExportFolderNames { get; set; }
        public string BackupEmail { get; set; }

        public ProfileOptionTypeDef ProfileOption
        {
            get => Dto.ProFileOption;
            set
            {
                // Writes only when the value differs and raises no property-change notification.
                // The same holds for the age and pro option setters below.
                if (Dto.ProFileOption != value)
                    Dto.ProFileOption = value;            
            }
        }

        private string _getUsername()
        {
            // A non-empty pseudonym wins. Otherwise the name is the part of the sign-in email
            // before the first '@', and the whole string is used when there is no '@'.
            var username = AuthService.UserEmailAddress;
            if(string.IsNullOrEmpty(SharingToContactService.UserPseudoName))
            {
                username = username.Split('@')[0];
            }
            else
            {
                username = SharingToContactService.UserPseudoName;
            }
            
            return username;
        }

        public ProfileAgeOptionTypeDef ProfileAgeOption
        {
            get => Dto.ProFileAgeOption;
            set
            {
                if (Dto.ProFileAgeOption != value)
                    Dto.ProFileAgeOption = value;            
            }
        }

        public ProfileProOptionTypeDef ProfileProOption
        {
            get => Dto.ProFileProOption;
            set
            {
                if (Dto.ProFileProOption != value)
                    Dto.ProFileProOption = value;            
            }
        }

        public int ProfileProgress
        {
            get
            {
                // Each non-default option adds 50, capped at 100. For example, one option gives
                // 50, two give 100, and three give 150, which is clamped to 100.
                var value = 0;

                if(ProfileOption != default(ProfileOptionTypeDef))
                    value += 50;
                
                if(ProfileAgeOption != default(ProfileAgeOptionTypeDef))
                    value += 50;

                if(ProfileProOption != default(ProfileProOptionTypeDef))
                    value += 50;

                return Math.Min(value, 100);
            }
        }

        /// <summary>
        /// Divides by a double so the result is a fraction, e.g. 50 becomes 0.5.
        /// </summary>
        public double ProgressDouble =>
             (ProfileProgress/ 100.00);
        


        /// <summary>
        /// True once any two of the three options are non-default.
        /// </summary>
        public bool IsProfileCompleted => ProfileProgress == 100;
        public bool HasUsername => !string.IsNullOrEmpty(SharingToContactService.UserPseudoName);

        protected UserProfileDTO Dto { get; }

        public static async Task<UserProfileViewModel> Create(
            ISharedUserProfileService profileService,
            ISharedAuthService authService,
            ISharedBackupEmailService backupService,
            ISharedLocalImageService imageService,
            bool includeImage = true)
        {
            // EvernoteSubscription is 1 when Evernote is enabled and null otherwise, so
            // HasEvernoteSubscription follows EvernoteEnabled.
            var dto = new UserProfileDTO()
            {   
                EvernoteSubscription = profileService.EvernoteEnabled ? 1 : (int?)null,
                ProFileOption = profileService.ProfileOption,
                ProFileAgeOption = profileService.ProfileAgeOption,
                ProFileProOption = profileService.ProfileProOption
            };

            var user = new UserProfileViewModel(dto)
            {
                Email = authService.UserEmailAddress,
                BackupEmail = backupService.BackupEmailAddress,
                EvernoteExportFiledNotes = profileService.EvernoteExportNotesEnabled,
                EvernoteExportFolderNames = profileService.EvernoteExportFoldernamesEnabled,
                IsExternalUser = authService.IsExternalAccount,
            };

            // When the image is skipped, Image stays null and DisplayImage shows the default
            // avatar.
            if (includeImage)
                user.Image = await imageService.GetUserPictureImagePath();

            return user;
        }
    }
}
