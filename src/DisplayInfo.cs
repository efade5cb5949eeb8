/*
 * Shows a short message in the current page's system tray with a progress indicator, then hides it
 * about a second later. One shared instance, reached through Display, keeps the page given to Init
 * and a 500 ms timer. SetDisplayInfo styles and shows the tray and restarts the count, and each
 * tick advances the count until the tray is hidden. Init must run before SetDisplayInfo, because
 * page is used without a null check.
 */
using System;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Media;

namespace WalletAccountant
{
    public class DisplayInfo
    {
        static DisplayInfo display;
        ProgressIndicator indi;
        PhoneApplicationPage page;
        DispatcherTimer timer;
        int cout;
        public static DisplayInfo Display
        {
            get { 
                if(display==null)
                    display=new DisplayInfo();
                return display;
            }
        }
        public DisplayInfo()
        {
            indi = new ProgressIndicator();
            timer=new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(500.0);
            cout = 0;
            timer.Tick += new EventHandler(timer_Tick); 
        }

        public void Init(PhoneApplicationPage p)
        {
           
           // Switching pages hides the tray on the page being left, so a message shown there does
           // not stay visible.
           if(this.page!=p)
           {
               if(this.page!=null)
               {
                   this.page.SetValue(SystemTray.IsVisibleProperty, false);
               }
            this.page= p;
            }
        }

        void timer_Tick(object sender, EventArgs e)
        {
            cout++;
            // Two ticks of 500 ms each, so the message disappears about one second after the last
            // SetDisplayInfo call, which resets cout to 0.
            if (cout == 2)
            {
                indi.IsVisible = false;
                page.SetValue(SystemTray.IsVisibleProperty, false);
                cout = 0;
                timer.Stop();
            }
        }





        public void SetDisplayInfo(string info)
        {
            if (info != string.Empty)
            {
                page.SetValue(SystemTray.ProgressIndicatorProperty, indi);
                page.SetValue(SystemTray.OpacityProperty,0.9);
                page.SetValue(SystemTray.BackgroundColorProperty, Colors.Red);
                page.SetValue(SystemTray.ForegroundColorProperty, Colors.Black);
                indi.IsVisible = true;
                page.SetValue(SystemTray.IsVisibleProperty, true);
                indi.Text = info;
                cout = 0;
                timer.Start();
            }
        }
    }
}
