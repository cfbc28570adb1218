/*
 * Names eleven easing curves: linear, plus in and out forms of bounce, cubic, sine and spring.
 */
namespace JalteTo.Mobile.Core.Animations.Base
{
    public enum EasingType
    {
        BounceIn,
        BounceOut,
        CubicIn,
        CubicInOut,
        CubicOut,
        Linear,
        SinIn,
        SinInOut,
        SinOut,
        SpringIn,
        SpringOut,
    }
}
