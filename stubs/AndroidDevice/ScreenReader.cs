// Stand-in for a person's eyes on the phone's screen: reads the shown page's visible elements as text lines, with their names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using SkiaSharp.Views.Forms;
using SfCalendar = Syncfusion.SfCalendar.XForms.SfCalendar;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace AndroidDevice
{
    /// <summary>One line of the screen, and what it stands for.</summary>
    sealed class ScreenEntry
    {
        public Element Element;
        public ToolbarItem ToolbarItem;
        public HeadlessDialog Dialog;
        public string DialogButton;
        public string Name;
        public string Text;
        public string Line;
        /// <summary>For a list: its items, in order.</summary>
        public List<ListItem> Items;
    }

    /// <summary>An item of a list: the ListView cell, the realised template of a CollectionView, or a child of an items layout.</summary>
    sealed class ListItem
    {
        public object Item;
        public Cell Cell;
        public Element Root;
        public int Group = -1;
        public int IndexInGroup;
    }

    sealed class Snapshot
    {
        public readonly List<ScreenEntry> Entries = new List<ScreenEntry>();
        public readonly StringBuilder Text = new StringBuilder();

        string _text;

        string TextValue => _text ?? (_text = Text.ToString().TrimEnd('\n', '\r'));

        public override string ToString() => TextValue;

        /// <summary>The element with that name, else the first whose text is that (exactly, then ignoring case and spaces round it).</summary>
        public ScreenEntry Find(string target)
        {
            return Entries.FirstOrDefault(e => e.Name == target)
                ?? Entries.FirstOrDefault(e => e.Text == target)
                ?? Entries.FirstOrDefault(e => e.Name != null && string.Equals(e.Name, target, StringComparison.OrdinalIgnoreCase))
                ?? Entries.FirstOrDefault(e => e.Text != null && string.Equals(e.Text.Trim(), target.Trim(), StringComparison.OrdinalIgnoreCase));
        }
    }

    static class ScreenReader
    {
        static readonly FieldInfo NameScopeValues = typeof(NameScope).GetField("_values", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly Assembly FormsAssembly = typeof(Element).Assembly;
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<ItemsView, Dictionary<object, View>> RealisedItems =
            new System.Runtime.CompilerServices.ConditionalWeakTable<ItemsView, Dictionary<object, View>>();

        public sealed class Result
        {
            public Snapshot Snapshot;
            public string Text => Snapshot.ToString();
        }

        public static Result Read(HeadlessDialog dialog, Page page)
        {
            var snapshot = new Snapshot();
            if (dialog != null)
            {
                ReadDialog(dialog, snapshot);
            }

            if (page == null)
            {
                snapshot.Text.AppendLine("== (no page)");
                return new Result { Snapshot = snapshot };
            }

            var kind = page is Rg.Plugins.Popup.Pages.PopupPage ? " (popup)" : IsModal(page) ? " (modal)" : string.Empty;
            snapshot.Text.AppendLine($"== {page.GetType().Name}{(string.IsNullOrEmpty(page.Title) ? string.Empty : " " + Quote(page.Title))}{kind}");
            foreach (var item in ToolbarItems(page))
            {
                var entry = new ScreenEntry { ToolbarItem = item, Text = item.Text, Line = $"ToolbarItem {Quote(item.Text)} *" };
                snapshot.Entries.Add(entry);
                snapshot.Text.AppendLine(entry.Line);
            }

            var names = new Names();
            names.Scan(page);
            if (page is ContentPage content && content.Content != null)
            {
                Walk(content.Content, names, snapshot, string.Empty, null);
            }
            else
            {
                foreach (var child in Children(page))
                {
                    Walk(child, names, snapshot, string.Empty, null);
                }
            }

            return new Result { Snapshot = snapshot };
        }

        static bool IsModal(Page page)
        {
            var modals = Device.App?.NavigationProxy?.ModalStack;
            if (modals == null)
            {
                return false;
            }

            for (Element e = page; e != null; e = e.Parent)
            {
                if (e is Page p && modals.Contains(p))
                {
                    return true;
                }
            }

            return false;
        }

        static IEnumerable<ToolbarItem> ToolbarItems(Page page)
        {
            var items = new List<ToolbarItem>();
            for (Element e = page; e is Page p; e = e.Parent)
            {
                items.AddRange(p.ToolbarItems);
            }

            return items.Distinct();
        }

        static void ReadDialog(HeadlessDialog dialog, Snapshot snapshot)
        {
            snapshot.Text.AppendLine($"== {dialog.Kind}{(string.IsNullOrEmpty(dialog.Title) ? string.Empty : " " + Quote(dialog.Title))}");
            if (!string.IsNullOrEmpty(dialog.Message))
            {
                snapshot.Text.AppendLine(Quote(dialog.Message));
            }

            if (dialog.Kind == "Prompt")
            {
                var line = $"Entry prompt [{dialog.Placeholder}] = {OneLine(dialog.Text)}";
                snapshot.Entries.Add(new ScreenEntry { Dialog = dialog, Name = "prompt", Line = line });
                snapshot.Text.AppendLine(line);
            }

            foreach (var button in dialog.Buttons)
            {
                var line = $"Button {Quote(button)} *";
                snapshot.Entries.Add(new ScreenEntry { Dialog = dialog, DialogButton = button, Text = button, Line = line });
                snapshot.Text.AppendLine(line);
            }
        }

        /// <summary>Adds the element's line (if it shows one) and walks its visible children; returns the lines it produced.</summary>
        static List<ScreenEntry> Walk(Element element, Names names, Snapshot snapshot, string indent, List<ScreenEntry> collect)
        {
            var produced = collect ?? new List<ScreenEntry>();
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return produced;
            }

            names.Scan(element);
            var name = names.NameOf(element);
            var entry = Describe(element, name);
            if (entry != null)
            {
                snapshot.Entries.Add(entry);
                produced.Add(entry);
                if (collect == null)
                {
                    snapshot.Text.AppendLine(indent + entry.Line);
                }
            }

            if (entry?.Items != null)
            {
                for (int i = 0; i < entry.Items.Count; i++)
                {
                    var item = entry.Items[i];
                    var parts = new List<ScreenEntry>();
                    if (item.Cell != null)
                    {
                        ReadCell(item.Cell, names, snapshot, parts);
                    }
                    else if (item.Root != null)
                    {
                        Walk(item.Root, names, snapshot, indent + "  ", parts);
                    }

                    var text = parts.Count > 0 ? string.Join(" | ", parts.Select(p => p.Line)) : Quote(item.Item?.ToString() ?? string.Empty);
                    var line = $"{indent}  {i}. {text}";
                    if (collect == null)
                    {
                        snapshot.Text.AppendLine(line);
                    }
                    else
                    {
                        produced.Add(new ScreenEntry { Line = $"[{i}. {text}]" });
                    }
                }

                return produced;
            }

            if (element is ListView || element is ItemsView)
            {
                return produced;
            }

            foreach (var child in Children(element))
            {
                Walk(child, names, snapshot, indent, collect == null ? null : produced);
            }

            return produced;
        }

        static void ReadCell(Cell cell, Names names, Snapshot snapshot, List<ScreenEntry> parts)
        {
            names.Scan(cell);
            switch (cell)
            {
                case ViewCell viewCell when viewCell.View != null:
                    Walk(viewCell.View, names, snapshot, string.Empty, parts);
                    break;
                case TextCell textCell:
                    AddPart(snapshot, parts, cell, names, $"{Quote(textCell.Text)}{(string.IsNullOrEmpty(textCell.Detail) ? string.Empty : " " + Quote(textCell.Detail))}", textCell.Text);
                    break;
                case SwitchCell switchCell:
                    AddPart(snapshot, parts, cell, names, $"{Quote(switchCell.Text)} {(switchCell.On ? "on" : "off")}", switchCell.Text);
                    break;
                case EntryCell entryCell:
                    AddPart(snapshot, parts, cell, names, $"{Quote(entryCell.Label)} [{entryCell.Placeholder}] = {OneLine(entryCell.Text)}", entryCell.Label);
                    break;
            }
        }

        static void AddPart(Snapshot snapshot, List<ScreenEntry> parts, Cell cell, Names names, string line, string text)
        {
            var entry = new ScreenEntry { Element = cell, Name = names.NameOf(cell), Text = text, Line = line };
            snapshot.Entries.Add(entry);
            parts.Add(entry);
        }

        internal static IEnumerable<Element> Children(Element element)
        {
            if (element is ContentPage page)
            {
                return page.Content == null ? Enumerable.Empty<Element>() : new Element[] { page.Content };
            }

            return ((IElementController)element).LogicalChildren.ToArray();
        }

        /// <summary>The element's line, or null for a container that shows nothing of its own.</summary>
        static ScreenEntry Describe(Element element, string name)
        {
            var entry = new ScreenEntry { Element = element, Name = name };
            var n = name == null ? string.Empty : " " + name;
            switch (element)
            {
                case SKCanvasView canvas:
                {
                    var width = canvas.CanvasSize.Width > 0 ? canvas.CanvasSize.Width : Math.Round(Math.Max(0, canvas.Width) * SKCanvasView.Density);
                    var height = canvas.CanvasSize.Height > 0 ? canvas.CanvasSize.Height : Math.Round(Math.Max(0, canvas.Height) * SKCanvasView.Density);
                    entry.Line = $"Canvas{n} {width}x{height}{(canvas.EnableTouchEvents ? " touch" : string.Empty)}";
                    break;
                }

                case Button button:
                    entry.Text = button.Text;
                    entry.Line = $"Button{n} {Quote(button.Text)}";
                    break;
                case ImageButton imageButton:
                    entry.Line = $"ImageButton{n} ({Source(imageButton.Source)})";
                    break;
                case Label label:
                    entry.Text = LabelText(label);
                    entry.Line = $"Label{n} {Quote(entry.Text)}";
                    break;
                case Entry textEntry:
                    entry.Text = textEntry.Text;
                    entry.Line = $"Entry{n} [{textEntry.Placeholder}] = {OneLine(textEntry.Text)}";
                    break;
                case Editor editor:
                    entry.Text = editor.Text;
                    entry.Line = $"Editor{n} [{editor.Placeholder}] = {OneLine(editor.Text)}";
                    break;
                case SearchBar searchBar:
                    entry.Text = searchBar.Text;
                    entry.Line = $"SearchBar{n} [{searchBar.Placeholder}] = {OneLine(searchBar.Text)}";
                    break;
                case Switch toggle:
                    entry.Line = $"Switch{n} {(toggle.IsToggled ? "on" : "off")}";
                    break;
                case CheckBox checkBox:
                    entry.Line = $"CheckBox{n} {(checkBox.IsChecked ? "on" : "off")}";
                    break;
                case Image image:
                    entry.Line = $"Image{n} ({Source(image.Source)})";
                    break;
                case Slider slider:
                    entry.Line = $"Slider{n} {Number(slider.Value)} ({Number(slider.Minimum)}..{Number(slider.Maximum)})";
                    break;
                case Stepper stepper:
                    entry.Line = $"Stepper{n} {Number(stepper.Value)}";
                    break;
                case Picker picker:
                    entry.Line = $"Picker{n} [{picker.Title}] = {OneLine(picker.SelectedItem == null ? string.Empty : picker.ItemDisplayBinding == null ? picker.SelectedItem.ToString() : picker.Items.ElementAtOrDefault(picker.SelectedIndex))} ({picker.Items.Count} items)";
                    break;
                case DatePicker datePicker:
                    entry.Line = $"DatePicker{n} = {datePicker.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}";
                    break;
                case TimePicker timePicker:
                    entry.Line = $"TimePicker{n} = {timePicker.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture)}";
                    break;
                case ActivityIndicator indicator:
                    if (!indicator.IsRunning && name == null)
                    {
                        return null;
                    }

                    entry.Line = $"ActivityIndicator{n} {(indicator.IsRunning ? "running" : "stopped")}";
                    break;
                case ProgressBar progress:
                    entry.Line = $"ProgressBar{n} {Number(progress.Progress)}";
                    break;
                case WebView web:
                    entry.Line = $"WebView{n} ({(web.Source as UrlWebViewSource)?.Url ?? (web.Source is HtmlWebViewSource ? "html" : string.Empty)})";
                    break;
                case ListView list:
                    entry.Items = ListItems(list);
                    entry.Line = $"ListView{n} ({entry.Items.Count} items)";
                    break;
                case ItemsView items:
                    entry.Items = RealiseItems(items);
                    entry.Line = $"{element.GetType().Name}{n} ({entry.Items.Count} items)";
                    break;
                case Layout layout when ItemsSourceOf(layout) != null:
                    entry.Items = LayoutItems(layout);
                    entry.Line = $"{element.GetType().Name}{n} ({entry.Items.Count} items)";
                    break;
                case BoxView _ when name != null:
                    entry.Line = $"BoxView{n}";
                    break;
                case BoxView _:
                case Layout _:
                    if (!Actions.IsTappable(element) && Actions.TouchEffectOf(element) == null)
                    {
                        return null;
                    }

                    entry.Line = $"{element.GetType().Name}{n}";
                    break;
                case SfCalendar calendar:
                    entry.Line = $"SfCalendar{n} {Month(calendar)}";
                    break;
                case View view:
                    if (name == null && !Actions.IsTappable(element) && Actions.TouchEffectOf(element) == null)
                    {
                        return null;
                    }

                    entry.Line = $"{element.GetType().Name}{n}";
                    break;
                default:
                    return null;
            }

            if (Actions.IsTappable(element))
            {
                entry.Line += " *";
            }

            if (element is View touchView && Actions.TouchEffectOf(touchView) != null)
            {
                entry.Line += " touch";
            }

            if (element is VisualElement visual && !visual.IsEnabled)
            {
                entry.Line += " (disabled)";
            }

            return entry;
        }

        static IEnumerable ItemsSourceOf(Layout layout)
        {
            var source = BindableLayout.GetItemsSource(layout);
            if (source != null)
            {
                return source;
            }

            var property = layout.GetType().GetProperty("ItemsSource", BindingFlags.Instance | BindingFlags.Public);
            return property != null && typeof(IEnumerable).IsAssignableFrom(property.PropertyType) ? (IEnumerable)property.GetValue(layout) : null;
        }

        /// <summary>The views made for the items of an items layout (BindableLayout, GridOptionsView): its children, or those of the one layout it wraps.</summary>
        static List<ListItem> LayoutItems(Layout layout)
        {
            int count = ItemsSourceOf(layout).Cast<object>().Count();
            IList<Element> children = ((IElementController)layout).LogicalChildren;
            while (children.Count == 1 && count != 1 && children[0] is Layout inner && ItemsSourceOf(inner) == null)
            {
                children = ((IElementController)inner).LogicalChildren;
            }

            return children.Select(c => new ListItem { Root = c, Item = c.BindingContext }).ToList();
        }

        static List<ListItem> ListItems(ListView list)
        {
            var result = new List<ListItem>();
            var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < templated.Count; g++)
                {
                    var group = templated.GetGroup(g);
                    for (int i = 0; i < group.Count; i++)
                    {
                        result.Add(new ListItem { Cell = group[i], Item = group[i].BindingContext, Group = g, IndexInGroup = i });
                    }
                }
            }
            else
            {
                for (int i = 0; i < templated.Count; i++)
                {
                    result.Add(new ListItem { Cell = templated[i], Item = templated[i].BindingContext, IndexInGroup = i });
                }
            }

            return result;
        }

        /// <summary>
        /// Every non-null item of ItemsSource gets a view built from the item template, or from the
        /// template a DataTemplateSelector picks for that item. Each view is kept for its item and
        /// dropped once the item leaves the source, so the list lists every item. On Android a
        /// CollectionView's renderer builds views only for the items in or near view and recycles
        /// them as the list scrolls.
        /// </summary>
        static List<ListItem> RealiseItems(ItemsView itemsView)
        {
            var result = new List<ListItem>();
            if (!(itemsView.ItemsSource is IEnumerable source))
            {
                return result;
            }

            var cache = RealisedItems.GetOrCreateValue(itemsView);
            var seen = new HashSet<object>();
            foreach (var item in source)
            {
                if (item == null)
                {
                    continue;
                }

                seen.Add(item);
                if (!cache.TryGetValue(item, out var view))
                {
                    var template = itemsView.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, itemsView) : itemsView.ItemTemplate;
                    view = template?.CreateContent() as View;
                    if (view != null)
                    {
                        view.BindingContext = item;
                        view.Parent = itemsView;
                    }

                    cache[item] = view;
                }

                result.Add(new ListItem { Item = item, Root = view });
            }

            foreach (var gone in cache.Keys.Where(k => !seen.Contains(k)).ToList())
            {
                cache.Remove(gone);
            }

            return result;
        }

        internal static string LabelText(Label label)
        {
            if (label.FormattedText != null && label.FormattedText.Spans.Count > 0)
            {
                return string.Concat(label.FormattedText.Spans.Select(s => s.Text));
            }

            return label.Text ?? string.Empty;
        }

        static string Source(ImageSource source)
        {
            switch (source)
            {
                case null:
                    return "none";
                case FileImageSource file:
                    return file.File ?? "none";
                case UriImageSource uri:
                    return uri.Uri?.ToString() ?? "none";
                case FontImageSource font:
                    return "glyph " + font.Glyph;
                case StreamImageSource _:
                    return "stream";
                default:
                    return source.GetType().Name;
            }
        }

        /// <summary>The month shown and its days, the chosen ones in brackets, then the days chosen in other months.</summary>
        static string Month(SfCalendar calendar)
        {
            var shown = calendar.DisplayDate;
            var chosen = (calendar.SelectedDates ?? new List<DateTime>()).Select(d => d.Date).Distinct().OrderBy(d => d).ToList();
            var days = Enumerable.Range(1, DateTime.DaysInMonth(shown.Year, shown.Month))
                .Select(d => chosen.Contains(new DateTime(shown.Year, shown.Month, d)) ? $"[{d}]" : d.ToString(CultureInfo.InvariantCulture));
            var others = chosen.Where(d => d.Year != shown.Year || d.Month != shown.Month).Select(d => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)).ToList();
            return shown.ToString("yyyy-MM", CultureInfo.InvariantCulture) + ": " + string.Join(" ", days) + (others.Count > 0 ? "; also chosen " + string.Join(" ", others) : string.Empty);
        }

        static string Number(double value) => value.ToString("0.##", CultureInfo.InvariantCulture);

        static string OneLine(string text) => (text ?? string.Empty).Replace("\r", string.Empty).Replace("\n", "\\n");

        internal static string Quote(string text) => "\"" + OneLine(text) + "\"";

        /// <summary>The names of elements: x:Name (the NameScope of the XAML root above them), else StyleId, else the field of the page or view class that holds them.</summary>
        sealed class Names
        {
            readonly Dictionary<Element, string> _fields = new Dictionary<Element, string>();
            readonly HashSet<object> _scanned = new HashSet<object>();

            public void Scan(Element root)
            {
                if (root == null || !_scanned.Add(root))
                {
                    return;
                }

                for (var type = root.GetType(); type != null && type.Assembly != FormsAssembly && type != typeof(object); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!typeof(Element).IsAssignableFrom(field.FieldType))
                        {
                            continue;
                        }

                        if (field.GetValue(root) is Element value && value != root && !_fields.ContainsKey(value))
                        {
                            _fields[value] = FieldName(field.Name);
                        }
                    }
                }
            }

            public string NameOf(Element element)
            {
                for (Element e = element; e != null; e = e.Parent)
                {
                    if (NameScope.GetNameScope(e) is NameScope scope && NameScopeValues?.GetValue(scope) is Dictionary<object, string> values
                        && values.TryGetValue(element, out var xName))
                    {
                        return xName;
                    }
                }

                if (!string.IsNullOrEmpty(element.StyleId))
                {
                    return element.StyleId;
                }

                return _fields.TryGetValue(element, out var name) ? name : null;
            }

            static string FieldName(string name)
            {
                // An auto-property's backing field <Name>k__BackingField is shown as Name.
                if (name.StartsWith("<", StringComparison.Ordinal) && name.Contains(">"))
                {
                    return name.Substring(1, name.IndexOf('>') - 1);
                }

                return name;
            }
        }
    }
}
