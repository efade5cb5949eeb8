using System;
using System.Windows.Media;

namespace WalletAccountant
{
    /// <summary>
    /// One pie slice: its colour, sum, share and angle range [from, to).
    /// </summary>
    public class CalcInfo
    {
        public Color clr;
        public double sum;
        public double percent;
        public double from;
        public double to;

        public double countAll(double total, double start)
        {
            percent = sum / total;
            from = start;
            to = start + percent * 2 * Math.PI;
            return to;
        }

        public bool isMe(double angle)
        {
            return angle >= from && angle < to;
        }
    }
}
