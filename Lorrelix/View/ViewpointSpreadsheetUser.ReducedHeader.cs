/*
 * Sets up cell templates and string data columns for the viewpoint grid, and shows or hides parts
 * of it for each reduced column. Both hide methods first pick the active grid by bInd
 * (dgvViewPoint or dgvViewPoint_IND_OFF) and stop if it is null. They then take half of
 * stkHeader's children as the column count. For each column they look up the on/off entry through
 * JudgeSaveCheckBoxInfoNumber(rName[i]) and act on its check flag. HideReducedHeader collapses one
 * of two named header panels, while HideGridReducedHeder sets visibility on a block of three grid
 * columns, so rName, _lstColumnOnOffInfo and stkHeader must be filled and in step before either
 * runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;
using ClosedXML.Excel;
using System.Reactive;
using Lorrelix.Dialog;
using System.Windows.Threading;
using System.Data;

namespace Lorrelix.View
{
    /// <summary>
    /// ViewpointSpreadsheetUser.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewpointSpreadsheetUser : UserControl
    {
        #region メソッド

        /// <summary>
        /// Returns a template, not a control, so each cell built from it gets its own right-aligned
        /// TextBlock of width CST_CELL_TEXT_WIDTH and height 20.
        /// </summary>
        private FrameworkElementFactory CreateTextBlockFactory(string bindName)
        {
            var factoryTextBlock = new FrameworkElementFactory(typeof(TextBlock));

            factoryTextBlock.SetValue(TextBlock.WidthProperty, CST_CELL_TEXT_WIDTH);
            factoryTextBlock.SetValue(TextBlock.HeightProperty, 20d);

            // テキスト位置を
            factoryTextBlock.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Right);

            // テキストサイズ
            factoryTextBlock.SetValue(TextBlock.FontSizeProperty, CST_FONT_SIZE4);

            // The binding path is bindName exactly as passed, so it must match a property or
            // column name on the item each cell displays.
            var bindingTextBlock = new Binding(bindName);
            factoryTextBlock.SetValue(TextBlock.TextProperty, bindingTextBlock);
            return factoryTextBlock;
        }
        /// <summary>
        /// Returns a Separator factory with no properties set, so the separator keeps its default
        /// look.
        /// </summary>
        private FrameworkElementFactory CreateSeparatorFactory()
        {
            var factorySeparator = new FrameworkElementFactory(typeof(Separator));
            return factorySeparator;
        }

        /// <summary>
        /// 追加データテーブルへの列追加
        /// </summary>
        private void AddStringColumnToDatatable(DataTable table, string coumnName)
        {
            // The empty-string default means rows created from the table start with "" in this
            // column instead of DBNull; adding a name the table already has makes Columns.Add
            // throw DuplicateNameException.
            DataColumn columnText = new DataColumn();
            columnText.ColumnName = coumnName;
            columnText.DataType = typeof(string);
            columnText.DefaultValue = string.Empty;
            table.Columns.Add(columnText);
        }

        /// <summary>
        /// 列の表示・非表示
        /// 列の数が多い場合に、Viewpoint形式で表示に合わせて調整した場合の代用
        /// On/Off切り替えボタンを押下すると裏で切り替えている
        /// XAMLのHeaderも切り替え
        /// </summary>
        private void HideReducedHeader()
        {
            // bInd selects which grid must exist; stkHeader is read whichever grid is chosen.
            if (bInd)
            {
                if (dgvViewPoint == null) return;
            }
            else
            {
                if (dgvViewPoint_IND_OFF == null) return;
            }

            // stkHeader holds an On and an Off panel per column, so 8 children means 4 columns.
            // Any exception in here is dropped silently, and columns already handled stay as they
            // are.
            try
            {
                // 「列名」StackPanel数
                int iPanelCount = stkHeader.Children.Count / 2;
                if (iPanelCount <= 0)
                {
                    return;
                }
                // 列の数だけループ
                for (int i = 0; i < iPanelCount; i++)
                {
                    // 列On/Off管理クラスデータベース上限コード
                    int iColumnOnOffInfoCode = JudgeSaveCheckBoxInfoNumber(this.rName[i]);
                    // 「Off」表示StackPanelを特定
                    if (_lstColumnOnOffInfo[iColumnOnOffInfoCode].check)
                    {
                        // "0##" pads to three digits, so column 1 (i = 0) looks for stkOff001 and
                        // column 12 looks for stkOff012.
                        string pnlName = "stkOff" + (i + 1).ToString("0##");
                        // FindName searches the namescope stkHeader belongs to; an unknown name or
                        // a non-StackPanel gives null and the column is skipped.
                        StackPanel panelOff = stkHeader.FindName(pnlName) as StackPanel;
                        if (panelOff != null)
                        {
                            // 「Off表示」StackPanelの表示を消す
                            panelOff.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                    // 「On」表示StackPanelを特定
                    else
                    {
                        // When the flag is false the On panel is collapsed instead. Neither branch
                        // sets the other panel visible, so its Visibility is left as it was.
                        string pnlName = "stkOn" + (i + 1).ToString("0##");
                        StackPanel panelOn = stkHeader.FindName(pnlName) as StackPanel;
                        if (panelOn != null)
                        {
                            // 「On」StackPanelの表示を消す
                            panelOn.Visibility = System.Windows.Visibility.Collapsed;
                        }

                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Viewpoint列の表示・非表示
        /// 列の数が多い場合に、Viewpoint形式で表示に合わせて調整した場合の代用
        /// On/Off切り替えボタンを押下すると裏で切り替えている
        /// </summary>
        private void HideGridReducedHeder()
        {
            if (bInd)
            {
                if (dgvViewPoint == null) return;
            }
            else
            {
                if (dgvViewPoint_IND_OFF == null) return;
            }

            // An exception here, such as a column index past the grid's column count, ends the
            // loop. It is logged and shown as an Information message, and columns handled before
            // it keep their new visibility.
            try
            {
                // 対象列数
                int iSelectColumnCount = stkHeader.Children.Count / 2;
                if (iSelectColumnCount <= 0)
                {
                    return;
                }
                for (int i = 0; i < iSelectColumnCount; i++)
                {
                    // 列On/Off管理クラスデータベース上限コード
                    int iColumnOnOffInfoCode = JudgeSaveCheckBoxInfoNumber(this.rName[i]);
                    // Each data column i owns grid columns 5+3i, 6+3i and 7+3i, so for i = 2 these
                    // are 11, 12 and 13; columns 0–4 are never changed. The two branches are
                    // identical except for which grid they change.
                    if (bInd)
                    {
                        // 「Off」 = true の場合「単位」列のデータを表示する
                        if (_lstColumnOnOffInfo[iColumnOnOffInfoCode].check)
                        {
                            int iColumnOnoff;
                            // This loop runs once (j = 0), so only the first column of the block
                            // is made visible.
                            for (int j = 0; j < 1; j++)
                            {
                                iColumnOnoff = 5 + i * 3 + j;
                                dgvViewPoint.Columns[iColumnOnoff].Visibility = System.Windows.Visibility.Visible;
                            }
                            // The second column is collapsed only when bJudgeABC is false; when it
                            // is true that column keeps whatever visibility it had.
                            if (!bJudgeABC)
                            {
                                iColumnOnoff = 5 + i * 3 + 1;
                                dgvViewPoint.Columns[iColumnOnoff].Visibility = System.Windows.Visibility.Collapsed;
                            }
                            this.dgvViewPoint.Columns[5 + 3 * i + 2].Visibility = System.Windows.Visibility.Collapsed;
                        }
                        // 「Off」 = false の場合
                        else
                        {
                            int iColumnOnoff;
                            // When the flag is false, the first two columns of the block are
                            // hidden and only the third is shown, for example columns 5 and 6
                            // hidden and 7 shown for i = 0.
                            for (int j = 0; j < 2; j++)
                            {
                                iColumnOnoff = 5 + i * 3 + j;
                                dgvViewPoint.Columns[iColumnOnoff].Visibility = System.Windows.Visibility.Collapsed;
                            }
                            this.dgvViewPoint.Columns[5 + 3 * i + 2].Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                    else
                    {
                        // 「Off」 = true の場合「単位」列のデータを表示する
                        if (_lstColumnOnOffInfo[iColumnOnOffInfoCode].check)
                        {
                            int iColumnOnoff;
                            for (int j = 0; j < 1; j++)
                            {
                                iColumnOnoff = 5 + i * 3 + j;
                                dgvViewPoint_IND_OFF.Columns[iColumnOnoff].Visibility = System.Windows.Visibility.Visible;
                            }
                            if (!bJudgeABC)
                            {
                                iColumnOnoff = 5 + i * 3 + 1;
                                dgvViewPoint_IND_OFF.Columns[iColumnOnoff].Visibility = System.Windows.Visibility.Collapsed;
                            }

                            this.dgvViewPoint_IND_OFF.Columns[5 + 3 * i + 2].Visibility = System.Windows.Visibility.Collapsed;
                        }
                        //「Off」= false の場合
                        else
                        {
                            int iColumnOnoff;
                            for (int j = 0; j < 2; j++)
                            {
                                iColumnOnoff = 5 + i * 3 + j;
                                dgvViewPoint_IND_OFF.Columns[iColumnOnoff].Visibility = System.Windows.Visibility.Collapsed;
                            }
                            this.dgvViewPoint_IND_OFF.Columns[5 + 3 * i + 2].Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // The exception text is used both for the log entry and for the message the user
                // sees.
                string message = exception.Message;
                SQliteDatabase.Log.Error(exception, message);
                Message.Show(message, MessageType.Information);
            }
        }
        #endregion
    }
}
