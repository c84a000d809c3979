using System;
using Xamarin.Forms;

namespace RALVAVIK
{
    /// <summary>
    /// List row of CP_moveView: the item's image beside its description, in a two-column grid,
    /// bound to the row's ImageSource and Desc.
    /// </summary>
    public class ViewCell_grid : ViewCell
    {
        public ViewCell_grid()
        {
            var _image = new Image();
            _image.SetBinding(Image.SourceProperty, "ImageSource");
            var _desc = new Label { VerticalTextAlignment = TextAlignment.Center };
            _desc.SetBinding(Label.TextProperty, "Desc");

            var _grid = new Grid();
            _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            _grid.Children.Add(_image, 0, 0);
            _grid.Children.Add(_desc, 1, 0);
            View = _grid;
        }
    }
}
