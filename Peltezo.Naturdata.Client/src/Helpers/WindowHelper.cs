/*
 * Attached flag that closes the window containing an element once the flag turns false, so a
 * binding can close a window.
 */
using System.Windows;

namespace Peltezo.Naturdata.Client.Helpers
{
    public static class WindowHelper
    {
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.RegisterAttached("IsOpen", typeof(bool), typeof(WindowHelper), new PropertyMetadata(true, IsOpenChanged));

        private static void IsOpenChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var window = Window.GetWindow(obj);

            // The default is true, so only a change to false acts; setting it back to true does
            // nothing, and an element outside any window is ignored.
            if (window != null && !((bool)args.NewValue))
                window.Close();
        }

        public static bool GetIsOpen(Window target)
        {
            return (bool)target.GetValue(IsOpenProperty);
        }

        public static void SetIsOpen(Window target, bool value)
        {
            target.SetValue(IsOpenProperty, value);
        }
    }
}
