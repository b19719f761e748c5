/*
 * Shows the Windows open-file dialog modally and wraps each chosen path in a new FileMeta subtype.
 * Errors go to ErrorHandling and are not thrown, so callers get null or an empty list instead.
 */
using System;
using System.Collections.Generic;
using prirotra.DotNet;
using Microsoft.Win32;
using Ralvirix.Models;

namespace Ralvirix.UiShared
{
    
    public interface IFileInteractionService
    {
        ICollection<T> SelectFilesSynchronous<T>(string filter) where T:FileMeta, new();
        
        T SelectFileSynchronous<T>(string filter) where T : FileMeta, new();
    }
    
    public class FileInteractionService : IFileInteractionService
    {
        /// <summary>
        /// Returns null when the user cancels or an error occurs. The dialog allows several files,
        /// but only FileName, the first selection, is used.
        /// </summary>
        public T SelectFileSynchronous<T>(string filter) where T : FileMeta, new()
        {
            T ret = null;
            try
            {
                var openFileDialog = CreateOpenDialog(true, filter);
                var result = openFileDialog.ShowDialog();
                // ShowDialog returns a nullable bool, so only a true result counts as a choice;
                // false and null are treated as cancel.
                if (true == result)
                {
                    ret = new T
                    {
                        Path = openFileDialog.FileName
                    };
                }
            }
            catch (Exception e)
            {
                ErrorHandling.DealMessageError(e);
            }

            // The null-forgiving operator only silences the compiler; ret is still null after a
            // cancel.
            return ret!;
        }


        /// <summary>
        /// Returns an empty list, never null, on cancel or error. Only complete selections reach
        /// the caller, since an exception leaves the list empty.
        /// </summary>
        public ICollection<T> SelectFilesSynchronous<T>(string filter) where T : FileMeta, new()
        {
            var ret = new List<T>();
            try
            {
                var openFileDialog = CreateOpenDialog(true, filter);
                var result = openFileDialog.ShowDialog();
                if (true == result)
                {
                    // Keeps the order in which the dialog lists the selected paths.
                    foreach (var path in openFileDialog.FileNames)
                    {
                        var f = new T
                        {
                            Path = path
                        };
                        ret.Add(f);
                    }
                }
            }
            catch (Exception e)
            {
                ErrorHandling.DealMessageError(e);
            }
            return ret;
        }
        
        /// <summary>
        /// The filter uses the dialog's "description|pattern" format, such as "Text|*.txt". With
        /// CheckFileExists and CheckPathExists set, the dialog only accepts existing files.
        /// </summary>
        protected OpenFileDialog CreateOpenDialog(bool pMultiselect, string filter)
        {
            var openFileDialog = new OpenFileDialog
            {
                FileName = "Name",
                Multiselect = pMultiselect,
                CheckFileExists = true,
                CheckPathExists = true,
                Filter = filter
            };
            return openFileDialog;
        }
    }
}
