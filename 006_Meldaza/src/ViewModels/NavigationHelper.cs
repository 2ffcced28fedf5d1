namespace Meldaza.ViewModels
{
    using main_shared.ModelsDTO;
    using Newtonsoft.Json;
    using Prism.Navigation;
    using Meldaza.Views;
    using sync_shared.Services.OpenAPI.v1;
    using Xamarin.Forms;

    public class NavigationHelper : BlockingBase
    {
        /// <summary>
        /// A single shared instance is created eagerly; no other instance can be created through
        /// this member.
        /// </summary>
        public static NavigationHelper Instance { get; } = new NavigationHelper();
    }
}
