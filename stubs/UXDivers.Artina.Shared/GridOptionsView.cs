// Stand-in for the Grial UI kit: GridOptionsView, one view per item of ItemsSource laid out in columns.
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace UXDivers.Artina.Shared
{
    /// <summary>
    /// Creates a child from ItemTemplate (a DataTemplate or a DataTemplateSelector) for each item
    /// of ItemsSource, with the item as its BindingContext, and lays the children out row by row
    /// in ColumnCount columns of equal width. The children are made anew whenever ItemsSource,
    /// ItemTemplate or ColumnCount changes, or ItemsSource raises CollectionChanged.
    /// Padding is the ContentView's own.
    /// </summary>
    public class GridOptionsView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(GridOptionsView), null,
                propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(GridOptionsView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((GridOptionsView)bindable).CreateChildren());

        public static readonly BindableProperty ColumnCountProperty =
            BindableProperty.Create(nameof(ColumnCount), typeof(int), typeof(GridOptionsView), 1,
                propertyChanged: (bindable, oldValue, newValue) => ((GridOptionsView)bindable).CreateChildren());

        public static readonly BindableProperty RowSpacingProperty =
            BindableProperty.Create(nameof(RowSpacing), typeof(double), typeof(GridOptionsView), 0d,
                propertyChanged: (bindable, oldValue, newValue) => ((GridOptionsView)bindable)._grid.RowSpacing = (double)newValue);

        public static readonly BindableProperty ColumnSpacingProperty =
            BindableProperty.Create(nameof(ColumnSpacing), typeof(double), typeof(GridOptionsView), 0d,
                propertyChanged: (bindable, oldValue, newValue) => ((GridOptionsView)bindable)._grid.ColumnSpacing = (double)newValue);

        readonly Grid _grid;

        public GridOptionsView()
        {
            _grid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            Content = _grid;
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public int ColumnCount
        {
            get { return (int)GetValue(ColumnCountProperty); }
            set { SetValue(ColumnCountProperty, value); }
        }

        public double RowSpacing
        {
            get { return (double)GetValue(RowSpacingProperty); }
            set { SetValue(RowSpacingProperty, value); }
        }

        public double ColumnSpacing
        {
            get { return (double)GetValue(ColumnSpacingProperty); }
            set { SetValue(ColumnSpacingProperty, value); }
        }

        static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (GridOptionsView)bindable;
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= view.OnCollectionChanged;
            }
            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += view.OnCollectionChanged;
            }
            view.CreateChildren();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            CreateChildren();
        }

        void CreateChildren()
        {
            _grid.Children.Clear();
            _grid.RowDefinitions.Clear();
            _grid.ColumnDefinitions.Clear();

            int columns = ColumnCount > 0 ? ColumnCount : 1;
            for (int column = 0; column < columns; column++)
            {
                _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            }

            IEnumerable items = ItemsSource;
            DataTemplate template = ItemTemplate;
            if (items == null || template == null)
            {
                return;
            }

            int index = 0;
            foreach (object item in items)
            {
                View child = CreateChild(template, item);
                if (child == null)
                {
                    continue;
                }

                int row = index / columns;
                if (row == _grid.RowDefinitions.Count)
                {
                    _grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                }
                _grid.Children.Add(child, index % columns, row);
                index++;
            }
        }

        View CreateChild(DataTemplate template, object item)
        {
            if (template is DataTemplateSelector selector)
            {
                template = selector.SelectTemplate(item, this);
                if (template == null)
                {
                    return null;
                }
            }

            var child = template.CreateContent() as View;
            if (child != null)
            {
                child.BindingContext = item;
            }
            return child;
        }
    }
}
