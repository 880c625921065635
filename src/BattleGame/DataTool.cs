/*
 * DecryptString exactly reverses EncryptString. Text that is not valid Base64 makes it throw
 * FormatException, and null makes either method throw ArgumentNullException.
 */
using System;
using System.Text;

namespace BattleGame
{
    // 存档数据编码：UTF-8 字节的 Base64 文本，只作文件格式，不是加密
    public static class DataTool
    {
        public static string EncryptString(string plain)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(plain));
        }

        public static string DecryptString(string cipher)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(cipher));
        }
    }
}
