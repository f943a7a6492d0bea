using System.Security.Cryptography;
using System.Text;

namespace Casino.Utility
{
    public static class Util
    {
        public static string CalculateMD5Hash(string input)
        {
            byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(input));
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash)
                sb.Append(b.ToString("x2"));
            return sb.ToString();
        }
    }
}
