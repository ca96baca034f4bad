/*
 * Android renderer for CustomButton that hooks the native button's touch stream and turns
 * touch-down into the element's OnPressed call and touch-up into OnReleased.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using DallaLio;
using DallaLio.Droid;

[assembly: ExportRenderer (typeof(CustomButton), typeof(CustomButtonRenderer))]

namespace DallaLio.Droid
{
    class CustomButtonRenderer : ButtonRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            // The renderer is exported for CustomButton only, so the element is always one.
            var button = e.NewElement as CustomButton;
            // Control is the native Android button created by the base ButtonRenderer, so the base
            // call must run before this line.
            var nativeButton = Control as Android.Widget.Button;
            nativeButton.Touch += (object sender, Android.Views.View.TouchEventArgs args) => {
                // Only Down and Up are forwarded; Move, Cancel and other actions call neither
                // method.
                if(args.Event.Action == Android.Views.MotionEventActions.Down)
                {
                    button.OnPressed();
                }
                else if (args.Event.Action == Android.Views.MotionEventActions.Up)
                {
                    button.OnReleased();
                }
            };
        }
    }
}
