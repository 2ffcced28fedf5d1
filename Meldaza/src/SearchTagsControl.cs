/*
 * Overlays semi-transparent coloured rectangles on another view, the RelativeTo view, to mark tag
 * regions. Each tag's corners are fractions of that view's size, so they are scaled by its width
 * and height and offset by its position. The control redraws when Tags is replaced or when the
 * RelativeTo view changes size. It moves its SizeChanged subscription whenever RelativeTo is
 * reassigned.
 */
using System;
using System.Collections.Generic;
using main_shared.ModelsDTO.Attributes;
using main_shared.ModelsDTO.Search;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Meldaza
{
    public class SearchTagsControl : ContentView
    {
        /// <summary>
        /// Holds one Path per drawn tag and is cleared before every redraw, so old shapes never
        /// pile up.
        /// </summary>
        private readonly AbsoluteLayout _container;

        /// <summary>
        /// Detaching from the old view stops a replaced view from triggering redraws. Assigning
        /// RelativeTo does not draw by itself; drawing waits for the next size change or Tags
        /// change.
        /// </summary>
        private void OnRelativeToChanged(View oldView)
        {
            if (oldView != null)
            {
                oldView.SizeChanged -= OnRelativeToSizeChanged;
            }

            if (RelativeTo != null)
            {
                RelativeTo.SizeChanged += OnRelativeToSizeChanged;
            }
        }

        private void OnRelativeToSizeChanged(object sender, EventArgs e)
        {
            DrawTags();
        }

        public SearchTagsControl()
        {
            _container = new AbsoluteLayout() { BackgroundColor = Color.Transparent };
            base.Content = _container;
        }

        public static readonly BindableProperty TagsProperty =
            BindableProperty.Create(nameof(Tags), typeof(List<FoundTagWordsDTO>), typeof(SearchTagsControl),
                propertyChanged: (b, o, n) =>
                {
                    ((SearchTagsControl) b).OnTagsChanged();
                });
        public static readonly BindableProperty RelativeToProperty =
            BindableProperty.Create(nameof(RelativeTo), typeof(View), typeof(SearchTagsControl),
                propertyChanged: (b, o, n) =>
                {
                    ((SearchTagsControl) b).OnRelativeToChanged((View)o);
                });

        public List<FoundTagWordsDTO> Tags
        {
            get => (List<FoundTagWordsDTO>) GetValue(TagsProperty);
            set => SetValue(TagsProperty, value);
        }

        public View RelativeTo
        {
            get => (View) GetValue(RelativeToProperty);
            set => SetValue(RelativeToProperty, value);
        }

        /// <summary>
        /// Clearing first means setting Tags to null leaves an empty overlay.
        /// </summary>
        private void OnTagsChanged()
        {
            _container.Children.Clear();

            if (Tags != null)
            {
                DrawTags();
            }
        }

        /// <summary>
        /// Uses RelativeTo's X and Y, its position inside its own parent, as the offset for every
        /// rectangle.
        /// </summary>
        private Point GetOrigin()
        {
            var x = RelativeTo.X;
            var y = RelativeTo.Y;

            return new Point(x, y);
        }

        /// <summary>
        /// Any colour other than the three listed ones falls through to black.
        /// </summary>
        private Color GetColor(ColorResultType color)
        {
            switch (color)
            {
                case ColorResultType.Green:
                    return Color.LightGreen;
                case ColorResultType.Blue:
                    return Color.LightBlue;
                case ColorResultType.Red:
                    return Color.LightCoral;
            }

            return Color.Black;
        }

        private void DrawTags()
        {
            _container.Children.Clear();

            // Nothing is drawn until RelativeTo exists and has a positive size, so the unsized -1
            // values and zero values produce no shapes.
            if (RelativeTo?.Width > 0 && RelativeTo?.Height > 0 && Tags != null)
            {
                var origin = GetOrigin();

                Xamarin.Forms.Rectangle rect;

                foreach (var tagWordDto in Tags)
                {
                    foreach (var tagDto in tagWordDto.Tags)
                    {
                        // For example, TopLeft (0.25, 0.5) on a 200×100 view at origin (10, 20)
                        // gives x = 0.25·200+10 = 60 and y = 0.5·100+20 = 70.
                        var topLeftX =tagDto.TopLeft.X * RelativeTo.Width + origin.X;
                        var topLeftY =tagDto.TopLeft.Y * RelativeTo.Height + origin.Y;
                        var bottomRightX =tagDto.BottomRight.X * RelativeTo.Width + origin.X;
                        var bottomRightY =tagDto.BottomRight.Y * RelativeTo.Height + origin.Y;
                        rect = new Xamarin.Forms.Rectangle(topLeftX, topLeftY,
                            bottomRightX - topLeftX, bottomRightY - topLeftY);
                        // The stroke and the fill share one colour at half opacity, so the marked
                        // content stays visible underneath.
                        var path = new Xamarin.Forms.Shapes.Path
                        {
                            BackgroundColor = Color.Transparent,
                            Stroke = GetColor(tagWordDto.Color),
                            StrokeThickness = 3,
                            Fill = new SolidColorBrush(GetColor(tagWordDto.Color)),
                            Opacity = 0.5,
                            Data = new RectangleGeometry(rect)
                        };

                        _container.Children.Add(path);
                    }
                }
            }
        }
    }
}
