/*
 * Exposes an attached bool Circle property for XAML. Changing it adds or removes a routing effect
 * that resolves to the platform effect registered as eShopOnContainers.CircleEffect.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace JalteTo.Mobile.Core.Effects
{

    public static class ThemeEffects
    {
        class CircleEffect : RoutingEffect
        {
            public CircleEffect() : base($"eShopOnContainers.{nameof(CircleEffect)}")
            {
            }
        }

        public static readonly BindableProperty CircleProperty =
            BindableProperty.CreateAttached("Circle", typeof(bool), typeof(ThemeEffects), false, propertyChanged: OnChanged<CircleEffect, bool>);

        public static bool GetCircle(BindableObject view)
        {
            return (bool)view.GetValue(CircleProperty);
        }

        public static void SetCircle(BindableObject view, bool circle)
        {
            view.SetValue(CircleProperty, circle);
        }
       

        /// <summary>
        /// Shared change handler. Bindables that are not Views are ignored. A new value equal to
        /// default(TProp), which is false for Circle, removes the first attached TEffect if there
        /// is one. Any other value appends a new TEffect instance.
        /// </summary>
        static void OnChanged<TEffect, TProp>(BindableObject bindable, object oldValue, object newValue) where TEffect : Effect, new()
        {
            if (!(bindable is View view))
            {
                return;
            }

            if (object.Equals(newValue, default(TProp)))
            {
                var toRemove = view.Effects.FirstOrDefault(e => e is TEffect);
                if (toRemove != null)
                {
                    view.Effects.Remove(toRemove);
                }
            }
            else
            {
                view.Effects.Add(new TEffect());
            }
        }
    }
}
