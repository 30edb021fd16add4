namespace SyriVik
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Shapes;
    using System.Windows.Threading;

    public partial class LoadingWait : Window
    {
        // Fields
        private readonly DispatcherTimer mAnimTimer;

        // Methods
        public LoadingWait()
        {
            this.InitializeComponent();
            // ContextIdle lets ticks run only after higher-priority UI work. 0x4b is 75 ms, so at
            // 36° per tick a full turn takes 750 ms.
            this.mAnimTimer = new DispatcherTimer(DispatcherPriority.ContextIdle, base.Dispatcher);
            this.mAnimTimer.Interval = new TimeSpan(0, 0, 0, 0, 0x4b);
        }

        /// <summary>
        /// Each Start adds one Tick handler and only Stop removes it, so the two must stay paired
        /// through the visibility events.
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
            // The modulo keeps Angle within 0 to under 360.
            this.SpinnerRotate.Angle = (this.SpinnerRotate.Angle + 36.0) % 360.0;
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            // Step 0.62831853071795862 is 0.2π rad (36°), the same as the per-tick turn. Nine dots
            // fill nine of ten slots and leave one gap.
            SetPosition(this.C0, Math.PI, 0, 0.62831853071795862);
            SetPosition(this.C1, Math.PI, 1, 0.62831853071795862);
            SetPosition(this.C2, Math.PI, 2, 0.62831853071795862);
            SetPosition(this.C3, Math.PI, 3, 0.62831853071795862);
            SetPosition(this.C4, Math.PI, 4, 0.62831853071795862);
            SetPosition(this.C5, Math.PI, 5, 0.62831853071795862);
            SetPosition(this.C6, Math.PI, 6, 0.62831853071795862);
            SetPosition(this.C7, Math.PI, 7, 0.62831853071795862);
            SetPosition(this.C8, Math.PI, 8, 0.62831853071795862);
        }

        /// <summary>
        /// Places the dot on a 50-unit radius around (50,50). With offset π and posOffSet 0, Left
        /// is 50 and Top is 0, the top centre. Left and Top stay within 0 to 100, so a 20-unit dot
        /// fits the 120-unit canvas.
        /// </summary>
        private void SetPosition(Ellipse ellipse, double offset, double posOffSet, double step)
        {
            ellipse.SetValue(Canvas.LeftProperty, 50.0 + (Math.Sin(offset + (posOffSet * step)) * 50.0));
            ellipse.SetValue(Canvas.TopProperty, 50.0 + (Math.Cos(offset + (posOffSet * step)) * 50.0));
        }

        private void HandleUnloaded(object sender, RoutedEventArgs e)
        {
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
