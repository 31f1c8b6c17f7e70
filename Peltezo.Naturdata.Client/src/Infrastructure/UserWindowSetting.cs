/*
 * Captures a window's normal bounds and state and applies them to a window again; Save also calls
 * Settings.Default.Save.
 */
using System.Windows;
using Peltezo.Naturdata.Client.Properties;

namespace Peltezo.Naturdata.Client.Infrastructure
{
    public class UserWindowSetting
    {

        public Rect Bounds { get; set; }

        public WindowState State { get; set; }

        public UserWindowSetting()
        {
            // default(Rect) has zero width and height, so Load leaves the window's size and
            // position alone until Save has stored real bounds.
            Bounds = default(Rect);
            State = WindowState.Normal;
        }

        public void Load(Window window)
        {
            if (window.WindowState != WindowState.Maximized)
            {
                if (Bounds.Height > 0 && Bounds.Width > 0)
                {
                    // Bounds are applied only when the stored position differs from the current
                    // one. For a maximized window only the state below is set.
                    if (Bounds.Top != window.Top || Bounds.Left != window.Left)
                    {
                        window.Width = Bounds.Width;
                        window.Height = Bounds.Height;
                        window.Top = Bounds.Top;
                        window.Left = Bounds.Left;
                    }

                }
            }

            window.WindowState = State;
        }

        public void Save(Window window)
        {
            if (window.WindowState != WindowState.Maximized)
            {
                // RestoreBounds is the normal-size rectangle, so a minimized window still records
                // its restored size, while a maximized one keeps the bounds saved earlier.
                Bounds = window.RestoreBounds;
            }

            State = window.WindowState;

            Settings.Default.Save();
        }
    }
}
