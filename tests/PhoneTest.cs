using System;
using System.IO;
using Device;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Starts the app on the device with a fresh isolated storage folder.</summary>
    public abstract class PhoneTest : IDisposable
    {
        protected readonly string Storage = Path.Combine(Path.GetTempPath(), "isostore-" + Guid.NewGuid().ToString("N"));
        protected Phone Phone;

        protected PhoneTest()
        {
            Phone = new Phone(Storage);
        }

        /// <summary>Gives the inputs one by one; returns what the screen shows after the last.</summary>
        protected string Do(params string[] inputs)
        {
            string screen = Phone.Screen();
            foreach (var input in inputs) screen = Phone.Input(input);
            return screen;
        }

        /// <summary>Quits the app and starts it again on the same storage.</summary>
        protected string Restart()
        {
            Do("quit");
            Phone = new Phone(Storage);
            return Phone.Screen();
        }

        protected string NewMonth(string date)
        {
            return Do("tap appbar.add.rest", "pick choseDate " + date, "tap 确定");
        }

        /// <summary>From Detials: adds an entry on the shown pivot item and comes back.</summary>
        protected string AddEntry(string money, string date, string category = null, string note = null)
        {
            Do("tap 添加", "type money " + money, "pick choseDate " + date);
            if (category != null) Do("tap " + category);
            if (note != null) Do("type des " + note);
            Do("tap 确定");
            return Do("back");
        }

        /// <summary>Saves a first passcode and turns protection on, back on MainPage.</summary>
        protected string SetCode(string code, string hint = null)
        {
            Do("tap 密码设置", "type newcode1 " + code, "type newcode2 " + code);
            if (hint != null) Do("type tishi " + hint);
            return Do("tap 保存", "tap 密码保护", "back");
        }

        public void Dispose()
        {
            Do("quit");
            try { Directory.Delete(Storage, true); } catch (IOException) { }
        }
    }
}
