// Stand-in for Xamarin.Forms.Platform.Android.TimePickerRenderer: links a TimePicker to its native text box (an EditText); nothing creates renderers on the headless phone unless asked.
using System.ComponentModel;
using global::Android.Widget;

namespace Xamarin.Forms.Platform.Android
{
    public class TimePickerRenderer
    {
        public TimePicker Element { get; private set; }

        public EditText Control { get; private set; }

        /// <summary>Attaches the renderer to an element, as the platform does when it shows one.</summary>
        public void SetElement(TimePicker element)
        {
            var old = Element;
            if (old != null)
            {
                old.PropertyChanged -= OnElementPropertyChanged;
            }

            Element = element;
            if (element != null)
            {
                if (Control == null)
                {
                    Control = new EditText();
                }

                element.PropertyChanged += OnElementPropertyChanged;
            }

            OnElementChanged(new ElementChangedEventArgs<TimePicker>(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TimePicker> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }
}
