/*
 * XAML markup extension that picks one of two LayoutOptions from the main page's height: below 580
 * gives SmallValue, otherwise NotSmallValue.
 */
using System;
using System.Diagnostics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza
{
	[ContentProperty(nameof(ScreenSizeDependentLayoutValueExtension.SmallValue))]
	public class ScreenSizeDependentLayoutValueExtension : IMarkupExtension<LayoutOptions>
	{
		public LayoutOptions SmallValue { get; set; }
		public LayoutOptions NotSmallValue { get; set; }

		public LayoutOptions ProvideValue(IServiceProvider serviceProvider)
		{

			// With no main page set, NotSmallValue is returned.
			if (Application.Current.MainPage is { } mainPage)
			{
				Debug.WriteLine(mainPage.Height);

				if (mainPage.Height < 580)
				{
					return SmallValue;
				}
				else
				{
					return NotSmallValue;
				}
			}

			return NotSmallValue;
		}

		/// <summary>
		/// The untyped interface call goes to the typed overload, so both return the same value.
		/// </summary>
		object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
		{
			return ((IMarkupExtension<LayoutOptions>)this).ProvideValue(serviceProvider);
		}
	}
}
