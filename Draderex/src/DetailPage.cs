using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// The empty detail the root page shows until a user's first page replaces it.
    /// </summary>
    public class DetailPage : ContentPage
    {
    }
}
