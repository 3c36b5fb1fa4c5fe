/*
 * Flag bits for scroll sync; Both combines them into 3.
 */
using System;

namespace Lorrelix.ScrollControl
{
    /// <summary>
    /// 同期するスクロールの向き
    /// </summary>
    [Flags]
    public enum SynchronizeDirection
    {
        Horizontal = 1,
        Vertical = 2,
        Both = Horizontal | Vertical
    }
}
