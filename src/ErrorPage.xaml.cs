/*
 * Error page that shows the message of an exception held in a static field and lets the user copy
 * that text to the clipboard.
 */
using Microsoft.Phone.Controls;
using System;
using System.Windows;

namespace WalletAccountant
{
    public partial class ErrorPage : PhoneApplicationPage
    {
        /// <summary>
        /// Must be assigned before navigating to this page, because it is read on each arrival.
        /// </summary>
        public static Exception Ex;
        public ErrorPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            err.Text = Ex.Message;
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Clipboard.SetText(err.Text);
            MessageBox.Show("已复制到系统剪切板");
        }
    }
}
