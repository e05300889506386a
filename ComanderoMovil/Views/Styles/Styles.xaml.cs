/*
 * Code-behind for a XAML resource dictionary whose entries load when an instance is built.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
namespace ComanderoMovil.Views.Styles
{
    [Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Styles : ResourceDictionary
    {
        public Styles()
        {
            // Fills the dictionary from its compiled XAML; without this call it stays empty.
            InitializeComponent();
        }
    }
}
