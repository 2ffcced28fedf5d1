/*
 * Builds, in code, the visual tree for a selectable text item: a 36-high Grid holding a rounded
 * BoxView with a centered Label on top. Both children take Text and IsSelected by TemplateBinding
 * from the control the template is applied to. While IsSelected matches the triggers' Value, the
 * box fills with AccentColor and the label switches to OverImageTextColor.
 */
using Prism.DryIoc;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Meldaza
{
    public partial class App : PrismApplication
    {
        private sealed class SelectableTextTemplate
        {
            internal object LoadDataTemplate()
            {
                var center = new Grid
                {
                    HeightRequest = 36
                };

                // A 17 radius on a 36-high cell rounds the ends almost fully; the box stays
                // transparent until its trigger fires.
                var circle = new BoxView
                {
                    CornerRadius = new CornerRadius(17),
                    BackgroundColor = Color.Transparent
                };

                circle.Triggers.Add(new DataTrigger(typeof(BoxView))
                {
                    Binding = new TemplateBinding("IsSelected"),
                    Value = "True",
                    Setters =
                    {
                        new Setter
                        {
                            Property = VisualElement.BackgroundColorProperty,
                            Value = new DynamicResource("AccentColor")
                        }
                    }
                });

                // Added before the label, so the label draws above the box in the same Grid cell.
                center.Children.Add(circle);

                var lbl = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };

                lbl.SetBinding(Label.TextProperty, new TemplateBinding("Text"));

                // Dynamic resources follow later changes to the AccentColor entry.
                lbl.SetDynamicResource(Label.TextColorProperty, "AccentColor");

                lbl.Triggers.Add(new DataTrigger(typeof(Label))
                {
                    Binding = new TemplateBinding("IsSelected"),
                    Value = "True",
                    Setters =
                    {
                        new Setter
                        {
                            Property = Label.TextColorProperty,
                            Value = new DynamicResource("OverImageTextColor")
                        }
                    }
                });

                center.Children.Add(lbl);

                return center;
            }
        }
    }
}
