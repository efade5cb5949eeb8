/*
 * One month's summary row; HistoryAll sets AllLeft to income minus expense and Date to display
 * text.
 */
namespace WalletAccountant
{
    public class CountMode
    {
        public double AllOut
        {
            get;
            set;
        }
        public double AllIn
        {
            get;
            set;
        }
        public double AllLeft
        {
            get;
            set;
        }
        public string Date
        {
            get;
            set;
        }
    }
}
