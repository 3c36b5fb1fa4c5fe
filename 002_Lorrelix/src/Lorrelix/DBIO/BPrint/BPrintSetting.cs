namespace Lorrelix.DBIO.BPrint {
    //*********************
    //
    //   パラプリント設定の1行
    //
    //*********************
    public class BPrintSetting {
    }
}
