/*
 * MainWindowViewModel calls one of these whenever the window state changes.
 */
namespace BelraLix
{
    /// <summary>
    /// 主窗体最大化/还原时控件随之调整
    /// </summary>
    public interface IMaxAndNormalState
    {
        void SetWindowMaxWidth();

        void SetWindowNormalWidth();
    }
}
