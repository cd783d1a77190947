// Stand-in for Android's input dispatch (touch events reaching views and Xamarin.Forms gesture recognizers): what a finger on an element sets off.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace AndroidDevice
{
    static class Actions
    {
        /// <summary>The element answers a tap itself: a button, or tap gesture recognizers of its own.</summary>
        public static bool IsTappable(Element element)
        {
            return element is Button || element is ImageButton || TapRecognizers(element).Any();
        }

        static IEnumerable<TapGestureRecognizer> TapRecognizers(Element element)
        {
            return element is View view ? view.GestureRecognizers.OfType<TapGestureRecognizer>() : Enumerable.Empty<TapGestureRecognizer>();
        }

        /// <summary>What tapping the element does: the action to run on the main loop.</summary>
        public static Action Tap(Element element)
        {
            switch (element)
            {
                case Switch toggle:
                    Enabled(toggle);
                    return () => toggle.IsToggled = !toggle.IsToggled;
                case CheckBox checkBox:
                    Enabled(checkBox);
                    return () => checkBox.IsChecked = !checkBox.IsChecked;
                case Cell cell:
                    return RowTap(cell) ?? throw new DeviceException("that cell is not in a list");
            }

            // The target is found by walking up the element tree, not by hit-testing a screen
            // point as Android does.
            for (Element level = element; level != null && !(level is Page); level = level.Parent)
            {
                if (level is VisualElement visual && !visual.IsVisible)
                {
                    break;
                }

                var own = TapOf(level);
                if (own != null)
                {
                    return own;
                }

                foreach (var cover in Covering(level))
                {
                    var action = TapOf(cover);
                    if (action != null)
                    {
                        return action;
                    }
                }

                if (level is ViewCell viewCell)
                {
                    var row = RowTap(viewCell);
                    if (row != null)
                    {
                        return row;
                    }
                }
            }

            throw new DeviceException($"{Describe(element)} does not answer taps (no button, tap gesture or list row there)");
        }

        /// <summary>Taps the first thing inside the element that answers taps (the element itself first).</summary>
        public static Action TapInside(Element root)
        {
            foreach (var element in new[] { root }.Concat(Descendants(root)))
            {
                if (element is VisualElement visual && !visual.IsVisible)
                {
                    continue;
                }

                var action = TapOf(element);
                if (action != null)
                {
                    return action;
                }
            }

            return null;
        }

        static Action TapOf(Element element)
        {
            switch (element)
            {
                case Button button:
                    Enabled(button);
                    // Only Clicked is raised here, while a real touch on an Android button raises
                    // Pressed and Released first.
                    return button.SendClicked;
                case ImageButton imageButton:
                    Enabled(imageButton);
                    return imageButton.SendClicked;
            }

            if (!(element is View view))
            {
                return null;
            }

            var recognizers = TapRecognizers(view).ToList();
            if (recognizers.Count == 0)
            {
                return null;
            }

            Enabled(view);
            var single = recognizers.Where(r => r.NumberOfTapsRequired <= 1).ToList();
            // If every recognizer needs two or more taps, one tap here still fires them all, while
            // Android fires only recognizers whose NumberOfTapsRequired matches the tap count.
            var chosen = single.Count > 0 ? single : recognizers;
            return () =>
            {
                foreach (var recognizer in chosen)
                {
                    recognizer.SendTapped(view);
                }
            };
        }

        /// <summary>Later siblings that lie on top of the element: in a Grid, those whose cells cover its cell; elsewhere, those whose laid-out bounds hold its centre.</summary>
        static IEnumerable<View> Covering(Element element)
        {
            if (!(element is View view) || !(element.Parent is Layout<View> layout))
            {
                yield break;
            }

            var children = layout.Children;
            var index = children.IndexOf(view);
            for (int i = children.Count - 1; i > index; i--)
            {
                var sibling = children[i];
                if (!sibling.IsVisible)
                {
                    continue;
                }

                bool covers;
                if (layout is Grid)
                {
                    int row = Grid.GetRow(view), column = Grid.GetColumn(view);
                    int rowEnd = row + Math.Max(1, Grid.GetRowSpan(view)), columnEnd = column + Math.Max(1, Grid.GetColumnSpan(view));
                    int sRow = Grid.GetRow(sibling), sColumn = Grid.GetColumn(sibling);
                    covers = sRow <= row && sColumn <= column
                        && sRow + Math.Max(1, Grid.GetRowSpan(sibling)) >= rowEnd
                        && sColumn + Math.Max(1, Grid.GetColumnSpan(sibling)) >= columnEnd;
                }
                else
                {
                    covers = view.Width > 0 && view.Height > 0 && sibling.Width > 0 && sibling.Height > 0
                        && sibling.Bounds.Contains(view.Bounds.Center);
                }

                if (covers)
                {
                    yield return sibling;
                }
            }
        }

        /// <summary>A tap on a ListView row: the list selects it and raises ItemTapped, as its renderer does.</summary>
        public static Action RowTap(Cell cell)
        {
            if (!(cell.Parent is ListView list))
            {
                return null;
            }

            Enabled(list);
            var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < templated.Count; g++)
                {
                    var group = templated.GetGroup(g);
                    for (int i = 0; i < group.Count; i++)
                    {
                        if (group[i] == cell)
                        {
                            int groupIndex = g, inGroup = i;
                            return () => list.NotifyRowTapped(groupIndex, inGroup, cell);
                        }
                    }
                }

                return null;
            }

            for (int i = 0; i < templated.Count; i++)
            {
                if (templated[i] == cell)
                {
                    int index = i;
                    return () => list.NotifyRowTapped(index, cell);
                }
            }

            return null;
        }

        /// <summary>The touch-tracking effect on the element (the app's TouchEffect: a RoutingEffect with OnTouchAction or a TouchAction event).</summary>
        public static Effect TouchEffectOf(Element element)
        {
            return element.Effects.FirstOrDefault(e => e.GetType().GetMethod("OnTouchAction", BindingFlags.Instance | BindingFlags.Public) != null
                || e.GetType().GetEvent("TouchAction", BindingFlags.Instance | BindingFlags.Public) != null);
        }

        /// <summary>A finger at (x, y) device-independent units from the element's top left: to the canvas (in pixels) and to the nearest touch effect.</summary>
        public static Action Touch(Element element, string action, float x, float y)
        {
            var kind = action.Trim().ToLowerInvariant();
            if (kind != "pressed" && kind != "moved" && kind != "released" && kind != "cancelled")
            {
                throw new DeviceException("touch NAME pressed|moved|released X Y");
            }

            var actions = new List<Action>();
            if (element is SKCanvasView canvas && canvas.EnableTouchEvents)
            {
                var touch = (SKTouchAction)Enum.Parse(typeof(SKTouchAction), kind, true);
                var scale = (float)SKCanvasView.Density;
                actions.Add(() => canvas.SendTouch(touch, new SKPoint(x * scale, y * scale)));
            }

            double offsetX = 0, offsetY = 0;
            for (Element level = element; level != null && !(level is Page); level = level.Parent)
            {
                var effect = TouchEffectOf(level);
                if (effect != null)
                {
                    var owner = level;
                    double px = x + offsetX, py = y + offsetY;
                    actions.Add(() => SendTouchEffect(effect, owner, kind, px, py));
                    break;
                }

                if (level is VisualElement visual)
                {
                    offsetX += visual.X;
                    offsetY += visual.Y;
                }
            }

            if (actions.Count == 0)
            {
                throw new DeviceException($"{Describe(element)} takes no touches (no canvas with touch events, no touch effect)");
            }

            return () =>
            {
                foreach (var a in actions)
                {
                    a();
                }
            };
        }

        static void SendTouchEffect(Effect effect, Element owner, string kind, double x, double y)
        {
            var type = effect.GetType();
            var method = type.GetMethod("OnTouchAction", BindingFlags.Instance | BindingFlags.Public);
            if (method != null && method.GetParameters().Length == 2)
            {
                var args = TouchArgs(method.GetParameters()[1].ParameterType, kind, x, y);
                Invoke(() => method.Invoke(effect, new[] { owner, args }));
                return;
            }

            var handlerType = type.GetEvent("TouchAction", BindingFlags.Instance | BindingFlags.Public)?.EventHandlerType;
            var field = type.GetField("TouchAction", BindingFlags.Instance | BindingFlags.NonPublic);
            var handler = field?.GetValue(effect) as Delegate;
            if (handlerType == null || handler == null)
            {
                return;
            }

            var argsType = handlerType.GetMethod("Invoke").GetParameters()[1].ParameterType;
            var eventArgs = TouchArgs(argsType, kind, x, y);
            Invoke(() => handler.DynamicInvoke(owner, eventArgs));
        }

        /// <summary>Builds the app's touch event arguments from its constructor: id, action type (an enum), location, in contact.</summary>
        static object TouchArgs(Type argsType, string kind, double x, double y)
        {
            foreach (var constructor in argsType.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var parameters = constructor.GetParameters();
                var values = new object[parameters.Length];
                bool ok = true;
                for (int i = 0; i < parameters.Length && ok; i++)
                {
                    var p = parameters[i].ParameterType;
                    if (p.IsEnum)
                    {
                        var member = Enum.GetNames(p).FirstOrDefault(n => string.Equals(n, kind, StringComparison.OrdinalIgnoreCase));
                        ok = member != null;
                        values[i] = ok ? Enum.Parse(p, member) : null;
                    }
                    else if (p == typeof(long) || p == typeof(int))
                    {
                        values[i] = Convert.ChangeType(1, p);
                    }
                    else if (p == typeof(Point))
                    {
                        values[i] = new Point(x, y);
                    }
                    else if (p == typeof(SKPoint))
                    {
                        values[i] = new SKPoint((float)x, (float)y);
                    }
                    else if (p == typeof(bool))
                    {
                        values[i] = kind == "pressed" || kind == "moved";
                    }
                    else
                    {
                        ok = false;
                    }
                }

                if (ok)
                {
                    return constructor.Invoke(values);
                }
            }

            throw new DeviceException($"cannot build {argsType.Name} for a touch");
        }

        static void Invoke(Action call)
        {
            try
            {
                call();
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }

        static void Enabled(VisualElement element)
        {
            if (!element.IsEnabled)
            {
                // A disabled element makes the tap fail with DeviceException, while on Android
                // such a touch does nothing.
                throw new DeviceException($"{Describe(element)} is disabled");
            }
        }

        public static string Describe(Element element) => element.GetType().Name + (string.IsNullOrEmpty(element.StyleId) ? string.Empty : " " + element.StyleId);

        public static IEnumerable<Element> Descendants(Element element)
        {
            foreach (var child in ScreenReader.Children(element))
            {
                yield return child;
                foreach (var descendant in Descendants(child))
                {
                    yield return descendant;
                }
            }
        }
    }
}
