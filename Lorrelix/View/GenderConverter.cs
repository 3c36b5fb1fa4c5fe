using System;
using System.Globalization;
using System.Windows.Data;

namespace Lorrelix.View
{
    /// <summary>
    /// One-way converter from a gender code to a label: 1 gives 男, 2 gives 女, and any other value
    /// gives an empty string.
    /// </summary>
    class GenderConverter : IValueConverter
    {
        /// <summary>
        /// コントロールのターゲットのプロパティ値を変更する時に呼ばれる
        /// ソース型をターゲット型に変換するが、ターゲット型をソース型に
        /// 戻す時には呼ばれない。
        /// </summary>
        /// <param name="value">ソースのバインディングオブジェクトの値です</param>
        /// <param name="targetType">ターゲットのプロパティタイプです</param>
        /// <param name="parameter">使われていません</param>
        /// <param name="culture">使われていません</param>
        /// <returns></returns>
        public object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // A boxed int? with a value arrives as int and an empty one as null, so null and every
            // non-int value give an empty label.
            if (value == null || !((value is int) || (value is int?)))
            {
                return "";
            }
            else
            {
                return ((int)value == 1) ? "男" : (((int)value == 2) ? "女" : "");
            }
        }

        /// <summary>
        /// Convert からの戻り値を得るときに呼ばれます。
        /// 例えば、Textbox のようなターゲットコントロールの文字列を int 
        /// のソースプロパティに戻します。
        /// </summary>
        /// <param name="value">ターゲットのバインディングオブジェクトの値です</param>
        /// <param name="targetType">変換されるソースのプロパティタイプです</param>
        /// <param name="parameter">使われていません</param>
        /// <param name="culture">使われていません</param>
        /// <returns></returns>
        public object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // Reverse conversion is not supported, so bindings using this converter must be
            // one-way.
            throw new NotSupportedException();
        }
    }
}
