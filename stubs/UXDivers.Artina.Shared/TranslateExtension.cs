// Stand-in for the Grial UI kit: TranslateExtension, {artina:Translate Key=...} looked up in the app's resources.
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace UXDivers.Artina.Shared
{
    /// <summary>
    /// Gives the text of Key from the app's resources: ResourceManager when the app has set it,
    /// else the "AssemblyName.AppResources" resources of Application.Current's assembly. A key
    /// that is not found gives the key itself.
    /// </summary>
    public class TranslateExtension : IMarkupExtension
    {
        public static ResourceManager ResourceManager { get; set; }

        public string Key { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (string.IsNullOrEmpty(Key))
            {
                return string.Empty;
            }

            ResourceManager resources = ResourceManager ?? FindAppResources();
            string text = null;
            if (resources != null)
            {
                try
                {
                    text = resources.GetString(Key, CultureInfo.CurrentUICulture);
                }
                catch (MissingManifestResourceException)
                {
                    text = null;
                }
            }

            return text ?? Key;
        }

        static ResourceManager FindAppResources()
        {
            Application app = Application.Current;
            if (app == null)
            {
                return null;
            }

            Assembly assembly = app.GetType().GetTypeInfo().Assembly;
            string baseName = assembly.GetName().Name + ".AppResources";
            if (assembly.GetManifestResourceInfo(baseName + ".resources") == null)
            {
                return null;
            }

            return new ResourceManager(baseName, assembly);
        }
    }
}
