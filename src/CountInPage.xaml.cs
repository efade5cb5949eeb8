/*
 * Shows this month's income as three category bars, a pie chart and the income-minus-expense
 * balance. On load it fills three CalcInfo slices, chaining each slice's start from the one
 * before. It then sizes the bars from each slice's percent and paints the pie pixel by pixel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Media.Imaging;
namespace WalletAccountant
{
    public partial class CountInPage : PhoneApplicationPage
    {
       
       
      
         /// <summary>
         /// Indexes 0 to 2 hold categories 1 to 3 of CountAll, coloured red, green and blue.
         /// </summary>
         List<CalcInfo> list = new List<CalcInfo>();
        public CountInPage()
        {
            InitializeComponent();
          list.Add(new CalcInfo(){clr =Color.FromArgb(255, 255, 0, 0)});

          list.Add(new CalcInfo() { clr = Colors.Green });

            list.Add(new CalcInfo() { clr = Color.FromArgb(255, 0, 0, 255) });
         
            this.Loaded += new RoutedEventHandler(CountInPage_Loaded);
        }

        void CountInPage_Loaded(object sender, RoutedEventArgs e)
        {
            ApplicationTitle.Text =App.ViewMode.Date.ToString("yyyy年MM月收入统计");
            if (App.ViewMode.AllMoneyIn == null)
            {
                App.ViewMode.LoadCollectionFromDB(true);
                App.ViewMode.LoadCollectionFromDB(false);
            }
            double from = 0;
            double allIn = App.ViewMode.CountAll(false,0);
            double allout = App.ViewMode.CountAll(true,0);
            jieyu.Text = (allIn - allout).ToString();
            allin.Text = allIn.ToString();
            // from starts at 0 and takes each countAll result, so the slices follow one another
            // around the circle in list order.
            for (int i = 1; i <= 3; i++)
            {

                list[i-1].sum = App.ViewMode.CountAll(false,i);
                from = list[i - 1].countAll(allIn, from);
            }
            list[2].to = 2 * Math.PI;

            // Bars sit in a 200-unit canvas: a percent of 0.25 gives height 50 and top 150, so
            // every bar rests on the bottom edge.
            red.Height = 200 * list[0].percent;
            Canvas.SetTop(red, 200 - red.Height);
            gongm.Text = list[0].sum.ToString();
            // The fraction is rounded to four places before scaling, so the percentage has at most
            // two decimals.
            gongb.Text = (Math.Round(list[0].percent, 4) * 100).ToString() + "%";

            green.Height = 200 * list[1].percent;
            Canvas.SetTop(green, 200 - green.Height);
            toum.Text = list[1].sum.ToString();
            toub.Text = (Math.Round(list[1].percent, 4) * 100).ToString() + "%";

            blue.Height = 200 * list[2].percent;
            Canvas.SetTop(blue, 200 - blue.Height);
            qim.Text = list[2].sum.ToString();
            qib.Text = (Math.Round(list[2].percent, 4) * 100).ToString() + "%";
            zhifang.Visibility = Visibility.Visible;
            drawImg();
        }

        private void drawImg()
        {

            // Each pixel inside the radius-140 circle centred at (140,140) takes the colour of the
            // first slice whose isMe accepts its angle; pixels outside the circle stay zero.
            WriteableBitmap pic = new WriteableBitmap(280, 280);
            for (int i = 0; i < 280; i++)
            {
                for (int j = 0; j < 280; j++)
                {
                    if ((Math.Pow((j - 140), 2) + Math.Pow((i - 140), 2)) < Math.Pow(140, 2))
                    {
                        // Atan2 is negative when j < 140, so adding 2π maps angles into 0 to 2π.
                        // For example, row 140, column 0 gives -π/2, stored as 3π/2.
                        double cal = Math.Atan2(j - 140, i - 140);
                        if (j < 140)
                            cal = cal + 2 * Math.PI;
                        foreach (var item in list)
                        {
                            if (item.isMe(cal))
                            {
                                // Packs the colour as 32-bit ARGB, the layout
                                // WriteableBitmap.Pixels uses.
                                pic.Pixels[i * 280 + j] = item.clr.A << 24 | item.clr.R << 16 | item.clr.G << 8 | item.clr.B;
                                break;
                            }
                        }
                    }
                }
            }
            pic.Invalidate();
            imgBing.Source = pic;
        }
    }
}
