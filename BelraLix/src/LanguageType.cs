namespace BelraLix
{
    /// <summary>
    /// 系统语言（名称与 LanguageHelper、NotifyHelper 的写法一致）
    /// </summary>
    public enum LanguageType
    {
        Chinses,
        English
    }
}
