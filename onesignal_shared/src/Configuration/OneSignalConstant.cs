namespace onesignal_shared.Configuration
{
    /// <summary>
    /// Tag keys and values shared with the audience filters on the push service; renaming one
    /// breaks segments built on the old string.
    /// </summary>
    public static class OneSignalConstant
    {
        public const string cOneSignalProjectName = "MELDAZA Mobile PROD";
        /// <summary>
        /// The app id passed to Initialize in the service constructor.
        /// </summary>
        public const string cOneSignalApiID = "YOUR_ONESIGNAL_APP_ID";

        public const string cTagProducType = "product_type";
        public const string cTagCategory = "category";
        public const string cTagBrand = "brand";

        public const string cTagOptinEmailProducts = "optin_emailproducts";
        public const string cTagOptinEmailApps = "optin_emailapps";
        public const string cTagRestoredAccount = "restored_account";
        public const string cTagValidatedAccount = "validated_account";

        public const string cTagUserProfile = "user_profile";
        public const string cTagAgeProfile = "age_profile";
        public const string cTagProPProfile = "pro_profile";

        /// <summary>
        /// Booleans are sent as the strings "yes"/"no", not true/false, so filters must compare
        /// against these strings.
        /// </summary>
        public const string cTagValueTrue = "yes";
        public const string cTagValueFalse = "no";

        public const string cTagValueNotebook = "notebook";
        public const string cTagValueCard = "card";
        public const string cTagValueFlipChart = "flipchart";
        public const string cTagValueDiary = "diary";
        public const string cTagValueFlashcard = "flashcard";
        public const string cTagValueMemo = "memo";
        public const string cTagValueStudent = "student";
        public const string cTagValueTeacher = "teacher";
        public const string cTagValuePupil = "pupil";
        public const string cTagValueAdult = "adult";
        /// <summary>
        /// Fallback value for any profile code the service does not recognize.
        /// </summary>
        public const string cTagValueUnkown = "unknown";

        public const string cTagDeletedAccount = "deleted_account";
        public const string cTagNewUser = "new_user";
    }
}
