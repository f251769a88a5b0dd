/*
 * After each scroll event, a ScrollView polls its position once a second until ScrollY stops
 * changing. It then forces its content to re-measure, if that content is a StackLayoutExtended.
 */
using Bravatec.Xamarin.Forms;
using System;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class AppraisalScroller : ScrollView
    {
        private double d_LastScrollY;


        public AppraisalScroller()
        {
            Scrolled += (sender, e) =>
            {
                // When the scrolling stops, do a layout
                Device.StartTimer(TimeSpan.FromSeconds(1), delegate
                {
                    // Returning false stops this timer and true keeps it polling. Each Scrolled
                    // event starts its own timer, so several can poll at once.
                    if (ScrollY == d_LastScrollY)
                    {
                        if (Content is StackLayoutExtended sl)
                        {
                            sl.ForceInvalidateMeasure();
                        }
                        return false;
                    }
                    d_LastScrollY = ScrollY;
                    return true;
                });
            };
        }
    }
}
