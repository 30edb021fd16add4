/*
 * Static helpers for a WPF ListView. They hit-test points against item containers, convert between
 * indexes and containers, find the first and last items whose bounds lie within the list, and
 * scroll by item, by page, or smoothly over time. Hit-testing moves each container's origin into a
 * coordinate space the caller chooses and checks the rectangle formed by its ActualWidth and
 * ActualHeight. Container lookups go through GetListViewItem, which yields null unless the
 * generator reports ContainersGenerated. Paging and smooth scrolling start background threads that
 * send their UI work back through the application dispatcher, and the smooth scroller keeps its
 * last thread in a static field.
 */
using System;
using System.Diagnostics;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Evritra.WPF.StartMenu
{
   public class ListViewHelper
   {
      #region listview helper
      /// <summary>
      /// 判断某点是否处于listview item区域之内
      /// </summary>
      /// <param name="listView"></param>
      /// <param name="relativeTo">坐标系参考对象</param>
      /// <param name="point">参考坐标系内的坐标点</param>
      /// <returns></returns>
      public static bool IsPointInValidAreaOfListview(ListView listView, UIElement relativeTo, Point point)
      {
         if (listView == null || relativeTo == null)
            return false;
         // The list's origin is moved into relativeTo's space so the list's own rectangle can
         // reject outside points before any item is scanned.
         Point pt = listView.TranslatePoint(new Point(0, 0), relativeTo);
         Rect valideArea = new Rect(pt.X, pt.Y, listView.ActualWidth, listView.ActualHeight);
         if (!valideArea.Contains(point))
            return false;
         bool bHit = false;
         // Items without a generated container, such as those virtualized away, are skipped, so a
         // point over such an item still yields false.
         for (int i = 0; i < listView.Items.Count; i++)
         {
            ListViewItem lvi = GetListViewItem(listView, i);
            if (lvi == null)
               continue;
            if (IsPointInListviewItem(lvi, relativeTo, point))
            {
               bHit = true;
               break;
            }
         }
         return bHit;
      }

      /// <summary>
      /// Returns the first index whose generated container contains the point, or -1 when none does
      /// or an argument is null.
      /// </summary>
      public static int GetListviewIndexUnderPoint(ListView listView, UIElement relativeTo, Point point)
      {
         if (listView == null || relativeTo == null)
            return -1;
         int index = -1;
         for (int i = 0; i < listView.Items.Count; i++)
         {
            ListViewItem lvi = GetListViewItem(listView, i);
            if (lvi == null)
               continue;
            if (IsPointInListviewItem(lvi, relativeTo, point))
            {
               index = i;
               break;
            }
         }
         return index;
      }

      public static ListViewItem GetListViewItem(ListView listView, int index)
      {
         // While the generator is not in the ContainersGenerated state, every index gives null,
         // even ones that would otherwise have containers.
         if (listView == null || index < 0 || index >= listView.Items.Count || listView.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            return null;
         return listView.ItemContainerGenerator.ContainerFromIndex(index) as ListViewItem;
      }

      public static int GetListViewIndex(ListView listView, ListViewItem lvi)
      {
         if (listView != null && lvi != null)
            return (listView.ItemContainerGenerator.IndexFromContainer(lvi));
         return -1;
      }

      public static bool IsPointInListviewItem(ListViewItem item, UIElement relativeTo, Point point)
      {
         if (item == null || relativeTo == null)
            return false;
         Point itemPoint = item.TranslatePoint(new Point(0, 0), relativeTo);
         // The rectangle uses the item's full layout size and is not clipped to the visible
         // viewport.
         Rect itemVisableRect = new Rect(itemPoint.X, itemPoint.Y, item.ActualWidth, item.ActualHeight);
         return itemVisableRect.Contains(point);
      }

      public static double GetListviewItemHeight(ListView listView)
      {
         // Item 0 stands in for every row's height; if its container is not generated the result
         // is 0.
         ListViewItem item = GetListViewItem(listView, 0);
         if (item != null)
            return item.ActualHeight;
         return 0;
      }

      public static bool AutoScrollListviewItemIfNeeded(ListView listView, Point ptCursor)
      {
         if (listView == null || listView.Items.Count == 0)
            return false;
         // ptCursor is read in the list's own coordinates, matching the listView passed as
         // relativeTo in ScrollListviewItemTo. With a 40 px row, Y from 0 to 20 steps up one item,
         // and Y within 20 px of the bottom edge steps down one.
         if (ptCursor.X >= 0 && ptCursor.X <= listView.ActualWidth)
         {
            double height = GetListviewItemHeight(listView);
            if (ptCursor.Y >= 0 && ptCursor.Y <= height / 2)
               return ScrollListviewItemTo(listView, ptCursor, -1);
            else if (ptCursor.Y >= 0 && ptCursor.Y <= listView.ActualHeight && listView.ActualHeight - ptCursor.Y <= height / 2)
               return ScrollListviewItemTo(listView, ptCursor, 1);
         }
         // True is returned when the cursor is outside both edge zones; false comes only from a
         // null or empty list or from a failed scroll step.
         return true;
      }

      public static bool ScrollListviewItemTo(ListView listView, Point hitPt, int offset)
      {
         if (listView == null || listView.Items.Count == 0)
            return false;
         // If no item lies under the point, iIndex is -1, so an upward step does nothing and a
         // downward step targets item 0.
         int iIndex = GetListviewIndexUnderPoint(listView, listView, hitPt);
         if (offset < 0 && iIndex + offset >= 0)
         {
            listView.ScrollIntoView(listView.Items[iIndex + offset]);
            return true;
         }
         if (offset > 0 && iIndex + offset < listView.Items.Count)
         {
            listView.ScrollIntoView(listView.Items[iIndex + offset]);
            return true;
         }
         return false;
      }

      public static void ScrollListviewItemTo(ListView listView, int index, bool focus)
      {
         if (listView == null || index < 0 || index >= listView.Items.Count)
            return;
         listView.ScrollIntoView(listView.Items[index]);
         if (focus)
         {
            // The container is looked up right after ScrollIntoView; if it is not generated yet,
            // nothing is focused.
            ListViewItem lvi = ListViewHelper.GetListViewItem(listView, index);
            if (lvi != null)
               lvi.Focus();
         }
      }

      public static void ScrollListviewPageDown(ListView listView, int maxPageItems, bool focus)
      {
         if (listView == null)
            return;
         // The item to focus is the selection moved down a page, clamped to the last item.
         // Example: 30 items, SelectedIndex 25, page 10 gives 35 ≥ 29, so 29; with no selection
         // (-1) it gives 9.
         int selIndex = listView.SelectedIndex + maxPageItems >= listView.Items.Count - 1 ?
            listView.Items.Count - 1 :
            listView.SelectedIndex + maxPageItems;
         int lastVisibleItem = GetLastVisibleListViewItem(listView);
         // The scroll target is a page past the last visible item, minus one. Example: last
         // visible 9, page 10 gives 18, clamped to Count-1.
         int scrollToIndex = lastVisibleItem + maxPageItems - 1 >= listView.Items.Count - 1 ?
            listView.Items.Count - 1 :
            lastVisibleItem + maxPageItems - 1;
         ListViewHelper.ScrollListviewItemTo(listView, scrollToIndex, false);
         // Focus is set on a worker thread after a 50 ms sleep so the scroll can generate
         // containers first; calling GetListViewItem at once could return null for an item just
         // scrolled in. Nothing is focused when focus is false.
         if (!focus)
            return;
         new System.Threading.Thread(() =>
         {
            System.Threading.Thread.Sleep(50);
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
            {
               ListViewItem listviewItem = ListViewHelper.GetListViewItem(listView, selIndex);
               if (listviewItem != null)
                  listviewItem.Focus();
            }));
         }).Start();
      }
      public static void ScrollListviewPageUp(ListView listView, int maxPageItems, bool focus)
      {
         if (listView == null)
            return;
         // Example: SelectedIndex 5, page 10 gives -5, clamped to 0.
         int selIndex = listView.SelectedIndex - maxPageItems < 0 ?
            0 :
            listView.SelectedIndex - maxPageItems;
         int firstVisibleItem = GetFirstVisibleListViewItem(listView);
         // Example: first visible 20, page 10 gives 11; anything at or below 0 becomes 0.
         int scrollToIndex = firstVisibleItem - maxPageItems + 1 <= 0 ?
            0 :
            firstVisibleItem - maxPageItems + 1;
         ListViewHelper.ScrollListviewItemTo(listView, scrollToIndex, false);
         if (!focus)
            return;
         // Same delayed focus as in page down, so the upward scroll has time to generate the
         // target container.
         new System.Threading.Thread(() =>
         {
            System.Threading.Thread.Sleep(50);
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
            {
               ListViewItem listviewItem = ListViewHelper.GetListViewItem(listView, selIndex);
               if (listviewItem != null)
                  listviewItem.Focus();
            }));
         }).Start();
      }

      /// <summary>
      /// Returns the first item whose bottom edge, in list coordinates, is at or below the list's
      /// top, i.e. not wholly scrolled off above. The generator status is checked on every pass, so
      /// a regeneration during the loop yields -1.
      /// </summary>
      public static int GetFirstVisibleListViewItem(ListView listView)
      {
         if (listView == null)
            return -1;
         for (int i = 0; i < listView.Items.Count; i++)
         {
            if (listView.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
               return -1;
            ListViewItem lvi = listView.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem;
            if (lvi != null)
            {
               GeneralTransform transform = lvi.TransformToAncestor(listView);
               if (transform.TransformBounds(VisualTreeHelper.GetDescendantBounds(lvi)).Bottom >= 0)
                  return i;
            }
         }
         return -1;
      }
      public static int GetLastVisibleListViewItem(ListView listView)
      {
         if (listView == null)
            return -1;
         // The list's descendant bounds give the lower edge; scanning from the end, the first item
         // whose top is at or above it counts as the last visible one.
         Rect bound = VisualTreeHelper.GetDescendantBounds(listView);
         for (int i = listView.Items.Count - 1; i >= 0; i--)
         {
            if (listView.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
               return -1;
            ListViewItem lvi = listView.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem;
            if (lvi != null)
            {
               GeneralTransform transform = lvi.TransformToAncestor(listView);
               if (transform.TransformBounds(VisualTreeHelper.GetDescendantBounds(lvi)).Top <= bound.Bottom)
                  return i;
            }
         }
         return -1;
      }

      /// <summary>
      /// One thread slot is shared by every call, across all lists, so starting a smooth scroll on
      /// any list cancels one running on another.
      /// </summary>
      static System.Threading.Thread mPrevThread;
      public static void StartSmoothScrollThread(UIElement visual, double height, double offset, bool isDirectDown)
      {
         if (visual == null)
            return;
         // The control's first visual child must be a Decorator whose Child is the ScrollViewer;
         // with any other template the method returns without scrolling.
         Decorator dec = VisualTreeHelper.GetChild(visual, 0) as Decorator;
         if (dec == null)
            return;
         ScrollViewer scroll = dec.Child as ScrollViewer;
         if (scroll == null)
            return;
         #region cancel previous thread
         if (mPrevThread != null && mPrevThread.IsAlive)
         {
            try
            {
               // Abort stops a scroll still in progress so two threads never move the same viewer
               // at once; the two caught exceptions are only traced.
               mPrevThread.Abort();
            }
            catch (SecurityException ex)
            {
               System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
            catch (System.Threading.ThreadStateException ex)
            {
               System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
         }
         #endregion
         mPrevThread = new System.Threading.Thread(
            () =>
            {
               // The distance is split into whole steps of size offset, 100 ms apart. Example:
               // height 120, offset 30 gives 4 steps over about 400 ms; height 100 gives 3 steps,
               // covering 90.
               int totalItteration = (int)(height / offset);
               for (int i = 0; i < totalItteration; i++)
               {
                  System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(
                     () =>
                     {
                        // Each step reads VerticalOffset on the UI thread at that moment, so the
                        // steps add to whatever position the viewer has then.
                        double newOffset = isDirectDown ?
                           scroll.VerticalOffset + offset :
                           scroll.VerticalOffset - offset;

                        scroll.ScrollToVerticalOffset(newOffset);
                     }
                  ));
                  System.Threading.Thread.Sleep(100);
               }
            }
         );
         mPrevThread.Start();

      }
      /// <summary>
      /// 根据实际的发生事件的对象得到event bubbling路径上的父控件，
      /// 因为默认的(routedEvent).orignalSource，可能是一些控件默认模板中的内置控件，不方便使用；
      /// </summary>
      /// <param name="eventOriSource"></param>
      /// <returns></returns>
      public static DependencyObject GetEventRootVisual(object eventOriSource)
      {
         // The argument must be a DependencyObject; the walk climbs visual parents and stops at
         // the first Control, which may be the source itself.
         DependencyObject currItem = (DependencyObject)eventOriSource;
         while (!(currItem is Control))
            currItem = VisualTreeHelper.GetParent(currItem);
         return currItem;
      }
      #endregion
   }
}
