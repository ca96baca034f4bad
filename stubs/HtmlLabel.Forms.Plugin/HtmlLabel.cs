// Stand-in for the HtmlLabel.Forms.Plugin's HtmlLabel: a Label whose Text holds HTML.
using Xamarin.Forms;

namespace LabelHtml.Forms.Plugin.Abstractions
{
    public class HtmlLabel : Label
    {
    }
}
