using JalteTo.Mobile.Core;
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Extensions;


using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Cyvolin
{
    public partial class App : BaseApp
    {

    }

}
