/*
 * App calls StratAutoProgram only when IsUpdateDeal returns true.
 */
using Data;

namespace BelraLix
{
    /// <summary>
    /// 程序更新：检查是否有更新，有则启动更新程序
    /// </summary>
    public interface IUpdateProgram
    {
        bool IsUpdateDeal();

        BoolResult StratAutoProgram();
    }
}
