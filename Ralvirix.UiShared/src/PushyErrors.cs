/*
 * Traces an exception and, unless it is a cancellation, shows it to the user through the
 * interaction service.
 */
using System;
using prirotra.DotNet;
using Ralvirix.Services;
using Ralvirix.Models;

namespace Ralvirix.UiShared
{
    public static class PushyErrors
    {
        public static void TraceAndPushyError(this Exception ex, IPushyInteractionsService service, string defaultErrorHeadLine, string defaultErrorDesc, params object[] defaultErrorDescFormatArgs)
        {
            if (ex is OperationCanceledException)
            {
                ex.TraceInfo();
                return;
            }

            // An exception that carries its own Info is shown with that Info instead of the
            // default text.
            if (ex is InfoExceptionBase info)
            {
                ex.TraceError();
                service.RunInteraction(info.Info);
                return;
            }

            ex.TraceError();
            // Fallback: the default headline, plus the formatted description followed by a blank
            // line and the exception message.
            service.RunInteraction(new Info
            {
                Headline = defaultErrorHeadLine,
                Description = string.Format(defaultErrorDesc, defaultErrorDescFormatArgs) + "\n\n" + ex.Message,

                MaxWidth = 480
            });
        }
    }
}
