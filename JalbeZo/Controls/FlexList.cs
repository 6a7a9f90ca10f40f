/*
 * A ContentView whose content is a ScrollView wrapping a FlexLayout, with BindableLayout on the
 * FlexLayout generating the children. ItemsSource and ItemTemplate are passed straight to the
 * FlexLayout when they change. IsHorizontalScroll and Orientation both rerun UpdateLayout, which
 * sets direction, wrapping and scroll axis together from both values.
 */
using System.Collections;
using Xamarin.Forms;

namespace JalbeZo.Controls
{
    /// <summary>
    /// A FlexLayout filled from ItemsSource with the ItemTemplate given as content. With
    /// IsHorizontalScroll the items stay on one row that scrolls sideways; otherwise they wrap
    /// into rows. Orientation Vertical lays them out in a column.
    /// </summary>
    [ContentProperty(nameof(ItemTemplate))]
    public class FlexList : ContentView
    {
        /// <summary>
        /// Each new source goes to BindableLayout, which creates one child per item from the
        /// template.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(FlexList), null,
            propertyChanged: (b, o, n) => BindableLayout.SetItemsSource(((FlexList)b).flex, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(FlexList), null,
            propertyChanged: (b, o, n) => BindableLayout.SetItemTemplate(((FlexList)b).flex, (DataTemplate)n));
        /// <summary>
        /// Both layout properties call UpdateLayout rather than each setting one thing, because the
        /// wrap and the scroll axis depend on the same flag.
        /// </summary>
        public static readonly BindableProperty IsHorizontalScrollProperty = BindableProperty.Create(nameof(IsHorizontalScroll), typeof(bool), typeof(FlexList), false,
            propertyChanged: (b, o, n) => ((FlexList)b).UpdateLayout());
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(StackOrientation), typeof(FlexList), StackOrientation.Horizontal,
            propertyChanged: (b, o, n) => ((FlexList)b).UpdateLayout());

        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public DataTemplate ItemTemplate { get { return (DataTemplate)GetValue(ItemTemplateProperty); } set { SetValue(ItemTemplateProperty, value); } }
        public bool IsHorizontalScroll { get { return (bool)GetValue(IsHorizontalScrollProperty); } set { SetValue(IsHorizontalScrollProperty, value); } }
        public StackOrientation Orientation { get { return (StackOrientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }

        /// <summary>
        /// Created once and reused; only their settings change afterwards.
        /// </summary>
        readonly FlexLayout flex = new FlexLayout();
        readonly ScrollView scroll = new ScrollView();

        public FlexList()
        {
            scroll.Content = flex;
            Content = scroll;
            // Applies the defaults, Horizontal without horizontal scroll, giving a wrapping row in
            // a vertical scroll. The property-changed callbacks do not fire for default values.
            UpdateLayout();
        }

        /// <summary>
        /// Drops the items and the source they came from.
        /// </summary>
        public void Clear()
        {
            // Null goes through the ItemsSource callback to BindableLayout, which removes the
            // generated children.
            ItemsSource = null;
        }

        void UpdateLayout()
        {
            flex.Direction = Orientation == StackOrientation.Horizontal ? FlexDirection.Row : FlexDirection.Column;
            // Example: Orientation Vertical with IsHorizontalScroll gives a non-wrapping column
            // inside a horizontal scroll.
            flex.Wrap = IsHorizontalScroll ? FlexWrap.NoWrap : FlexWrap.Wrap;
            scroll.Orientation = IsHorizontalScroll ? ScrollOrientation.Horizontal : ScrollOrientation.Vertical;
        }
    }
}
