/*
 * Xamarin.Forms template selector that chooses a display template for a media item from its
 * SystemMediaType. It reads the type from recipe, beauty tip, product or event media and maps five
 * media types to the matching template properties, which are assigned from outside. Any other
 * object, or any unmatched type, yields null.
 */
using System;
using Xamarin.Forms;
using JalteTo.Mobile.Core.Exceptions;
using Cyvolin.Models;
using Cyvolin;

namespace Cyvolin.TemplateSelectors
{
    public class MediaTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ImageTemplate { get; set; }
        public DataTemplate URLTemplate { get; set; }
        public DataTemplate YouTubeTemplate { get; set; }
        public DataTemplate FacebookTemplate { get; set; }
        public DataTemplate InstagramTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            try
            {
                // Starting at None means an item of any other class falls through to the default
                // case.
                Enumerations.SystemMediaType mediaType = Enumerations.SystemMediaType.None;
                if (item is RecipeMedia)
                    mediaType = ((RecipeMedia)item).SystemMediaType;
                else if (item is BeautyTipMedia)
                    mediaType = ((BeautyTipMedia)item).SystemMediaType;
                else if (item is ProductMedia)
                    mediaType = ((ProductMedia)item).SystemMediaType;
                else if (item is EventMedia)
                    mediaType = ((EventMedia)item).SystemMediaType;

                // For example, a ProductMedia whose type is YouTube_URL gets YouTubeTemplate; the
                // result is null if that property was never assigned.
                switch (mediaType)
                {
                    case Enumerations.SystemMediaType.Image:
                        {
                            return this.ImageTemplate;
                        }
                    case Enumerations.SystemMediaType.URL:
                        {
                            return this.URLTemplate;
                        }
                    case Enumerations.SystemMediaType.YouTube_URL:
                        {
                            return this.YouTubeTemplate;
                        }
                    case Enumerations.SystemMediaType.Facebook_URL:
                        {
                            return this.FacebookTemplate;
                        }
                    case Enumerations.SystemMediaType.Instagram_URL:
                        {
                            return this.InstagramTemplate;
                        }
                    default:
                        {
                            return null;
                        }
                }
            }
            catch (Exception ex)
            {
                // A failure is logged and then rethrown to the caller.
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
