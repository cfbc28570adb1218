using Xamarin.Forms;

namespace JalteTo.Mobile.Core.Base
{
    /// <summary>
    /// Base of the app's Application class.
    /// </summary>
    public class BaseApp : Application
    {
        /// <summary>
        /// The signed-in user's id, stamped on exception logs. The app gives it from its settings.
        /// </summary>
        public virtual int UserID { get; }

        /// <summary>
        /// Template for featured items; the app overrides it.
        /// </summary>
        public virtual DataTemplate AppFeaturedTemplate()
        {
            return null;
        }

        /// <summary>
        /// Card template of a media item; the app overrides it.
        /// </summary>
        protected virtual DataTemplate LoadDataTemplate()
        {
            return null;
        }
    }
}
