/*
 * Builds a fresh instance of this XAML-defined item view on each call, copying the page reference,
 * and loads its markup explicitly.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryItemTemplate : StackLayout
    {
        public GameAddPage root;

        public object LoadDataTemplate()
        {
            var view = new CategoryItemTemplate { root = root };
            view.InitializeComponent();
            return view;
        }
    }
}
