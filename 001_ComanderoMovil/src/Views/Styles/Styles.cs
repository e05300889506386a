using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ComanderoMovil.Views.Styles
{
    /// <summary>
    /// Clase principal de estilos de toda la aplicación. 
    /// </summary>
    [Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Styles : ResourceDictionary
    {
        /// <summary>
        /// Constructor del diccionario de estilos.
        /// </summary>
        public Styles()
        {
            // Loads the styles declared in the paired XAML file; without this call the dictionary
            // stays empty.
            InitializeComponent();
        }
    }
}
