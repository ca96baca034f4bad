using System;
using System.Globalization;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaLio.Helpers
{
    /// <summary>
    /// Gives the text for Text in the language stored under "CYVOVAN_Language" ("en" when none),
    /// from the AppResources files; an unknown key shows as itself.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        static readonly ResourceManager Resources = new ResourceManager("DallaLio.Resx.AppResources", typeof(TranslateExtension).Assembly);

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return string.Empty;

            string language = "en";
            if (Application.Current != null && Application.Current.Properties.ContainsKey("CYVOVAN_Language"))
            {
                language = (string)Application.Current.Properties["CYVOVAN_Language"];
            }

            return Resources.GetString(Text, new CultureInfo(language)) ?? Text;
        }
    }
}
