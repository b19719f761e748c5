/*
 * Extracts the dropped file paths from a drag event. It throws ArgumentException when the data
 * holds no file drop, or holds one that is not a string array.
 */
using System;
using System.Windows;

namespace prirotra.Wpf
{
    public static class DragEventArgsExtensions
    {
        public static string[] GetFiles(this DragEventArgs args)
        {
            if (!args.Data.GetDataPresent(DataFormats.FileDrop))
            {
                throw new ArgumentException("Event data did not contain file drop information");
            }

            string[]? files = args.Data.GetData(DataFormats.FileDrop) as string[];

            if (files == null)
            {
                throw new ArgumentException("File drop information was not in an expected format");
            }

            return files;
        }
    }
}
