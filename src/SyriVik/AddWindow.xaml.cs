/*
 * Runs a side window that slides out beside the main window, lists the AppListMgr's apps, and
 * moves a clicked or Enter-pressed app to position 0 of the main window's list. ShowAsAnimation
 * and HideAsAnimation use either a Storyboard on Width or a timer that steps the native window
 * through a precomputed list of x positions. Completion handlers then set the mIsHidden,
 * mIsExpended and mIsOnAnimation flags that gate later calls. Win32 SetWindowPos keeps the parent
 * directly below this window in z-order, and both become topmost once the slide-out ends. A
 * loading window owned by this one follows the manager's loading state and moves with
 * SetWindowPos.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.ComponentModel;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Evritra.WPF.StartMenu;

namespace SyriVik
{
    /// <summary>
    /// Interaction logic for AddWindow.xaml
    /// </summary>
    public partial class AddWindow : Window
    {
        public MainWindow mParent = null;

        /// <summary>
        /// Native handle of this window; zero until Loaded.
        /// </summary>
        public IntPtr mMainWnd = IntPtr.Zero;
        /// <summary>
        /// Full size in WPF units, captured at Loaded; every animation, MoveWindow call and
        /// loading-bar centring uses these values.
        /// </summary>
        private double mWidth = 0.0;
        private double mHeight = 0.0;
        private double mLeft = 0.0;
        private double mTop = 0.0;
        private AppListMgr mAppListMgr = null;
        /// <summary>
        /// Starts true and becomes false only when the slide-out completes.
        /// </summary>
        private bool mIsHidden = true;
        private bool mIsOnAnimation = false;
        private LoadingWait mLoading = null;
        /// <summary>
        /// True only between slide-out completion and slide-in completion, HideWindow or Closing.
        /// </summary>
        private bool mIsExpended = false;

        // 1. 基于宽度
        // 2. 基于位置，左右移动
        public enum AnimTheme { WIDTH_BASE, LOCATION_BASE };
        /// <summary>
        /// Remaining x positions (WPF units) for the location animation; each tick takes one from
        /// the front.
        /// </summary>
        private List<double> mAnimTrack = new List<double>();
        private DispatcherTimer mAnimTimer = null;
        /// <summary>
        /// Completion callback for the timer path, called on the tick after the track empties.
        /// </summary>
        private EventHandler mAnimHandler = null;
        /// <summary>
        /// Offsets of this window from the parent, recorded by StartAnimation and reused by
        /// SetWindowPos.
        /// </summary>
        private double mLeftOffset = 0.0;
        private double mTopOffset = 0.0;
        /// <summary>
        /// Row focused at the last KeyDown, read by KeyUp for wrap-around; -1 until a key is
        /// pressed.
        /// </summary>
        private int mLastSelIndex = -1;
        private int mMouseDownItemIndex = -1; // 鼠标按下时的ListView Item

        // Hold a temp point, using for calulating listbox scroll offset
        // when the mouse up.
        private Point mStylusDown = new Point(0, 0);
        /// <summary>
        /// Last stylus position over the list; compared with mStylusDown to pick the flick
        /// direction.
        /// </summary>
        private Point mStylusMove = new Point(0, 0);

        /// <summary>
        /// combine the window pos as expectation range
        /// whose shoulds size not out of screen.
        /// otherwise put the window in screen.
        /// the param should be originial by pixel not WPF
        /// </summary>
        /// <param name="left">pixel</param>
        /// <param name="top">pixel</param>
        public void SetWindowPos(int left, int top)
        {
            double oldLeft = this.Left;
            double oldTop = this.Top;

            this.Left = left / MainWindow.sPixelDx + mLeftOffset;
            this.Top = top / MainWindow.sPixelDy + mTopOffset;

            // 如果Loading bar可见，也要设置一下它的位置
            if ((mLoading != null) && mLoading.IsVisible)
            {
                // Shifts the loading window by the same delta so it stays centred over this one.
                mLoading.Left += this.Left - oldLeft;
                mLoading.Top += this.Top - oldTop;
            }
        }

        public void SetFocus()
        {
            // Focuses the selected row, or row 0 if none is selected, and falls back to the
            // ListView itself when no row container comes back.
            int index = ((this.lv_add_apps.SelectedIndex != -1) ? this.lv_add_apps.SelectedIndex : 0);
            ListViewItem item = ListViewHelper.GetListViewItem(this.lv_add_apps, index);
            if (item != null) {
                item.Focus();
            } else {
                this.lv_add_apps.Focus();
            }
        }

        public bool IsHidden()
        {
            return mIsHidden;
        }

        public bool IsExpended()
        {
            return mIsExpended;
        }

        /// <summary>
        /// Hide window.
        /// </summary>
        public void HideWindow()
        {
            // Hides at once without animation. Stopping the move timer keeps a pending tick from
            // moving the hidden window, and resetting the flags lets the next ShowAsAnimation run.
            if (!mIsHidden) {
                // End animation.
                if (mAnimTimer != null) {
                    mAnimTimer.Stop();
                }

                mIsHidden = true;
                mIsOnAnimation = false;
                mIsExpended = false;
                HideLoadingBar();

                this.Hide();
            }
        }

        /// <summary>
        /// show window with animation.
        /// two kind of animation(Flyout) :
        /// 1. Zoom base on the width.
        /// 2. Move the window step by step
        /// the second one can do better performence.
        /// </summary>
        public void ShowAsAnimation(AnimTheme theme)
        {
            // mIsExpended is set only by the completion handler, so a second call made during the
            // slide passes this check and is then dropped by StartAnimation's mIsOnAnimation
            // guard.
            if (mIsExpended) {
                return;
            }

            // Clears this window's topmost flag, then inserts the parent after this window, which
            // puts the parent directly below it in z-order.
            Win32APIs.SetWindowPos(mMainWnd, Win32APIs.HWND_NOTOPMOST, 0, 0, 0, 0, Win32APIs.SWP_NOMOVE | Win32APIs.SWP_NOSIZE);
            Win32APIs.SetWindowPos(mParent.mMainWnd, mMainWnd, 0, 0, 0, 0, Win32APIs.SWP_NOMOVE | Win32APIs.SWP_NOSIZE);

            // On first show the window is dropped onto the parent; StartAnimation then computes
            // the real start position.
            if (!IsVisible) {
                Left = mParent.Left;
                Top = mParent.Top;
                Show();
            }

            // WIDTH_BASE grows Width from 0 to mWidth over 0.5 s, and LOCATION_BASE moves the
            // window every 30 ms. Both themes end in SlideoutStoryboardCompleted.
            switch (theme) {
                case AnimTheme.WIDTH_BASE:
                    StartAnimation(0, mWidth, 0.5, new EventHandler(SlideoutStoryboardCompleted));
                    break; 

                case AnimTheme.LOCATION_BASE:
                    StartAnimation(true, 30, new EventHandler(SlideoutStoryboardCompleted));
                    break;
            }
        }

        /// <summary>
        /// hide window with animation.
        /// two kind of animation:
        /// 1. Zoom base on the width.
        /// 2. Move the window step by step
        /// the second one can do better performence.
        /// </summary>
        public void HideAsAnimation(AnimTheme theme)
        {
            // Only a visible, expanded window can slide in.
            if ((!IsVisible) || (!mIsExpended)) {
                return;
            }

            Win32APIs.SetWindowPos(mMainWnd, Win32APIs.HWND_NOTOPMOST, 0, 0, 0, 0, Win32APIs.SWP_NOMOVE | Win32APIs.SWP_NOSIZE);
            Win32APIs.SetWindowPos(mParent.mMainWnd, mMainWnd, 0, 0, 0, 0, Win32APIs.SWP_NOMOVE | Win32APIs.SWP_NOSIZE);

            switch (theme) {
                case AnimTheme.WIDTH_BASE:
                    StartAnimation(mWidth, 0, 0.5, new EventHandler(SlideinStoryboardCompleted));
                    break;

                case AnimTheme.LOCATION_BASE:
                    StartAnimation(false, 30, new EventHandler(SlideinStoryboardCompleted));
                    break;
            }
        }

        public void ShowLoadingBar()
        {
            // Created on first use and centred using the size captured at Loaded. Setting Owner
            // keeps it above this window and closes it together with this window.
            if (mLoading == null) {
                mLoading = new LoadingWait();
                mLoading.Owner = this;
                mLoading.Left = Left + (mWidth - mLoading.Width) / 2;
                mLoading.Top = Top + (mHeight - mLoading.Height) / 2;
            }

            if (!mLoading.IsVisible) {
                mLoading.Show();
            }
        }

        public void HideLoadingBar()
        {
            // A closed WPF window cannot be shown again, so the reference is cleared and the next
            // ShowLoadingBar builds a new one. A loading window that exists but is not visible is
            // kept.
            if ((mLoading != null) && mLoading.IsVisible) {
                mLoading.Close();
                mLoading = null;
            }
        }

        public AddWindow(MainWindow parent, AppListMgr mgr)
        {
            InitializeComponent();
            mParent = parent;
            mAppListMgr = mgr;
            Loaded += new RoutedEventHandler(AddWindow_Loaded);

            lv_add_apps.PreviewStylusSystemGesture += new StylusSystemGestureEventHandler(HandleListViewStylusSystemGesture);
            lv_add_apps.PreviewStylusDown += new StylusDownEventHandler(HandleListViewStylusDown);
            lv_add_apps.PreviewStylusMove += new StylusEventHandler(HandleListViewStylusMove);

            // setup datasource to ListView.
            lv_add_apps.ItemsSource = mAppListMgr.AppList;

            btn_close_wnd.Content = ResMgr.GetInstance().GetString("Registation_Close");
            btn_close_wnd.ToolTip = ResMgr.GetInstance().GetString("Registation_Close");
            // This tag marks the button for window_KeyDown, which sends Tab focus from it back to
            // the main panel.
            btn_close_wnd.Tag = Constant.ADDWND_TAG_LASTTABINDEX;
        }

        /// <summary>
        /// The native handle and ActualWidth/ActualHeight are available only after layout, so they
        /// are captured here. The z-order is set the same way ShowAsAnimation sets it.
        /// </summary>
        void AddWindow_Loaded(object sender, RoutedEventArgs e)
        {
            mMainWnd = new WindowInteropHelper(this).Handle;

            mWidth = this.ActualWidth;
            mHeight = this.ActualHeight;

            mLeft = Left;
            mTop = Top;

            Win32APIs.SetWindowPos(mMainWnd, Win32APIs.HWND_NOTOPMOST, 0, 0, 0, 0, Win32APIs.SWP_NOMOVE | Win32APIs.SWP_NOSIZE);
            Win32APIs.SetWindowPos(mParent.mMainWnd, mMainWnd, 0, 0, 0, 0, Win32APIs.SWP_NOMOVE | Win32APIs.SWP_NOSIZE);
        }

        #region Animation

        /// <summary>
        /// Resets the same state as HideWindow, so no timer tick calls MoveWindow on a handle that
        /// is being destroyed.
        /// </summary>
        private void window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // End animation.
            if (mAnimTimer != null) {
                mAnimTimer.Stop();
            }

            mIsHidden = true;
            mIsOnAnimation = false;
            mIsExpended = false;
        }

        /// <summary>
        /// Use animation to hide/show this window. Zoom base on width.
        /// </summary>
        private void StartAnimation(double from, double to, double duration, EventHandler completed)
        {
            // Ignored while an animation runs; completion, HideWindow and Closing clear the flag.
            if (mIsOnAnimation) {
                return;
            }

            // Places the window at the parent's right edge, just below the logo image. For
            // example, parent Top 100 and logo at Y 20 with height 40 give Top 160.
            Point point = mParent.img_logo.TranslatePoint(new Point(), mParent);
            Left = mParent.Left + mParent.ActualWidth;
            Top = mParent.Top + mParent.img_logo.ActualHeight + point.Y;

            // Saved so SetWindowPos can keep this placement when the parent moves.
            mLeftOffset = mParent.ActualWidth;
            mTopOffset = Top - mParent.Top;

            DoubleAnimation anim = new DoubleAnimation();
            anim.From = from;
            anim.To = to;
            anim.Duration = new Duration(TimeSpan.FromSeconds(duration));
            Storyboard.SetTargetName(anim, Name);
            Storyboard.SetTargetProperty(anim, new System.Windows.PropertyPath(FrameworkElement.WidthProperty));
            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(anim);
            if (completed != null) {
                storyboard.Completed += completed;
            }

            // This window is the name scope in which the Width animation resolves its target name.
            storyboard.Begin(this);

            mIsOnAnimation = true;
        }

        /// <summary>
        /// Use animation to hide/show this window. Move the window.
        /// </summary>
        private void StartAnimation(bool flyout, int interval, EventHandler completed)
        {
            if (mIsOnAnimation) {
                return;
            }

            // Right docking reverses the direction: the window opens leftward from the parent's
            // left edge instead of rightward out to the parent's right edge.
            bool right = (MainWindow.mWndDock == TaskbarMgr.WndDock.RIGHT);

            Point point = mParent.img_logo.TranslatePoint(new Point(), mParent);
            Top = mParent.Top + mParent.img_logo.ActualHeight + point.Y;
            // Slide-in keeps the current Left and runs back by mWidth.
            Left = right ? (flyout ? mParent.Left : Left) : (flyout ? mParent.Left + mParent.ActualWidth - mWidth : Left);

            // Init left and top.
            mLeft = Left;
            mTop = Top;

            // calculate step.
            double step = right ? (flyout ? -(mWidth) / 10 : mWidth / 10) : (flyout ? mWidth / 10 : -(mWidth) / 10);
            // calculate end.
            double end = right ? (flyout ? mLeft - mWidth : mLeft + mWidth) : (flyout ? mLeft + mWidth : mLeft - mWidth);
            // anim track list.
            double track = mLeft;
            mAnimTrack.Clear();
            // Adds each step that stays strictly short of end, then appends end itself, so the
            // last frame lands exactly on end. Example, left dock, flyout, mWidth 300, mLeft 100:
            // step 30, end 400, track 130, 160, …, 370, then 400, giving ten frames. A zero width
            // adds only end.
            for (; right ? ((flyout) ? ((track + step) > end) : ((track + step) < end)) : ((flyout) ? ((track + step) < end) : ((track + step) > end)); ) {
                track += step;
                mAnimTrack.Add(track);
            }
            mAnimTrack.Add(end);

            // Docked right, the window sits left of the panel, so the offset is its own width back.
            mLeftOffset = right ? -mWidth : mParent.ActualWidth;
            mTopOffset = Top - mParent.Top;

            if (mAnimTimer == null) {
                // Created once and reused. Send is the highest dispatcher priority, so ticks run
                // ahead of other queued work.
                mAnimTimer = new DispatcherTimer(DispatcherPriority.Send);
                mAnimTimer.Tick += new EventHandler(AnimTimer_Tick);
            }
            mAnimTimer.Interval = new TimeSpan(0, 0, 0, 0, interval);
            mAnimHandler = completed;
            // Stopping before starting restarts the interval when the timer is already running.
            mAnimTimer.Stop();
            mAnimTimer.Start();

            mIsOnAnimation = true;
        }

        /// <summary>
        /// Each tick takes one track position and calls MoveWindow, multiplying WPF units by the
        /// MainWindow factors to get pixels. The tick after the last position stops the timer and
        /// calls the completion handler, so completion comes one interval after the final move.
        /// </summary>
        private void AnimTimer_Tick(object sender, EventArgs e)
        {
            if (mAnimTrack.Count == 0) {
                mAnimTimer.Stop();
                if (mAnimHandler != null) {
                    mAnimHandler(sender, e);
                }
                return;
            }

            mLeft = mAnimTrack[0];
            mAnimTrack.RemoveAt(0);
            // move
            Win32APIs.MoveWindow(mMainWnd, (int)(mLeft * MainWindow.sPixelDx), (int)(mTop * MainWindow.sPixelDy),
                (int)(mWidth * MainWindow.sPixelDx), (int)(mHeight * MainWindow.sPixelDy), false);
        }

        /// <summary>
        /// Shared by both themes. Marks the window shown and expanded, reloads the parent's list,
        /// restores the parent's edit mode, matches the loading bar to the manager's state and
        /// focuses the list. It makes the parent topmost first and this window second, which leaves
        /// this window above the parent.
        /// </summary>
        private void SlideoutStoryboardCompleted(object sender, EventArgs e)
        {
            mParent.LoadRAppList();
            mIsOnAnimation = false;
            mIsHidden = false;
            mIsExpended = true;
            mParent.EditMode = mParent.PreEditMode;
            // A running load shows the loading indicator and a completed one hides it; any other
            // state leaves it as it is.
            if (mAppListMgr.LoadingState == AppListMgr.LOADING_RUNNING) {
                ShowLoadingBar();
            } else if (mAppListMgr.LoadingState == AppListMgr.LOADING_COMPLETED) {
                HideLoadingBar();
            }

            SetFocus();
            Win32APIs.SetWindowPos(mParent.mMainWnd, Win32APIs.HWND_TOPMOST, 0, 0, 0, 0, Win32APIs.SWP_NOMOVE | Win32APIs.SWP_NOSIZE);
            Win32APIs.SetWindowPos(mMainWnd, Win32APIs.HWND_TOPMOST, 0, 0, 0, 0, Win32APIs.SWP_NOMOVE | Win32APIs.SWP_NOSIZE);
        }

        /// <summary>
        /// Does not call Hide: IsExpended turns false, but IsHidden keeps returning false.
        /// </summary>
        private void SlideinStoryboardCompleted(object sender, EventArgs e)
        {
            HideLoadingBar();
            mIsExpended = false;
            mIsOnAnimation = false;
            mParent.EditMode = mParent.PreEditMode;
            mParent.SetFocus();
        }
        #endregion


        #region ListView

        /// <summary>
        /// Does nothing if GetItem returns null. Otherwise it demotes a highlighted item to a
        /// normal one, inserts it at the top of the parent's list, and only then deletes it here.
        /// </summary>
        private void RemoveAppByListViewIndex(int index)
        {
            AppListItem item = mAppListMgr.GetItem(index);
            if (item != null) {
                if (item.Type == AppListItem.ItemType.HIGH_LIGHT_TYPE) {
                    item.IsHightLight = false;
                    item.Type = AppListItem.ItemType.NORMAL_TYPE;
                }

                // 为了添加的应用不影响应用列表的编辑状态，添加前都将Editmode设置为主应用列表的状态
                bool editMode = mParent.EditMode;
                item.EditMode = (editMode ? Visibility.Visible : Visibility.Hidden);
                mParent.AddItem(item, 0);

                mAppListMgr.DelItem(index);
            }
        }

        private void HandleListViewItemMouseUp(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element = ListViewHelper.GetEventRootVisual(e.OriginalSource) as ListViewItem;
            if (element != null) {
                ListViewItem item = sender as ListViewItem;
                if (item != null) {
                    // 只有当这个Index与按下时所记录的相同时才把该应用移到主应用列表
                    int index = ListViewHelper.GetListViewIndex(lv_add_apps, item);
                    if ((index != -1) && (mMouseDownItemIndex == index)) {
                        RemoveAppByListViewIndex(index);
                    }
                }
            }
            // Reset even when no row matched, so a later mouse-up cannot act on a stale press.
            mMouseDownItemIndex = -1;
        }

        private void HandleListViewItemMouseDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element = ListViewHelper.GetEventRootVisual(e.OriginalSource) as ListViewItem;
            if (element != null) {
                ListViewItem item = sender as ListViewItem;
                if (item != null) {
                    // 记录这个ListViewItem被鼠标按下了,在发生鼠标左键弹起事件后如果ListViewItem位置无变化才触发该Item的事件
                    int index = ListViewHelper.GetListViewIndex(lv_add_apps, item);
                    if (index != -1) {
                        mMouseDownItemIndex = index;
                    }
                }
            }
        }

        private void HandleListViewItemKeyUp(object sender, KeyEventArgs e)
        {
            ListViewItem item;

            switch (e.Key) {
                case Key.Enter: {
                        item = Keyboard.FocusedElement as ListViewItem;
                        // Acts only while expanded, so Enter during a slide does nothing.
                        if (mIsExpended && (item != null)) {
                            int index = ListViewHelper.GetListViewIndex(lv_add_apps, item);
                            if (index != -1) {
                                RemoveAppByListViewIndex(index);
                                // 如果当前选中的是列表中的最后一行则应该选中新的最后一行，并设置焦点在它身上
                                // Fix bug 16868, 解决折叠时在应用列表最后一行选中的Item减少
                                int _index = (index == lv_add_apps.Items.Count) ? (index - 1) : index;
                                ListViewItem newItem = ListViewHelper.GetListViewItem(lv_add_apps, _index);
                                if (newItem != null) {
                                    newItem.Focus();
                                }
                            }
                        }
                    }
                    break;

                case Key.Home: {
                        // set scroll to the top
                        ListViewHelper.ScrollListviewItemTo(lv_add_apps, 0, true);
                    }
                    break;

                case Key.End: {
                        // set scroll to the bottom
                        ListViewHelper.ScrollListviewItemTo(lv_add_apps, lv_add_apps.Items.Count - 1, true);
                    }
                    break;

                case Key.PageDown: {
                        ListViewHelper.ScrollListviewPageDown(lv_add_apps, Constant.ADDWND_MAX_PAGE_ITEMS, true);
                    }
                    break;

                case Key.PageUp: {
                        ListViewHelper.ScrollListviewPageUp(lv_add_apps, Constant.ADDWND_MAX_PAGE_ITEMS, true);
                    }
                    break;

                case Key.Up: {
                        item = sender as ListViewItem;
                        // mLastSelIndex was taken at KeyDown, before the ListView moved focus, so
                        // 0 means Up was pressed on the first row. Focus then wraps to the last
                        // row.
                        if ((item != null) && (mLastSelIndex == 0)) {
                            ListViewItem newItem = ListViewHelper.GetListViewItem(lv_add_apps, lv_add_apps.Items.Count - 1);
                            if (newItem != null) {
                                newItem.Focus();
                            }
                        }
                    }
                    break;

                case Key.Down: {
                        item = sender as ListViewItem;
                        // Same wrap-around in the other direction: Down on the last row focuses
                        // row 0.
                        if ((item != null) && (mLastSelIndex == (lv_add_apps.Items.Count - 1))) {
                            ListViewItem newItem = ListViewHelper.GetListViewItem(lv_add_apps, 0);
                            if (newItem != null) {
                                newItem.Focus();
                            }
                        }
                    }
                    break;
            }
        }

        private void HandleListViewItemKeyDown(object sender, KeyEventArgs e)
        {
            // Records the focused row before the key moves it, for the KeyUp wrap-around.
            ListViewItem item = Keyboard.FocusedElement as ListViewItem;
            if (item != null) {
                mLastSelIndex = ListViewHelper.GetListViewIndex(lv_add_apps, item);
            }
        }

        private void HandleListViewStylusSystemGesture(object sender, StylusSystemGestureEventArgs e)
        {
            if (e.SystemGesture == SystemGesture.Flick) {
                // A positive Y difference, meaning the stylus moved down the list, passes false;
                // anything else passes true. The scroll distance is one viewport height.
                if ((mStylusMove.Y - mStylusDown.Y) > 0) {
                    ListViewHelper.StartSmoothScrollThread(this.lv_add_apps, lv_add_apps.ActualHeight, 25, false);
                } else {
                    ListViewHelper.StartSmoothScrollThread(this.lv_add_apps, lv_add_apps.ActualHeight, 25, true);
                }
            }
        }

        private void HandleListViewStylusDown(object sender, StylusDownEventArgs e)
        {
            mStylusDown = e.GetPosition(lv_add_apps);
        }

        private void HandleListViewStylusMove(object sender, StylusEventArgs e)
        {
            mStylusMove = e.GetPosition(lv_add_apps);
        }

        #endregion
        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            // The close button and Escape both slide in with the location theme.
            HideAsAnimation(AnimTheme.LOCATION_BASE);
        }
        private void window_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key) {
                // handle escape event, yet we always hide this window.
                case Key.Escape: {
                        HideAsAnimation(AnimTheme.LOCATION_BASE);
                    }
                    break;
            }
        }

        private void window_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key) {
                case Key.Tab: {
                        ImageButton focusedBtn = Keyboard.FocusedElement as ImageButton;
                        // The tag set in the constructor identifies the close button. Setting
                        // Handled stops the default Tab navigation from also moving focus.
                        if ((mParent != null) && (focusedBtn != null) && (focusedBtn.Tag != null)
                            && ((int)focusedBtn.Tag == Constant.ADDWND_TAG_LASTTABINDEX)) {
                            mParent.SetFocus();
                            e.Handled = true;
                        }
                    }
                    break;
            }
        }
    }
}
