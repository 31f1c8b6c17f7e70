/*
 * Slider that forwards value changes only while the thumb is not being dragged: the drag overrides
 * set IsDragging around their base calls, and OnValueChanged drops changes while it is true, so
 * ValueChanged is not raised during a drag.
 */
namespace Peltezo.Naturdata.Client.CustomControls
{
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    public class CustomSlider : Slider
    {
        public bool IsDragging { get; protected set; }

        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            IsDragging = false;
            base.OnThumbDragCompleted(e);
        }

        protected override void OnThumbDragStarted(DragStartedEventArgs e)
        {
            IsDragging = true;
            base.OnThumbDragStarted(e);
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            if (IsDragging == false)
            {
                base.OnValueChanged(oldValue, newValue);
            }
        }
    }
}
