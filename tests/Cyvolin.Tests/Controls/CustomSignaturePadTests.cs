/*
 * Checks the signature pad wrapper through its inner padView surface, on which the constructor
 * draws one three-point stroke. Clear wipes that stroke, so GetImageByteArray gives null. Turning
 * IsInputMode off also wipes a new stroke and hides the surface. The source from GetImageSource
 * must give the same bytes as GetImageByteArray on every load.
 */
using Cyvolin.Tests.Services;
using JalteTo.Mobile.Controls;
using JalteTo.Mobile.Core.Helpers;
using SignaturePad.Forms;
using Xamarin.Forms;
using Xunit;

namespace Cyvolin.Tests.Controls
{
    [Collection("Controls")]
    public class CustomSignaturePadTests : PhoneTest
    {
        readonly CustomSignaturePad pad;
        readonly SignaturePadView surface;

        public CustomSignaturePadTests()
        {
            // App-level resource the pad's XAML names.
            Application.Current.Resources["PrimaryColorDark"] = Color.DarkBlue;
            pad = new CustomSignaturePad();
            surface = pad.FindByName<SignaturePadView>("padView");
            surface.AddStroke(new[] { new Point(2, 2), new Point(40, 30), new Point(60, 5) });
        }

        [Fact]
        public async System.Threading.Tasks.Task Clear_and_leaving_input_mode_wipe_the_signature()
        {
            pad.Clear();
            Assert.Null(await pad.GetImageByteArray());

            surface.AddStroke(new[] { new Point(1, 1), new Point(9, 9) });
            // Turning IsInputMode off must both drop the stroke and hide the surface.
            OnMain(() => pad.IsInputMode = false); // the XAML binding follows on the main thread
            Assert.Null(await pad.GetImageByteArray());
            Assert.False(surface.IsVisible);
        }

        [Fact]
        public async System.Threading.Tasks.Task The_image_source_loads_again()
        {
            byte[] png = await pad.GetImageByteArray();
            var source = (StreamImageSource)await pad.GetImageSource();

            // Opens the stream twice. A source that handed back one stream already read to its end
            // would give different bytes on the second load.
            for (int load = 0; load < 2; load++)
                using (var stream = await source.Stream(System.Threading.CancellationToken.None))
                    Assert.Equal(png, Functions.ConvertToByteArray(stream));
        }
    }
}
