/*
 * Builds a XAML-compiled page, routing any exception from loading its markup to ExceptionHandler.
 */
using System;
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DatePickerView : ContentPageBase
	{
        #region - - - - - - Constructors - - - - - -

        public DatePickerView()
		{
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                // Unless this rethrows, the page still gets constructed, possibly missing controls
                // the markup never built.
                ExceptionHandler.HandleException(ex);
            }
        }

		#endregion
	}
}
