/*
 * Builds the month's spending statistics page: on load it fetches the month's total and the sum
 * for each of eight spending types from App.ViewMode, then draws one bar per type and a pie chart.
 * Each CalcInfo entry carries a type's color, sum, share and angular range. CountAll fills those
 * ranges in sequence, and drawImg later uses isMe to pick each pixel's color, so the ranges must
 * be set before drawing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;

namespace WalletAccountant
{
    public partial class CalcPage : PhoneApplicationPage
    {
        /// <summary>
        /// Eight entries in bar order; index i holds type i + 1.
        /// </summary>
        List<CalcInfo> list = new List<CalcInfo>();

        public CalcPage()
        {
            InitializeComponent();
            //颜色
            list.Add(new CalcInfo() { clr = Colors.Red});
            list.Add(new CalcInfo() { clr = Colors.Green});
            list.Add(new CalcInfo() { clr = Colors.Blue});
            list.Add(new CalcInfo() { clr = Colors.Yellow});
            list.Add(new CalcInfo() { clr = Colors.Orange});
            list.Add(new CalcInfo() { clr = Colors.Purple});
            list.Add(new CalcInfo() { clr = Colors.White});
            list.Add(new CalcInfo() { clr = Colors.Gray });

            // The statistics are recomputed each time the page raises Loaded, from the month in
            // App.ViewMode.Date.
            this.Loaded += CalcPage_Loaded;
        }

        private void CalcPage_Loaded(object sender, RoutedEventArgs e)
        {
            //当前年月
            ApplicationTitle.Text = App.ViewMode.Date.ToString("yyyy年MM月支出统计");

            //没有读取过时读取
            if (App.ViewMode.AllMoneyOut == null)
            {
                // Loads from the database only on the first visit, while AllMoneyOut is still
                // null.
                App.ViewMode.LoadCollectionFromDB(true);
            }

            //读入数据
            Double startTurn= 0.0;
            Double countall = App.ViewMode.CountAll(true,0);
            allout.Text = countall.ToString();
            //类型 0代表全部
            for (int type = 1; type <= 8; type++)
            {
                list[type - 1].sum = App.ViewMode.CountAll(true, type);
                // Each call returns the value used as the next type's start, so the slices follow
                // one another around the circle.
                startTurn = list[type - 1].countAll(countall, startTurn);
            }
            // Forces the last slice to end at a full turn, so its range closes the circle whatever
            // value was computed for it.
            list[7].to = 2 * Math.PI;

            // Bars are at most 200 units tall; a share of 0.25 gives a height of 50.
            red.Height = 200 * list[0].percent;
            // Setting the top to 200 minus the height keeps the bar's bottom edge fixed: a height
            // of 50 puts its top at 150.
            Canvas.SetTop(red,200- red.Height);
            canm.Text = list[0].sum.ToString();
            // Rounds to four decimals before scaling, so 0.12345 is shown as about 12.35%.
            canb.Text = (Math.Round(list[0].percent, 4) * 100).ToString() + "%";

            green.Height = 200 * list[1].percent;
            Canvas.SetTop(green, 200 - green.Height);
            fum.Text = list[1].sum.ToString();
            fub.Text = (Math.Round(list[1].percent, 4) * 100).ToString()+"%";

            blue.Height = 200 * list[2].percent;
            Canvas.SetTop(blue, 200 - blue.Height);
            jiaom.Text = list[2].sum.ToString();
            jiaob.Text = (Math.Round(list[2].percent, 4) * 100).ToString() + "%";

            yello.Height = 200 * list[3].percent;
            Canvas.SetTop(yello, 200 - yello.Height);
            yim.Text = list[3].sum.ToString();
            yib.Text = (Math.Round(list[3].percent, 4) * 100).ToString() + "%";

            orange.Height = 200 * list[4].percent;
            Canvas.SetTop(orange, 200 - orange.Height);
            rim.Text = list[4].sum.ToString();
            rib.Text = (Math.Round(list[4].percent, 4) * 100).ToString() + "%";

            perpul.Height = 200 * list[5].percent;
            Canvas.SetTop(perpul, 200 - perpul.Height);
            tongm.Text = list[5].sum.ToString();
            tongb.Text = (Math.Round(list[5].percent, 4) * 100).ToString() + "%";

            white.Height = 200 * list[6].percent;
            Canvas.SetTop(white, 200 - white.Height);
            toum.Text = list[6].sum.ToString();
            toub.Text = (Math.Round(list[6].percent, 4) * 100).ToString() + "%";

            gray.Height = 200 * list[7].percent;
            Canvas.SetTop(gray, 200 - gray.Height);
            qim.Text = list[7].sum.ToString();
            qib.Text = (Math.Round(list[7].percent, 4) * 100).ToString() + "%";

            // Shown only after every bar and label has been filled.
            zhifang.Visibility = Visibility.Visible;

            drawImg();
        }

        /// <summary>
        /// Paints a 280 by 280 pie chart, pixel by pixel, into a WriteableBitmap.
        /// </summary>
        private void drawImg()
        {
            WriteableBitmap img = new WriteableBitmap(280,280);
            for (int y = 0; y < 280; y++)
            {
                for (int x = 0; x < 280; x++)
                {
                    // Only pixels strictly inside the circle of radius 140 around the center are
                    // colored.
                    if(Math.Pow(x-140,2)+ Math.Pow(y-140,2)<Math.Pow(140,2))
                    {
                        // The arguments are (dx, dy), so the angle is measured from straight down:
                        // below the center is 0, right is π/2, above is π.
                        double rad = Math.Atan2(x - 140, y - 140);
                        if(x<140)
                        {
                            // Left of center the angle is negative; adding 2π maps it into the
                            // range up to 2π, so left becomes 3π/2.
                            rad = 2 * Math.PI + rad;
                        }
                        foreach(CalcInfo e in list)
                        {
                            if(e.isMe(rad))
                            {
                                // The first entry whose range holds the angle wins; its color is
                                // packed as 32-bit ARGB at row-major index 280 * y + x.
                                img.Pixels[280*y+x]= e.clr.A << 24 | e.clr.R << 16 | e.clr.G << 8 | e.clr.B;
                                break;
                            }
                        }
                    }
                }
            }
            // Invalidate makes the changed pixel array redraw before the bitmap is shown.
            img.Invalidate();
            imgBing.Source = img;
        }
    }
}
