/*
 * Shows a spinner in a loading window: on load, nine ellipses are placed on a circle, and while
 * the window is visible a dispatcher timer turns the SpinnerRotate transform by 36° every 75 ms.
 * Becoming visible starts the timer, and becoming hidden or being unloaded stops it.
 */
namespace SyriVik
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Shapes;
    using System.Windows.Threading;

    public partial class LoadingWait : Window
    {
        private readonly DispatcherTimer mAnimTimer;

        public LoadingWait()
        {
            this.InitializeComponent();
            // ContextIdle lets ticks run only after higher-priority UI work. At 75 ms and 36° per
            // tick a full turn takes 750 ms.
            this.mAnimTimer = new DispatcherTimer(DispatcherPriority.ContextIdle, base.Dispatcher);
            this.mAnimTimer.Interval = new TimeSpan(0, 0, 0, 0, 75);
        }

        /// <summary>
        /// Each Start adds one Tick handler and each Stop removes one, so the two must alternate.
        /// Two Starts in a row would turn the spinner 72° per tick.
        /// </summary>
        private void Start()
        {
            this.mAnimTimer.Tick += new EventHandler(this.HandleAnimationTick);
            this.mAnimTimer.Start();
        }

        private void Stop()
        {
            this.mAnimTimer.Stop();
            this.mAnimTimer.Tick -= new EventHandler(this.HandleAnimationTick);
        }

        private void HandleAnimationTick(object sender, EventArgs e)
        {
            // The modulo keeps the angle in [0, 360): for example, 342 + 36 gives 18.
            this.SpinnerRotate.Angle = (this.SpinnerRotate.Angle + 36.0) % 360.0;
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            // The step, π / 5 rad, is 36°, the same as the per-tick turn. Nine dots fill nine of
            // ten slots and leave one gap.
            SetPosition(this.C0, Math.PI, 0, Math.PI / 5);
            SetPosition(this.C1, Math.PI, 1, Math.PI / 5);
            SetPosition(this.C2, Math.PI, 2, Math.PI / 5);
            SetPosition(this.C3, Math.PI, 3, Math.PI / 5);
            SetPosition(this.C4, Math.PI, 4, Math.PI / 5);
            SetPosition(this.C5, Math.PI, 5, Math.PI / 5);
            SetPosition(this.C6, Math.PI, 6, Math.PI / 5);
            SetPosition(this.C7, Math.PI, 7, Math.PI / 5);
            SetPosition(this.C8, Math.PI, 8, Math.PI / 5);
        }

        private void SetPosition(Ellipse ellipse, double offset, double posOffSet, double step)
        {
            // Places the ellipse's top-left corner on a circle of radius 50 around (50, 50). With
            // offset π, C0 sits at (50, 0), the top, and C1 at about (20.6, 9.6).
            ellipse.SetValue(Canvas.LeftProperty, 50.0 + (Math.Sin(offset + (posOffSet * step)) * 50.0));
            ellipse.SetValue(Canvas.TopProperty, 50.0 + (Math.Cos(offset + (posOffSet * step)) * 50.0));
        }

        private void HandleUnloaded(object sender, RoutedEventArgs e)
        {
            // Stopping an already stopped timer is harmless, and removing a Tick handler that is
            // not attached does nothing.
            this.Stop();
        }

        private void HandleVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool newVal = (bool)e.NewValue;
            if (newVal)
            {
                this.Start();
            }
            else
            {
                this.Stop();
            }
        }
    }
}
