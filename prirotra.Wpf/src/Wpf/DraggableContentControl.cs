/*
 * A content control the user drags with the mouse inside a Canvas. Pressing a button captures the
 * mouse and stores where inside the control it was grabbed. Moving while captured updates Position
 * so that grab point stays under the cursor, and releasing ends the capture. Position is a
 * dependency property whose change handler writes Canvas.Left and Canvas.Top, so it can also be
 * bound or set from code.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

#nullable enable

namespace prirotra.Wpf
{
    public class DraggableContentControl : ContentControl
    {
    #region Position dependency property (and convenience get/set property and change handler)
        /// <summary>
        /// Holds the cursor position inside the control at grab time, relative to the control's
        /// top-left corner.
        /// </summary>
        protected Vector _GrabOffset;
        /// <summary>
        /// Holds the parent at grab time, the space in which Position is measured while dragging.
        /// </summary>
        protected UIElement? _GrabParent;
        protected bool _IsGrabbed;

        public Point Position
        {
            get => (Point)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register(nameof(Position), typeof(Point), typeof(DraggableContentControl), new PropertyMetadata(default(Point), PositionChanged));

        private static void PositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var position = (Point)e.NewValue;
            var control = (DraggableContentControl)d;

            // Canvas.Left and Canvas.Top take effect only when the parent is a Canvas.
            Canvas.SetLeft(control, position.X);
            Canvas.SetTop(control, position.Y);
        }

    #endregion

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // Any mouse button starts a drag; a press while the mouse is already captured is
            // ignored.
            if (!IsMouseCaptured)
            {
                _GrabParent = Parent as UIElement;
                if (_GrabParent != null)
                {
                    var mousePosition = e.GetPosition(this);
                    _GrabOffset = new Vector(mousePosition.X, mousePosition.Y);
                    CaptureMouse();
                }
                else
                {
                    Trace.TraceWarning("Parent does not support free dragging");
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!IsMouseCaptured)
            {
                return;
            }
            // Grabbed at (10, 5) with the cursor at (110, 55) in the parent gives Position (100,
            // 50).
            var mousePosition = e.GetPosition(_GrabParent) - _GrabOffset;
            Position = mousePosition;
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);

            if (!IsMouseCaptured)
            {
                return;
            }
            ReleaseMouseCapture();
        }
    }
}
