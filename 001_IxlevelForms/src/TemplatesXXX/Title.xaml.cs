using IxlevelShared.Backend.BusinessLayer.DS;
using IxlevelShared.Frontend.Framework.Helpers;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace Ixlevel.Forms.TemplatesXXX
{
    public partial class Title
    {
        #region Constructor og Destructor

        #region Constructor

        /// <summary>
        /// Header bar whose buttons bind to CmdLeft, CmdDebug and CmdRight on the inherited
        /// BindingContext.
        /// </summary>
        public Title()
        {
        }

        #endregion Constructor

        #endregion Constructor og Destructor
    }
}
