/*
 * Looks up a key in the current application's resources and returns it as T, converting an
 * OnPlatform<T> value, or default(T) when absent or of another type.
 */
namespace Meldaza
{
	using Xamarin.Forms;
	using Xamarin.Forms.PlatformConfiguration;

	public static class ResourceHelper
	{
		public static T FindResource<T>(string resourceKey)
		{
			if (Application.Current?.Resources != null)
			{
				if (Application.Current.Resources.TryGetValue(resourceKey, out object resource))
				{
					if (resource is T)
					{
						return (T)resource;
					}
					else if (resource is OnPlatform<T>)
					{
						return (T)(OnPlatform<T>)resource;
					}
				}
			}

			return default(T);
		}
	}
}
