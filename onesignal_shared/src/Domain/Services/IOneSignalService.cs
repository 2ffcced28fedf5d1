namespace onesignal_shared.Domain.Services
{
    /// <summary>
    /// All methods return void and run fire-and-forget, so callers get no completion or error
    /// signal.
    /// </summary>
    public interface IOneSignalService
    {
        void Registration(string userid, string email);
        void SetLanguage(string lang);
        void SetFirstScan(string category, string type, string brand);
        void SetValidatedAccountOptIn(bool emailproduct, bool emailapp);
        void SetProfile(int profile, int ageprofile, int proprofile);
        void SetDeleteAccount();
        void SetNewUser(bool newuser);
        void EnablePush();
        void DisablePush();
    }
}
