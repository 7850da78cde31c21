/*
 * Shows the standard open and save dialogs and returns a FileStream on the chosen file, or null
 * when the dialog is cancelled. The dialog is disposed before returning, but the stream stays open
 * and belongs to the caller.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using Common.Dialogs;

namespace App.Base
{
    class FileDialogService : IOpenFileService, ISaveFileService
    {
        #region IFileDialogService Members

        public Stream OpenFile(IEnumerable<FileFilter> filters)
        {
            // Builds "Name|*Ext" pairs joined by "|"; for example (Images, .png) and (Text, .txt)
            // give "Images|*.png|Text|*.txt". Null filters leave the filter empty.
            StringBuilder filterText = new StringBuilder();
            if (filters != null)
            {
                foreach (FileFilter p in filters)
                {
                    if (filterText.Length > 0)
                    {
                        filterText.Append("|");
                    }
                    filterText.Append(p.Name).Append("|").Append("*").Append(p.Ext);
                }
            }
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = filterText.ToString();
                return (dialog.ShowDialog() != DialogResult.OK) ? null : new FileStream(dialog.FileName,
                  FileMode.Open, FileAccess.Read);
            }
        }

        public Stream SaveFile(FileFilter filter, string fileName)
        {
            StringBuilder ss = new StringBuilder();
            ss.Append(filter.Name).Append("|").Append("*").Append(filter.Ext);

            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Filter = ss.ToString();
                sfd.FileName = fileName;

                // FileMode.Create overwrites an existing file. The filter argument is dereferenced
                // above, so it must not be null.
                return (sfd.ShowDialog() != DialogResult.OK) ? null : new FileStream(sfd.FileName,
                  FileMode.Create);
            }
        }

        #endregion
    }
}
