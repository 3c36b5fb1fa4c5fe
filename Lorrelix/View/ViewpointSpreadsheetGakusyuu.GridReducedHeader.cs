/*
 * Switches each sheet's block of dgvViewPoint columns between a full and a reduced layout, based
 * on that sheet's entry in _lstColumnOnOffInfo. Each sheet owns five consecutive columns after the
 * first five, and the number of sheets is half the number of stkHeader children.
 */
using Lorrelix.Dialog;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.View
{
    /// <summary>
    /// ViewpointSpreadsheetGakusyuu.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewpointSpreadsheetGakusyuu : UserControl
    {
        #region [PrivateMethod]

        /// <summary>
        /// 教科内での省略表示ボタン
        /// </summary>
        private void HideGridReducedHeder()
        {
            if (dgvViewPoint == null)  
                return;

            try
            {
                // There are two header children per sheet, so 6 children give 3 sheets; with an
                // odd count the extra child is ignored.
                int sheetNumber = stkHeader.Children.Count / 2;

                if(sheetNumber <= 0)
                    return;

                int jun = 0;
                for (int cn = 0; cn < sheetNumber; cn++)
                {
                    //何番目の「じゅん」が表示されているか判定
                    jun = JudgeSaveCheckBoxInfoNumber(rName[cn]);

                    // In the full layout the block's last column is collapsed, and the first three
                    // columns are shown only when DisplayABCJudgment is false. When it is true,
                    // offsets 0 to 3 keep their current visibility.
                    if(_lstColumnOnOffInfo[jun].check == true)
                    {
                        if(_parent.ParameterViewpointSpreadsheet.DisplayABCJudgment == false)
                        {
                            //ABC表示しない場合                            
                            for (int j = 0; j < 3; j++)
                            {
                                // Sheet cn's block starts at 5 + 5*cn, so for cn = 1 it spans
                                // columns 10 to 14.
                                int lstCol = 5 + cn * 5 + j;

                                //教科「得点」グリッド
                                dgvViewPoint.Columns[lstCol].Visibility = Visibility.Visible;
                            }
                            //教科「A.B.C判定」グリッド
                            dgvViewPoint.Columns[5 + 5 * cn + 3].Visibility = Visibility.Collapsed;
                        }
                            
                        //偏差値
                        dgvViewPoint.Columns[5 + 5 * cn + 4].Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        //非表示
                        for (int j = 0; j < 4; j++)
                        {
                            // In the reduced layout offsets 0 to 3 are collapsed and only offset 4
                            // stays visible.
                            int lstCol = 5 + cn * 5 + j;

                            //教科「得点」グリッド
                            dgvViewPoint.Columns[lstCol].Visibility = Visibility.Collapsed;
                        }
                       //教科「偏差値」グリッド
                        dgvViewPoint.Columns[5 + 5 * cn + 4].Visibility = Visibility.Visible;
                    }            
                }                
            }
            catch (Exception ex)
            {
                // Any failure, including an out-of-range column or list index, is logged and shown
                // to the user, not rethrown. Columns changed before the failure keep their new
                // visibility.
                string message = ex.Message;
                SQliteDatabase.Log.Error(ex);
                Message.Show(message, MessageType.Information);
            }   
        }
        #endregion
    }
}
