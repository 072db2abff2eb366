namespace Commun
{
    /// <summary>
    /// 回执转换
    /// </summary>
    public static class CommandHelper2
    {
        /// <summary>
        /// The text of a host reply, as MessageDic gives it: the MessageDic1 resource for OK.
        /// </summary>
        public static string ReceiptMessageConverter(string reply)
        {
            return MessageDic.GetMessage(reply);
        }
    }
}
