/*
 * Declares the outbound order operations: sending an order with explicit target files or with its
 * own files while reporting progress, and asking the server to calculate an order, with
 * cancellation.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using prirotra.DotNet;
using Ralvirix.EasyModel.Models;
using Ralvirix.Models;
using Ralvirix.Services;

namespace Ralvirix.EasyModel.Services
{
    public interface IOutboxService
    {
        Task SendOrderAsync(OrderMinimum order, IEnumerable<TargetFile> targetFiles, IProgress<ProgressUpdate> progress);
        Task SendOrderWithFilesAsync(OrderMinimum order, IProgress<ProgressUpdate> progress);
        Task<OrderInNavision> CalcOrderAsync(OrderMinimum p, CancellationToken cancellationToken);
    }
}
