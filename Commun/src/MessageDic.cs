using System.Collections.Generic;
using System.Windows;

namespace Commun
{
    /// <summary>
    /// 回执消息: the host ends a reply with its result ("...*OK#"); a known result reads as the
    /// language dictionaries' text under its MessageDic key, any other is shown as it came.
    /// </summary>
    public static class MessageDic
    {
        private static readonly Dictionary<string, string> Keys = new Dictionary<string, string>
        {
            { "OK", "MessageDic1" },
            { "ADMIN", "MessageDic7" },
            { "USER", "MessageDic11" }
        };

        /// <summary>
        /// "*EVLEBEX*OK#" gives the MessageDic1 text, "*EVLEBEX*PWDERR#" gives "PWDERR". With no
        /// application (tests) the key itself stands for the text.
        /// </summary>
        public static string GetMessage(string reply)
        {
            reply = reply ?? string.Empty;
            string result = reply.Substring(reply.LastIndexOf('*') + 1).Replace("#", "").Trim();
            string key;
            if (!Keys.TryGetValue(result.ToUpper(), out key))
            {
                return result;
            }
            Application app = Application.Current;
            return (app == null ? null : app.TryFindResource(key) as string) ?? key;
        }
    }

    /// <summary>
    /// 设备类型: the first field of a request.
    /// </summary>
    public enum EquipmentType
    {
        Host = 1
    }
}
