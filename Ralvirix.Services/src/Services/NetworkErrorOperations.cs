/*
 * Extension helpers that turn a failed HTTP response or a WebException into a readable message
 * with status, headers and server answer, and report it through ErrorHandling. The
 * HttpResponseMessage helpers return quietly on a success status. On failure they show the details
 * and then throw, so callers only continue after a successful response. EnsureSuccessPushy also
 * asks the user through an IPushyInteractionsService whether to copy the details.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Windows;
using prirotra.DotNet;
using Ralvirix.Models;

namespace Ralvirix.Services
{
    public static class NetworkErrorOperations
    {
        /// <summary>
        /// Leaving out requestContent puts the default placeholder text into the message.
        /// </summary>
        public static void EnsureSuccessStatusCode_MessageIfNoSuccess(this HttpResponseMessage response, string requestTitle, string requestContent = "unkown")
        {
            // Building or showing the message may itself fail; that error goes to DealMessageError
            // so that the status check after it still runs and throws.
            if (!response.IsSuccessStatusCode)
                try
                {
                    var responseDebugInfo = ToDetailedMessage(response);
                    ErrorHandling.MessageError(requestTitle + " not successful. Request content:\n" + requestContent + "\nResponse:\n" + responseDebugInfo);
                    
                }
                catch (Exception ex)
                {
                    ErrorHandling.DealMessageError(ex);
                }
            // Reached on success too, where it does nothing; on a failure status it throws
            // HttpRequestException after the message has been shown.
            response.EnsureSuccessStatusCode();
        }

        public static void EnsureSuccessPushy(this HttpResponseMessage response, IPushyInteractionsService interactionsService)
        {
            if (response.IsSuccessStatusCode)
                return;
            
            var responseDebugInfo = ToDetailedMessage(response);
            ErrorHandling.MessageError(responseDebugInfo);

            // The copy choice must stay at index 1 because the check below compares Chosen against
            // Choices[1].
            var choose = new Choose
            {
                Headline = EasyModel.Localization.Strings.Login_Fail_Headline,
                Description = EasyModel.Localization.Strings.Login_Fail_Desc,
                Choices = new[]{"OK", EasyModel.Localization.Strings.Login_Fail_CopyDetails}
            };
            // Chosen is read only after this call returns, so the result comes from the
            // interaction object, not from a dialog callback.
            interactionsService.RunInteraction(choose);
            if(choose.Chosen == choose.Choices[1])
                Clipboard.SetText(responseDebugInfo);

            response.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Returns on success; otherwise traces the details of the answer and throws them.
        /// </summary>
        public static async System.Threading.Tasks.Task HandleCommon(this HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
                return;
            // The body is read and awaited before MessageError, so the same text is shown and also
            // carried by the exception together with the status code.
            var message = $"Statuscode: {response.StatusCode}\n\nAntwort des Servers:\n{await response.Content.ReadAsStringAsync()}";
            ErrorHandling.MessageError(message);
            throw new HttpRequestException(message, null, response.StatusCode);
        }

        public static string ToDetailedMessage(this HttpResponseMessage response)
        {
            // Waits on Result, so the body is read synchronously before the message is built.
            var answerContent = response.Content.ReadAsStringAsync().Result;
            var message = $"Statuscode: {response.StatusCode}\n\nHeader des Servers:\n{response.Headers}\n\nAntwort des Servers:\n{answerContent}";
            return message;
        }

        public static string DetailedMessage(WebException webEx)
        {
            // Falls back to HttpStatusCode.Unused when there is no response or it is not an
            // HttpWebResponse.
            var responseStatus = (webEx.Response as HttpWebResponse)?.StatusCode ?? HttpStatusCode.Unused;
            var responseError = "keine";
            // responseError keeps its default text when there is no response or when reading the
            // body throws.
            if (webEx.Response != null)
                try
                {
                    using (var stream = webEx.Response.GetResponseStream())
                    using (var reader = new StreamReader(stream, Encoding.UTF8))
                        responseError = reader.ReadToEnd();
                }
                catch (Exception ex)
                {
                    ErrorHandling.DealMessageError(ex);
                }
            
            var message =
                $"Statuscode: {responseStatus}\n\nStatus: {webEx.Status}\n\nFehlernachricht: \"{webEx.Message}\"\n\nAntwort des Servers:\n{responseError}";
            ErrorHandling.MessageInfo(message);

            return message;
        }
    }
}
