namespace BelraLix
{
    /// <summary>
    /// 平移动画方向
    /// </summary>
    public enum MoveDirection
    {
        LeftDirection,
        RightDirection
    }
}
