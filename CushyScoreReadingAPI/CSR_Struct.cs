/*
 * Sequential-layout structs exchanged with a native library: a recognition rectangle, a BGR image
 * descriptor holding a pixel pointer with its size and channel count, and an error code. The
 * native side reads fields in declared order, so reordering them changes the layout it sees.
 */
using System;
using System.Runtime.InteropServices;

namespace CushyScoreReadingAPI
{
    /// <summary>
    /// 認識領域（ネイティブDLLへ値渡しする矩形）
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct CSRBRect
    {
        public int x;
        public int y;
        public int width;
        public int height;
    }

    /// <summary>
    /// 画像情報（マーク式アルゴリズムに渡すBGR画像）
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ImageInfo
    {
        public IntPtr pixel;
        public int width;
        public int height;
        public int channel;
    }

    /// <summary>
    /// エラー情報（ネイティブDLLから値で返る）
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ErrorInfo
    {
        public int code;
    }
}
