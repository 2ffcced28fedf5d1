using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OneSignalSDK.Xamarin;
using onesignal_shared.Configuration;
using onesignal_shared.Domain.Services;

namespace onesignal_shared.Services
{
    /// <summary>
    /// Every call goes straight to the shared OneSignal.Default instance, so all instances of this
    /// service act on the same SDK state.
    /// </summary>
    public class OneSignalService : IOneSignalService
    {
        public OneSignalService()
        {
            // Consent must be required before Initialize so no data is sent until PrivacyConsent
            // is granted on the next lines.
            OneSignal.Default.RequiresPrivacyConsent = true;
            OneSignal.Default.Initialize(OneSignalConstant.cOneSignalApiID);
            // Consent is granted right after initialization, so the requirement set above never
            // holds data back in this code.
            OneSignal.Default.PrivacyConsent = true;
            // Asks the user for push permission each time a service is constructed; construct it
            // once per app start.
            OneSignal.Default.PromptForPushNotificationsWithUserResponse(true);
            OneSignal.Default.SetLaunchURLsInApp(false);
        }

        /// <summary>
        /// Runs in the background and returns at once; callers cannot await it or learn whether
        /// linking succeeded, since every exception is swallowed.
        /// </summary>
        public void Registration(string userid, string email)
        {
            Task.Run(async () =>
            {
                try
                {
                    // The external id is set before the e-mail; if it throws, the e-mail is never
                    // set.
                    await OneSignal.Default.SetExternalUserId(userid);
                    await OneSignal.Default.SetEmail(email);
                }
                catch (Exception ex)
                { }
            });
        }

        public void SetLanguage(string lang)
        {
            Task.Run(async () =>
            {
                try
                {
                    await OneSignal.Default.SetLanguage(lang);
                }
                catch (Exception ex)
                { }
            });
        }

        /// <summary>
        /// A null argument throws inside the task and no tag is sent.
        /// </summary>
        public void SetFirstScan(string category, string type, string brand)
        {
            Task.Run(async () =>
            {
                try
                {
                    var tags = new Dictionary<string, object>();
                    // Product type and category are lower-cased but brand is upper-cased, so " Foo
                    // " is stored as "FOO"; audience filters must match that case.
                    tags.Add(OneSignalConstant.cTagProducType, type.ToLower().Trim());
                    tags.Add(OneSignalConstant.cTagCategory, category.ToLower().Trim());
                    tags.Add(OneSignalConstant.cTagBrand, brand.ToUpper().Trim());
                    await OneSignal.Default.SendTags(tags);
                }
                catch (Exception ex)
                { }
            });
        }

        /// <summary>
        /// The new-user tag follows the flag: true sends "yes", false clears it.
        /// </summary>
        public void SetNewUser(bool newuser)
        {
            Task.Run(async () =>
            {
                try
                {
                    var tags = new Dictionary<string, object>();
                    tags.Add(OneSignalConstant.cTagNewUser, newuser ? OneSignalConstant.cTagValueTrue : OneSignalConstant.cTagValueFalse);
                    await OneSignal.Default.SendTags(tags);
                }
                catch (Exception ex)
                { }
            });
        }

        /// <summary>
        /// The validated-account tag is always "yes"; only the two opt-ins depend on the arguments.
        /// </summary>
        public void SetValidatedAccountOptIn(bool emailproduct, bool emailapp)
        {
            Task.Run(async () =>
            {
                try
                {
                    var tags = new Dictionary<string, object>();
                    tags.Add(OneSignalConstant.cTagValidatedAccount, OneSignalConstant.cTagValueTrue);
                    tags.Add(OneSignalConstant.cTagOptinEmailApps, emailapp ? OneSignalConstant.cTagValueTrue : OneSignalConstant.cTagValueFalse);
                    tags.Add(OneSignalConstant.cTagOptinEmailProducts, emailproduct ? OneSignalConstant.cTagValueTrue : OneSignalConstant.cTagValueFalse);
                    await OneSignal.Default.SendTags(tags);
                }
                catch (Exception ex)
                { }
            });
        }

        /// <summary>
        /// Codes outside the listed values map to "unknown". The age tag is only set for profile 1
        /// and the pro tag only for profile 2; otherwise each is "unknown".
        /// </summary>
        public void SetProfile(int profile, int ageprofile, int proprofile)
        {
            Task.Run(async () =>
            {
                try
                {
                    var _strUserProfile = OneSignalConstant.cTagValueUnkown;
                    if (profile == 1) _strUserProfile = OneSignalConstant.cTagValueStudent;
                    if (profile == 2) _strUserProfile = "business";

                    var _strAgeProfile = OneSignalConstant.cTagValueUnkown;
                    // Example: profile 2, ageprofile 3, proprofile 1 sends "business", "unknown",
                    // "teacher".
                    if (profile == 1)
                    {
                        if (ageprofile == 1) _strAgeProfile = "under14";
                        if (ageprofile == 2) _strAgeProfile = "between14-16";
                        if (ageprofile == 3) _strAgeProfile = "over16";
                    }

                    var _strProPProfile = OneSignalConstant.cTagValueUnkown;
                    if (profile == 2)
                    {
                        if (proprofile == 1) _strProPProfile = OneSignalConstant.cTagValueTeacher;
                        if (proprofile == 2) _strProPProfile = "professional";
                        if (proprofile == 3) _strProPProfile = "other";
                    }

                    var tags = new Dictionary<string, object>();
                    tags.Add(OneSignalConstant.cTagUserProfile, _strUserProfile);
                    tags.Add(OneSignalConstant.cTagAgeProfile, _strAgeProfile);
                    tags.Add(OneSignalConstant.cTagProPProfile, _strProPProfile);
                    await OneSignal.Default.SendTags(tags);
                }
                catch (Exception ex)
                { }
            });
        }

        public void SetDeleteAccount()
        {
            Task.Run(async () =>
            {
                try
                {
                    var tags = new Dictionary<string, object>();
                    tags.Add(OneSignalConstant.cTagDeletedAccount, OneSignalConstant.cTagValueTrue);
                    await OneSignal.Default.SendTags(tags);
                }
                catch (Exception ex)
                { }
            });
        }

        /// <summary>
        /// Runs synchronously, unlike the tag methods; failures are swallowed.
        /// </summary>
        public void EnablePush()
        {
            try
            {
                OneSignal.Default.PushEnabled = true;
            }
            catch (Exception ex)
            {
            }
        }

        public void DisablePush()
        {
            try
            {
                OneSignal.Default.PushEnabled = false;
            }
            catch (Exception ex)
            {
            }
        }
    }
}
