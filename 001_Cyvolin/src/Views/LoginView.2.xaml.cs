namespace Cyvolin.Views
{
    using System;
    using JalteTo.Mobile.Core.Base;
    using JalteTo.Mobile.Core.IoC;
    using Cyvolin.Core.ViewModels;
    using Plugin.FacebookClient;
    using Plugin.GoogleClient;
    using Plugin.GoogleClient.Shared;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Login view class.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginView : ContentPageBase
    {
        private readonly IFacebookClient _facebookClient;
        private IGoogleClientManager _googleClientManager;

        /// <summary>
        /// Initializes a new <see cref="LoginView" /> instance.
        /// </summary>
        public LoginView()
            :base()
        {
            _facebookClient = IoCRegister.Resolve<IFacebookClient>();
            _googleClientManager = CrossGoogleClient.Current;

            // Must run before the animation lists are built, because LoginPanel is created by the
            // XAML.
            InitializeComponent();

            AnimationEntries = new System.Collections.Generic.List<Tuple<Microsoft.Toolkit.Uwp.UI.Animations.ConnectedAnimation, Xamarin.Forms.VisualElement>>()
            {
                 new Tuple<Microsoft.Toolkit.Uwp.UI.Animations.ConnectedAnimation, Xamarin.Forms.VisualElement>(new Microsoft.Toolkit.Uwp.UI.Animations.ConnectedAnimation("back", LoginPanel), LoginPanel)
            };
            AnimationExits = new System.Collections.Generic.List<Tuple<Microsoft.Toolkit.Uwp.UI.Animations.ConnectedAnimation, Xamarin.Forms.VisualElement, global::JalteTo.Mobile.Core.Libs.XamlAnimations.AnimationPair[]>>()
            {
                 new Tuple<Microsoft.Toolkit.Uwp.UI.Animations.ConnectedAnimation, Xamarin.Forms.VisualElement, global::JalteTo.Mobile.Core.Libs.XamlAnimations.AnimationPair[]>(new Microsoft.Toolkit.Uwp.UI.Animations.ConnectedAnimation("fade", LoginPanel), LoginPanel, null)
            };

            // Subscribe only when AuthenticationFinished does not already record this page type,
            // so that repeated construction does not add a second user-data handler.
            if (IoCRegister.Resolve<IReflection>().GetProperty(_facebookClient, "AuthenticationFinished").DeclaringType != GetType())
            {
                // Facebook profile data reaches the view model as a JSON string. BindingContext
                // must be a LoginViewModel when the event fires, or the cast yields null and the
                // call throws.
                _facebookClient.OnUserData += (sender, e) =>
                {
                    (BindingContext as LoginViewModel).SocialLoginCommand.Execute(Newtonsoft.Json.JsonConvert.SerializeObject(e.Data));
                };
                // Record this page type as the marker the guard above checks.
                IoCRegister.Resolve<IReflection>().SetProperty(_facebookClient, nameof(_facebookClient.AuthenticationFinished), GetType());
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Clear the marker so the next LoginView shown will subscribe again.
            IoCRegister.Resolve<IReflection>().SetProperty(_facebookClient, nameof(_facebookClient.AuthenticationFinished), null);
        }
    }
}
