/*
 * Shows a popup with how far a session has got (viewed out of count, as a label and a progress
 * bar) and lets the user resume it, end it or dismiss it. The static Show method creates a
 * PopupHelper, passes it to the page, pushes the page and awaits the helper's result. Each button
 * handler and the back button hand a ResumeSessionReturn value to the shared helper, and
 * OnDisappearing tells the helper the page has gone. The constructor sizes the layout from the
 * main page's height.
 */
using Rg.Plugins.Popup.Pages;
using System;
using System.Threading.Tasks;
using Meldaza.Models;
using Xamarin.Forms;

namespace Meldaza
{
	public partial class ResumeSessionPopupPage : PopupPage
	{
		private PopupHelper<ResumeSessionReturn> PopupHelper { get; }

		public ResumeSessionPopupPage(int count, int viewed, PopupHelper<ResumeSessionReturn> helper)
		{
			InitializeComponent();

			// For example, viewed 3 and count 12 give the text "3/12" and a progress of 0.25.
			this.viewedLabel.Text = string.Format("{0}/{1}", viewed, count);
			// The division is done in float, so a count of 0 gives NaN or infinity here rather
			// than throwing.
			this.progressBar.Progress = Convert.ToSingle(viewed) / Convert.ToSingle(count);

			this.PopupHelper = helper;

			var rowDefinitions = new RowDefinitionCollection();

			// There are three height bands: under 580, 580 to 679, and 680 or more. Taller screens
			// get a thicker and larger progress bar.
			if (Application.Current.MainPage.Height < 580)
            {
				this.progressBar.StrokeWidth = 25;
				this.progressBar.HeightRequest = 200;
				this.progressBar.WidthRequest = 200;

				// All bands build five rows in the same order; only the third, fixed-height row
				// changes, 70 here against 100 in the taller bands.
				rowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
				rowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
				rowDefinitions.Add(new RowDefinition { Height = new GridLength(70, GridUnitType.Absolute) });
				rowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
				rowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

				this.MainGrid.RowDefinitions = rowDefinitions;

				this.MainGrid.Margin = new Thickness(0, 30, 0, 0);

				this.MainCardView.Margin = new Thickness(30, 30, 30, 30);
			}
			else if (Application.Current.MainPage.Height < 680)
            {
				this.progressBar.StrokeWidth = 35;
				this.progressBar.HeightRequest = 230;
				this.progressBar.WidthRequest = 230;

				rowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
				rowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
				rowDefinitions.Add(new RowDefinition { Height = new GridLength(100, GridUnitType.Absolute) });
				rowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
				rowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

				this.MainGrid.RowDefinitions = rowDefinitions;

				this.MainGrid.Margin = new Thickness(0, 30, 0, 0);

				this.MainCardView.Margin = new Thickness(30, 30, 30, 30);
			}
			else
            {
				this.progressBar.StrokeWidth = 40;
				this.progressBar.HeightRequest = 260;
				this.progressBar.WidthRequest = 260;

				rowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
				rowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
				rowDefinitions.Add(new RowDefinition { Height = new GridLength(100, GridUnitType.Absolute) });
				rowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
				rowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

				this.MainGrid.RowDefinitions = rowDefinitions;

				// Only the tallest band uses the larger top margin of 50 and the larger vertical
				// card margins.
				this.MainGrid.Margin = new Thickness(0, 50, 0, 0);
				
				this.MainCardView.Margin = new Thickness(30, 50, 30, 50);

			}
		}

		/// <summary>
		/// The returned task finishes only when the helper's PopupClosesWithResult task does, not
		/// when the push completes.
		/// </summary>
		public static async Task<ResumeSessionReturn> Show(int count, int viewed, IPopupNavigation popupNavigation)
		{
			var helper = new PopupHelper<ResumeSessionReturn>(popupNavigation);
			var popup = new ResumeSessionPopupPage(count, viewed, helper);
			await popupNavigation.PushAsync(popup, true);
			return await helper.PopupClosesWithResult();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			// The helper is told after the base handling has run.
			this.PopupHelper.Disappearing();
		}

		protected override bool OnBackButtonPressed()
		{
			// Pressing back counts as Resume, not as Close.
			this.PopupHelper.ClosePopup(ResumeSessionReturn.Resume);

			return base.OnBackButtonPressed();
		}

		void OnResumeSession(object sender, EventArgs e)
		{
			this.PopupHelper.ClosePopup(ResumeSessionReturn.Resume);
		}

		void OnEndSession(object sender, EventArgs e)
		{
			this.PopupHelper.ClosePopup(ResumeSessionReturn.End);
		}

		void OnCrossTapped(object sender, EventArgs e)
        {
			// The cross gives Close, which is a separate result from End, so callers can tell
			// dismissing the popup apart from ending the session.
			this.PopupHelper.ClosePopup(ResumeSessionReturn.Close);
		}
    }
}
