// Stand-in for WindowsAPICodePack-Shell (not served here): the common folder and save dialogs.
// Each hands the work on to the matching Windows Forms dialog.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        Ok,
        Cancel,
    }

    /// <summary>
    /// One entry of a dialog's file type list, e.g. ("DBファイル", "*.db").
    /// </summary>
    public class CommonFileDialogFilter
    {
        readonly string displayName;
        readonly string extensionList;

        public CommonFileDialogFilter(string rawDisplayName, string extensionList)
        {
            this.displayName = rawDisplayName;
            this.extensionList = extensionList;
        }

        /// <summary>
        /// The filters as a Windows Forms Filter string: "name|pattern|name|pattern".
        /// </summary>
        internal static string ToFilter(IEnumerable<CommonFileDialogFilter> filters)
        {
            return string.Join("|", filters.Select(f => f.displayName + "|" + f.extensionList));
        }
    }

    /// <summary>
    /// Picks a folder (every caller sets IsFolderPicker); FileName is then the chosen path.
    /// </summary>
    public class CommonOpenFileDialog : IDisposable
    {
        public string Title { get; set; }

        public string InitialDirectory { get; set; }

        public bool IsFolderPicker { get; set; }

        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            using (var dialog = new FolderBrowserDialog { Description = Title, UseDescriptionForTitle = true, InitialDirectory = InitialDirectory })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return CommonFileDialogResult.Cancel;
                }
                FileName = dialog.SelectedPath;
                return CommonFileDialogResult.Ok;
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Asks where to save a file; FileName is then the chosen path.
    /// </summary>
    public class CommonSaveFileDialog : IDisposable
    {
        readonly string title;

        public CommonSaveFileDialog(string name)
        {
            this.title = name;
        }

        public List<CommonFileDialogFilter> Filters { get; } = new List<CommonFileDialogFilter>();

        public bool RestoreDirectory { get; set; }

        public string DefaultFileName { get; set; }

        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            using (var dialog = new SaveFileDialog { Title = title, Filter = CommonFileDialogFilter.ToFilter(Filters), RestoreDirectory = RestoreDirectory, FileName = DefaultFileName })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return CommonFileDialogResult.Cancel;
                }
                FileName = dialog.FileName;
                return CommonFileDialogResult.Ok;
            }
        }

        public void Dispose()
        {
        }
    }
}
