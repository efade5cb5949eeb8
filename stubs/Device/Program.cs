// Stand-in for the phone: the start command. One input a line; see Phone.Input.
using System;
using System.Text;

namespace Device
{
    static class Program
    {
        static void Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            var phone = new Phone(args.Length > 0 ? args[0] : "isostore");
            Console.Write(phone.Screen());
            string line;
            while (!phone.Closed && (line = Console.ReadLine()) != null) Console.Write(phone.Input(line));
        }
    }
}
