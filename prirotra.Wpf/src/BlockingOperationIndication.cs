/*
 * Shows a wait cursor for the whole application and removes it only after a set number of Alive
 * calls have passed since Do.
 */
using System.Windows;

using System.Runtime;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;

using prirotra.DotNet;
using System.Runtime.Versioning;

namespace prirotra.Wpf
{
    public static class BlockingOperationIndication
    {
        public static int RequiredAliveCount = 4;

        public static void Do()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            _DeadLeft = RequiredAliveCount;
        }

        public static void Alive()
        {
            // With the default count of 4, Alive calls one to four only count down and the fifth
            // clears the cursor. Calls with no Do pending clear it at once.
            if (_DeadLeft > 0)
            {
                --_DeadLeft;
                return;
            }

            Mouse.OverrideCursor = null;
        }
        private static int _DeadLeft = 0;
    }
}
