/*
 * Extracts the dropped file paths from a drag event. It throws ArgumentException when the data
 * holds no file drop or the drop is not a string array.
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

            var arg = args.Data.GetData(DataFormats.FileDrop) as string[];
            if (arg == null)
            {
                throw new ArgumentException("File drop information was not in an expected format");
            }
            return arg;
        }
    }
}
