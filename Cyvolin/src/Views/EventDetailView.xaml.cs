using System;
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventDetailView : ContentPageBase
    {
        /// <summary>
        /// Construction errors go to ExceptionHandler and are not rethrown, so the page can open
        /// partly built.
        /// </summary>
        public EventDetailView()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
