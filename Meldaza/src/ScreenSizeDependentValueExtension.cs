/*
 * XAML markup extension that returns SmallValue when the main display's height in
 * device-independent units is under 580, else NotSmallValue.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza
{
	[ContentProperty(nameof(ScreenSizeDependentValueExtension.SmallValue))]
	public class ScreenSizeDependentValueExtension : IMarkupExtension<object>
	{
		public object SmallValue { get; set; }
		public object NotSmallValue { get; set; }

		public object ProvideValue(IServiceProvider serviceProvider)
		{
			var displayInfo = DeviceDisplay.MainDisplayInfo;

			// Height is pixels divided by density, e.g. 1920 / 3 gives 640, which is not small.
			if (((displayInfo.Height / displayInfo.Density) is { } height) && height < 580)
			{
				return SmallValue;
			}
			return NotSmallValue;
		}

		object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
		{
			return ((IMarkupExtension<object>)this).ProvideValue(serviceProvider);
		}
	}
}
