/*
 * Uploads an order's file as multipart form data to the upload server through its own HttpClient,
 * reporting progress while the request runs. The beta or production server and key are chosen by
 * UserGroup.OrderSystemBetaTester. The response goes to HandleCommon, so a failed upload shows a
 * message and throws to the caller.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Windows;
using System.Windows.Threading;
using prirotra.DotNet;
using Ralvirix.Environment.Data;
using Ralvirix.Models.Data;

namespace Ralvirix.Services
{
    public interface ISharePointService : IDisposable
    {
        System.Threading.Tasks.Task UploadOrderFile(string orderId, string fileName, Stream data, IProgress<ProgressUpdate> progress = null);
    }

    public class SharePointService : ISharePointService
    {
        protected HttpClient _Http;
        
        public SharePointService()
        {
            var handler = new HttpClientHandler
            {
                MaxConnectionsPerServer = 64
            };
            _Http = new HttpClient(handler);
            _Http.Timeout = ServiceInfo.TIMEOUT;
        }

        public void Dispose()
        {
            _Http.Dispose();
        }

        public async System.Threading.Tasks.Task UploadOrderFile(string orderId, string fileName, Stream stream, IProgress<ProgressUpdate> progress)
        {
            System.Diagnostics.Trace.TraceInformation($"Starting file upload of \"{fileName}\", order {orderId}");
            using (var progressReporter = new ProgressReporter(progress))
            {
                DispatcherTimer updateTimer = null;
                try
                {
                    // The timer starts on creation and ticks every 0.25 s on the calling thread's
                    // dispatcher, so progress updates only arrive while that thread keeps pumping
                    // messages.
                    updateTimer = new DispatcherTimer(TimeSpan.FromSeconds(0.25), DispatcherPriority.Render,
                        (s, e) => progress?.Report(new ProgressUpdate
                        {
                            FractionDone = (float) stream.Position / stream.Length
                        }), Dispatcher.CurrentDispatcher);
                }
                catch (Exception e)
                {
                    // A failure here is only traced; the upload goes on without progress ticks.
                    e.TraceError(); // No FunctionalityEffectException - UploadFile is.
                }

                try
                {
                    using var form = new MultipartFormDataContent();
                    form.Headers.Add("x-functions-key", UserGroup.OrderSystemBetaTester ? "<beta-function-key>" : "<production-function-key>");

                    // The order id is sent as the form field "OrderId", and the file as "File"
                    // under its file name.
                    using var idContent = new StringContent(orderId);

                    form.Add(idContent, "OrderId");

                    using var streamContent = new StreamContent(stream);
                    form.Add(streamContent, "File", fileName);

                    var url = Environment.Properties.Settings.ServerAddress(UserGroup.OrderSystemBetaTester ? Environment.Properties.Settings.Default.UploadServerBeta : Environment.Properties.Settings.Default.UploadServer, "api/UploadFile");
                    using var response = await _Http.PostAsync(url, form);
                    System.Diagnostics.Trace.TraceInformation($"Received file upload response of \"{fileName}\", order {orderId}");
                    await response.HandleCommon();
                }
                finally
                {
                    // Runs on success and on failure, so the timer does not keep reading the
                    // stream after the request ends.
                    updateTimer?.Stop();
                }
            }
        }

    }
}
