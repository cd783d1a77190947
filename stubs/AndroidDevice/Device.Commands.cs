// Stand-in for a person using the phone: taps, typing, switches, pickers and lists, touches, the back key, screenshots.
using System;
using System.IO;
using System.Linq;
using Rg.Plugins.Popup.Services;
using SkiaSharp.Views.Forms;
using SfCalendar = Syncfusion.SfCalendar.XForms.SfCalendar;
using Xamarin.Forms;

namespace AndroidDevice
{
    public sealed partial class Device
    {
        /// <summary>Taps the element with that name or text: a dialog button, a toolbar item, a Button's Clicked, a Switch or CheckBox, else the tap gestures of the element, of what lies on top of it, or of its nearest ancestor that has some, else the list row it is in.</summary>
        public void Tap(string target)
        {
            OnMain(() =>
            {
                var entry = Find(target);
                if (entry.Dialog != null)
                {
                    if (entry.DialogButton == null)
                    {
                        throw new DeviceException($"'{target}' is not a button of the dialog");
                    }

                    entry.Dialog.Choose(entry.DialogButton);
                }
                else if (entry.ToolbarItem != null)
                {
                    RunApp(((IMenuItemController)entry.ToolbarItem).Activate);
                }
                else
                {
                    RunApp(Actions.Tap(entry.Element));
                }

                Settle();
            });
        }

        /// <summary>Types text into an Entry, Editor, SearchBar or a prompt: focus, text, then done (Completed) and focus leaves.</summary>
        public void Type(string target, string text)
        {
            OnMain(() =>
            {
                var entry = Find(target);
                if (entry.Dialog != null && entry.DialogButton == null)
                {
                    entry.Dialog.Text = text;
                    Settle();
                    return;
                }

                if (!(entry.Element is InputView input) && !(entry.Element is EntryCell))
                {
                    throw new DeviceException($"'{target}' is not a text field");
                }

                if (entry.Element is EntryCell cell)
                {
                    RunApp(() =>
                    {
                        cell.Text = text;
                        ((IEntryCellController)cell).SendCompleted();
                    });
                    Settle();
                    return;
                }

                var field = (InputView)entry.Element;
                if (!field.IsEnabled || field.IsReadOnly)
                {
                    throw new DeviceException($"'{target}' does not take text (disabled or read-only)");
                }

                RunApp(() => SetFocus(field, true));
                // The whole text is set in one step, so TextChanged fires once with the final
                // text, where a phone keyboard usually changes it a key at a time.
                RunApp(() => field.Text = text);
                RunApp(() =>
                {
                    switch (field)
                    {
                        case Entry textEntry:
                            textEntry.SendCompleted();
                            break;
                        case SearchBar searchBar:
                            ((ISearchBarController)searchBar).OnSearchButtonPressed();
                            break;
                    }
                });
                RunApp(() => SetFocus(field, false));
                Settle();
            });
        }

        static void SetFocus(VisualElement element, bool focused)
        {
            ((IVisualElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focused);
        }

        /// <summary>Flips a Switch, CheckBox or SwitchCell.</summary>
        public void Toggle(string target)
        {
            OnMain(() =>
            {
                var entry = Find(target);
                switch (entry.Element)
                {
                    case Switch _:
                    case CheckBox _:
                        RunApp(Actions.Tap(entry.Element));
                        break;
                    case SwitchCell cell:
                        // The cell's On is flipped directly, with no tap on the row or its switch,
                        // so handlers tied to tapping the cell do not run.
                        RunApp(() => cell.On = !cell.On);
                        break;
                    default:
                        throw new DeviceException($"'{target}' is not a switch or check box");
                }

                Settle();
            });
        }

        /// <summary>Chooses item INDEX (from 0): of a calendar, the day INDEX of the month shown; of a Picker (its selection), of a ListView (the row's tap: selection and ItemTapped), of a CollectionView or an items layout (the selection, and a tap inside the item).</summary>
        public void Pick(string target, int index)
        {
            OnMain(() =>
            {
                var entry = Find(target);
                if (entry.Element is SfCalendar calendar)
                {
                    var shown = calendar.DisplayDate;
                    if (index < 1 || index > DateTime.DaysInMonth(shown.Year, shown.Month))
                    {
                        throw new DeviceException($"'{target}' shows {shown:yyyy-MM}: days 1..{DateTime.DaysInMonth(shown.Year, shown.Month)}");
                    }

                    TapDay(calendar, target, new DateTime(shown.Year, shown.Month, index));
                    return;
                }

                if (entry.Element is Picker picker)
                {
                    if (!picker.IsEnabled)
                    {
                        throw new DeviceException($"'{target}' is disabled");
                    }

                    if (index < 0 || index >= picker.Items.Count)
                    {
                        throw new DeviceException($"'{target}' has {picker.Items.Count} items (0..{picker.Items.Count - 1})");
                    }

                    // No selection dialog opens first, as it does on Android; the index is set
                    // directly, so SelectedIndexChanged runs once without the dialog's own events.
                    RunApp(() => picker.SelectedIndex = index);
                    Settle();
                    return;
                }

                if (entry.Items == null)
                {
                    throw new DeviceException($"'{target}' is neither a picker nor a list");
                }

                if (index < 0 || index >= entry.Items.Count)
                {
                    throw new DeviceException($"'{target}' has {entry.Items.Count} items (0..{entry.Items.Count - 1})");
                }

                var item = entry.Items[index];
                if (item.Cell != null)
                {
                    RunApp(Actions.RowTap(item.Cell) ?? throw new DeviceException($"row {index} of '{target}' cannot be tapped"));
                }
                else
                {
                    Action tap = item.Root == null ? null : Actions.TapInside(item.Root);
                    if (entry.Element is SelectableItemsView selectable && selectable.SelectionMode != SelectionMode.None)
                    {
                        RunApp(() => selectable.SelectedItem = item.Item);
                    }
                    else if (tap == null)
                    {
                        throw new DeviceException($"item {index} of '{target}' does not answer taps");
                    }

                    if (tap != null)
                    {
                        RunApp(tap);
                    }
                }

                Settle();
            });
        }

        /// <summary>A finger on the element at (X, Y) device-independent units from its top left: pressed, moved, released (or cancelled).</summary>
        public void Touch(string target, string action, float x, float y)
        {
            OnMain(() =>
            {
                var entry = Find(target);
                if (entry.Element == null)
                {
                    throw new DeviceException($"'{target}' takes no touches");
                }

                RunApp(Actions.Touch(entry.Element, action, x, y));
                Settle();
            });
        }

        /// <summary>The hardware back key: closes the open dialog, else the top popup (unless it handles back), else goes back in the top modal or main page (popping a modal page that does not handle it).</summary>
        public void Back()
        {
            OnMain(() =>
            {
                var dialog = TopDialog();
                if (dialog != null)
                {
                    dialog.Dismiss();
                    Settle();
                    return;
                }

                var popups = PopupNavigation.Instance.PopupStack;
                if (popups.Count > 0)
                {
                    var top = popups[popups.Count - 1];
                    RunApp(() =>
                    {
                        if (!top.SendBackButtonPressed())
                        {
                            PopupNavigation.Instance.RemovePageAsync(top);
                        }
                    });
                    Settle();
                    return;
                }

                var root = TopRoot();
                if (root == null)
                {
                    throw new DeviceException("no page is shown");
                }

                // Android's drawer closes on back before the page hears of it.
                for (var page = root; page != null; page = page is FlyoutPage f ? f.Detail : page is IPageContainer<Page> c ? c.CurrentPage : null)
                {
                    if (page is FlyoutPage flyout && flyout.IsPresented)
                    {
                        RunApp(() => flyout.IsPresented = false);
                        Settle();
                        return;
                    }
                }

                var app = App;
                RunApp(() =>
                {
                    if (root.SendBackButtonPressed())
                    {
                        return;
                    }

                    if (app.NavigationProxy.ModalStack.Contains(root))
                    {
                        app.MainPage.Navigation.PopModalAsync();
                    }
                    else
                    {
                        _messages.Add("> back: nothing to go back to (Android would close the app)");
                    }
                });
                Settle();
            });
        }

        /// <summary>Paints the canvas afresh and saves it as PNG.</summary>
        public void Shot(string target, string file)
        {
            OnMain(() =>
            {
                var entry = Find(target);
                if (!(entry.Element is SKCanvasView canvas))
                {
                    throw new DeviceException($"'{target}' is not a canvas");
                }

                var path = Path.GetFullPath(file);
                var folder = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                RunApp(canvas.InvalidateSurface);
                if (!canvas.SavePng(path))
                {
                    throw new DeviceException($"'{target}' has nothing painted (it has no size)");
                }

                _messages.Add($"> saved {target} to {path}");
                Settle();
            });
        }

        ScreenEntry Find(string target)
        {
            var snapshot = ScreenReader.Read(TopDialog(), TopView()).Snapshot;
            var entry = snapshot.Find(target) ?? throw new DeviceException($"nothing named or reading '{target}' on the screen");
            if (entry.Dialog == null && TopDialog() != null)
            {
                throw new DeviceException("a dialog is open: tap one of its buttons or press back first");
            }

            return entry;
        }

        /// <summary>Moves a finger along a slider to VALUE: drag started, the value (its ValueChanged handlers run), drag completed.</summary>
        public void Slide(string target, double value)
        {
            OnMain(() =>
            {
                var entry = Find(target);
                if (!(entry.Element is Slider slider))
                {
                    throw new DeviceException($"'{target}' is not a slider");
                }

                if (!slider.IsEnabled)
                {
                    throw new DeviceException($"'{target}' is disabled");
                }

                if (value < slider.Minimum || value > slider.Maximum)
                {
                    throw new DeviceException($"'{target}' goes from {slider.Minimum} to {slider.Maximum}");
                }

                RunApp(() =>
                {
                    ((ISliderController)slider).SendDragStarted();
                    // The value jumps straight to its target, so ValueChanged runs once, where
                    // dragging a real slider passes through the values in between.
                    slider.Value = value;
                    ((ISliderController)slider).SendDragCompleted();
                });
                Settle();
            });
        }

        /// <summary>Taps a day of a calendar, in any month: the calendar's month navigation brings that month up first (TapDate shows the day's month).</summary>
        public void PickDay(string target, DateTime day)
        {
            OnMain(() =>
            {
                var entry = Find(target);
                if (!(entry.Element is SfCalendar calendar))
                {
                    throw new DeviceException($"'{target}' is not a calendar");
                }

                TapDay(calendar, target, day);
            });
        }

        void TapDay(SfCalendar calendar, string target, DateTime day)
        {
            if (!calendar.IsEnabled)
            {
                throw new DeviceException($"'{target}' is disabled");
            }

            bool? tapped = null;
            RunApp(() => tapped = calendar.TapDate(day));
            Settle();
            if (tapped == false)
            {
                throw new DeviceException($"{day:yyyy-MM-dd} cannot be chosen in '{target}'");
            }
        }
    }
}
