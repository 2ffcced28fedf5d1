/*
 * XAML markup extension choosing among three values by the main display's height in
 * device-independent units: under 580 is small, under 680 medium, otherwise big.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza
{
	[ContentProperty(nameof(ThreeScreenSizeDependentValueExtension.SmallValue))]
	public class ThreeScreenSizeDependentValueExtension : IMarkupExtension<object>
	{
		public object SmallValue { get; set; }
		public object MediumValue { get; set; }
		public object BigValue { get; set; }

		public object ProvideValue(IServiceProvider serviceProvider)
		{
			var displayInfo = DeviceDisplay.MainDisplayInfo;

			// Height is pixels over density; for example 1334 / 2 = 667 falls in the medium band.
			if (displayInfo.Height / displayInfo.Density is { } height)
			{
				if (height < 580)
				{
					return SmallValue;
				}
				else if (height < 680)
				{
					return MediumValue;
				}

				return BigValue;
			}

			return BigValue;
		}

		object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
		{
			return ((IMarkupExtension<object>)this).ProvideValue(serviceProvider);
		}
	}
}
