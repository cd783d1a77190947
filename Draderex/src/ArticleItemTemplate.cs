using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// A news card of ArticlesListPage: the article's picture, channel (Section) and date (When).
    /// The list's ItemTapped opens the article.
    /// </summary>
    public class ArticleItemTemplate : ContentView
    {
        public ArticleItemTemplate()
        {
            Image imgNews = new Image { Aspect = Aspect.AspectFill, HeightRequest = 160 };
            imgNews.SetBinding(Image.SourceProperty, "imagestream.Source");

            Label lblSection = new Label { TextColor = Color.Black, FontAttributes = FontAttributes.Bold, LineBreakMode = LineBreakMode.TailTruncation };
            lblSection.SetBinding(Label.TextProperty, "Section");

            Label lblWhen = new Label { TextColor = Color.Gray, FontSize = 12 };
            lblWhen.SetBinding(Label.TextProperty, "When");

            Content = new StackLayout
            {
                Spacing = 2,
                Margin = new Thickness(10, 5, 10, 5),
                BackgroundColor = Color.WhiteSmoke,
                Children = { imgNews, lblSection, lblWhen }
            };
        }
    }
}
