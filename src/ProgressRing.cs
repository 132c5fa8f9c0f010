using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace TouchBasedUI
{
    /// <summary>
    /// The busy indicator the main window shows while the printer's data loads: a ring of dots
    /// that turns while the control is loaded.
    /// </summary>
    public class ProgressRing : Control
    {
        private const int DotCount = 8;
        private readonly RotateTransform rotation = new RotateTransform();

        public ProgressRing()
        {
            Width = 64;
            Height = 64;
            Foreground = Brushes.SteelBlue;
            RenderTransformOrigin = new Point(0.5, 0.5);
            RenderTransform = rotation;

            Loaded += (s, e) => rotation.BeginAnimation(RotateTransform.AngleProperty,
                new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1.2)) { RepeatBehavior = RepeatBehavior.Forever });
            // The main window removes the ring once the data has loaded; the animation stops then.
            Unloaded += (s, e) => rotation.BeginAnimation(RotateTransform.AngleProperty, null);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var center = new Point(ActualWidth / 2, ActualHeight / 2);
            double radius = Math.Min(ActualWidth, ActualHeight) / 2;
            double dot = radius / 5;
            for (int i = 0; i < DotCount; i++)
            {
                double angle = 2 * Math.PI * i / DotCount;
                var position = new Point(center.X + (radius - dot) * Math.Cos(angle), center.Y + (radius - dot) * Math.Sin(angle));
                // The dots fade along the ring, so the turning shows.
                drawingContext.PushOpacity((i + 1.0) / DotCount);
                drawingContext.DrawEllipse(Foreground, null, position, dot, dot);
                drawingContext.Pop();
            }
        }
    }
}
