/*
 * MainWindowViewModel picks the direction from the controls' menu order.
 */
namespace BelraLix
{
    /// <summary>
    /// 主窗体切换到该控件时的平移动画
    /// </summary>
    public interface ITranslateMove
    {
        void TranslateMove(MoveDirection Direction);
    }
}
