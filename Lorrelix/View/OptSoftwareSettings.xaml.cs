/*
 * A settings panel that adds confirmation dialogs around the SoftwareSettingsBase passed to its
 * constructor, which does the change detection, saving and reloading. Save shows an information
 * message built from two constants joined by a newline, then asks yes/no before calling
 * SaveSetting. Cancel asks yes/no before calling ReloadSeeting. Both buttons do nothing when
 * IsSettingChanged reports no change.
 */
using Lorrelix.Dialog;
using Lorrelix.Model;
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.View
{
    /// <summary>
    /// OptSoftwareSettings.xaml の相互作用ロジック
    /// </summary>
    public partial class OptSoftwareSettings : UserControl
    {
        public const string CST_MSG_001 = "設定値保存の前に、このPC以外でLorrelixプログラムを";
        public const string CST_MSG_002 = "動かしていないのを確かめてください。";
        public const string CST_MSG_003 = "設定値が変更されています。保存しますか？";
        public const string CST_MSG_004 = "設定値が変更されています。破棄しますか？";

        /// <summary>
        /// Set once in the constructor and used by both click handlers with no null check, so the
        /// constructor argument must not be null.
        /// </summary>
        private SoftwareSettingsBase _parent = null;
        
        public OptSoftwareSettings(SoftwareSettingsBase parent)
        {
            InitializeComponent();
            _parent = parent;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (_parent.IsSettingChanged())
            {
                // This message always appears before the question, whatever the answer is;
                // answering No leaves the edits unsaved and still pending.
                Lorrelix.Dialog.Message.Show(CST_MSG_001 + Environment.NewLine + CST_MSG_002, MessageType.Information);
                if (Lorrelix.Dialog.Message.Show(CST_MSG_003, MessageType.JudgmentYesNo) == MessageResult.Yes)
                {
                    _parent.SaveSetting();
                }
                
            }
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (_parent.IsSettingChanged())
            {
                if (Lorrelix.Dialog.Message.Show(CST_MSG_004, MessageType.JudgmentYesNo) == MessageResult.Yes)
                {
                    // Answering No keeps the edited values in place.
                    _parent.ReloadSeeting();
                }
            }
        }
    }
}
