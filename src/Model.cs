/*
 * Plain holder of four string properties with no behaviour.
 */
namespace WalletAccountant
{
    public class Model
    {
        public string Time { get; set; }
        public string Name { get; set; }
        public string Money { get; set; }
        public string Path { get; set; }
    }
}
