using JalbeZo.Bases;

namespace Ixlevel.Forms.Pages
{
    public partial class AboutPage : BaseContentPage
    {
    }
}
