/*
 * Enumerations for the message dialog's kind and result, the version dialog's update choice, and
 * single or multiple selection of classes and students.
 */
namespace Lorrelix.Dialog {
    //*********************
    //
    //   メッセージダイアログの種類
    //
    //*********************
    public enum MessageType {
        Information,    // OKボタンのみ
        JudgmentYesNo,  // はい/いいえボタン
    }

    //*********************
    //
    //   メッセージダイアログの結果
    //
    //*********************
    public enum MessageResult {
        // OK を先頭に置く（ボタンを押さずに閉じたダイアログはこの既定値のままで、はい・いいえのどちらでもない）
        OK,
        /// <summary>
        /// Because Yes and No follow OK, their underlying values are 1 and 2.
        /// </summary>
        Yes,
        No,
    }

    //*********************
    //
    //   バージョン情報ダイアログの結果
    //
    //*********************
    public enum VersionResult {
        /// <summary>
        /// UpdateNo comes first, so it is the default value of a new VersionResult.
        /// </summary>
        UpdateNo,
        UpdateYes,
    }

    //*********************
    //
    //   クラスの選択方法
    //
    //*********************
    public enum ClassSelectType {
        Single,     // 単一選択
        Multiple,   // 複数選択
    }

    //*********************
    //
    //   生徒の選択方法
    //
    //*********************
    public enum StudentSelectType {
        SingleRowSelect,    // 1人だけ選択
        Multiple,           // 複数選択
    }
}
