/*
 * Button subclass adding Pressed and Released events, which fire only when code calls OnPressed or
 * OnReleased.
 */
using System;
using Xamarin.Forms;

namespace DallaLio
{

    public class CustomButton : Button
    {
        public event EventHandler Pressed;
        public event EventHandler Released;
        public virtual void OnPressed()
        {
            Pressed?.Invoke(this, EventArgs.Empty);
        }
        public virtual void OnReleased()
        {
            Released?.Invoke(this, EventArgs.Empty);
        }
    }
}
