/*
 * Picks one of two carousel data templates for each item, based on the main display's orientation
 * at the moment a template is selected.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Meldaza
{
    public class CardOrNoteDetailOrientationTemplateSelector : DataTemplateSelector
    {
           public DataTemplate CarouselLandscape { get; set; }

           public DataTemplate CarouselPortrait {get;set;}
        
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
          // Any orientation other than Landscape, including Unknown, uses the portrait template.
          if (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape)
          {
            return CarouselLandscape;
          }

          return CarouselPortrait;
        }
    }
}
