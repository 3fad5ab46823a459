/*
 * Reads and writes single key values in an INI file through the Windows kernel32 profile-string
 * functions, passing the instance's path on each call.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace Core.Framework.Utility
{
    public class IniManager
    {

        /// <summary>
        /// Public and read on every call, so changing it redirects later reads and writes to
        /// another file.
        /// </summary>
        public string path;

        //声明INI文件的写操作函数 WritePrivateProfileString()
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        //声明INI文件的读操作函数 GetPrivateProfileString()
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        /// <summary>
        /// 构造方法
        /// <param name="INIPath">文件路径</param>
        /// </summary>
        public IniManager(string INIPath)
        {
            path = INIPath;
        }
        /// <summary>
        /// 写INI文件
        /// </summary>
        /// <param name="Section">项目名称(如 [TypeName] )</param>
        /// <param name="Key">键</param>
        /// <param name="Value">值</param>
        public void IniWriteValue(string Section, string Key, string Value)
        {
            // Strings are marshalled as ANSI by default, so characters outside the system code
            // page may not survive the round trip.
            Core.Framework.Utility.IniManager.WritePrivateProfileString(Section, Key, Value, this.path);
        }


        /// <summary>
        /// 读取INI文件
        /// </summary>
        /// <param name="Section">项目名称(如 [TypeName] )</param>
        /// <param name="Key">键</param>
        public string IniReadValue(string Section, string Key)
        {
            // The buffer holds 255 characters including the terminator, so longer values come back
            // cut to 254 characters.
            StringBuilder temp = new StringBuilder(255);
            // The empty default means a missing file, section or key returns an empty string, the
            // same as a stored empty value.
            int i = Core.Framework.Utility.IniManager.GetPrivateProfileString(Section, Key, "", temp, 255, this.path);
            return temp.ToString();
        }

    }
} 
