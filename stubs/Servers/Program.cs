/*
 * Stand-in server, written from the program's callers in this repo (UserService and
 * OutboxService of Ralvirix.EasyModel.Services; SharePointService, UpdateService and
 * SelfUpdateService of Ralvirix.Services); it is not the real
 * order system, upload function or update host. One small ASP.NET Core program on loopback plays
 * all three, from its own data folder; every answer is computed from the request and that data.
 *   start: dotnet run --project stubs/Servers -- --urls http://127.0.0.1:5099 [--data <folder>]
 *   data:  <data>/customers.json (read on every request), <data>/orders.jsonl (created orders),
 *          <data>/uploads/<OrderId>/<file> (uploads), <data>/updates/... (update files).
 * This file: start-up, the data file, the upload endpoint and the update files. OrderSystem.cs:
 * the order system.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Servers {
  public class ShippingAgentData {
    public string Code { get; set; }
    public string Service { get; set; }
    public string Name { get; set; }
  }

  public class ShipToData {
    public string Code { get; set; }
    public string Name { get; set; }
    public string Street { get; set; }
    public string PostCode { get; set; }
    public string City { get; set; }
    public bool Default { get; set; }
  }

  public class CustomerData {
    public string Number { get; set; }
    public string Name { get; set; }
    public string DzNo { get; set; }
    public List<string> Invoices { get; set; } = new();
    public string DefaultShippingAgent { get; set; }
    public string DefaultShippingAgentService { get; set; }
    public List<ShippingAgentData> ShippingAgents { get; set; } = new();
    public List<ShipToData> ShipTo { get; set; } = new();
  }

  public class ItemData {
    public string No { get; set; }
    public string Description { get; set; }
    public decimal Price { get; set; }
  }

  /// <summary>The contents of customers.json: customers, the price list and the VAT rate.</summary>
  public class ServerData {
    public decimal VatRate { get; set; }
    public List<ItemData> Items { get; set; } = new();
    public List<CustomerData> Customers { get; set; } = new();

    public CustomerData Customer(string number) => Customers.FirstOrDefault(c => c.Number == number);

    public static ServerData Load(string folder) {
      var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip };
      return JsonSerializer.Deserialize<ServerData>(File.ReadAllText(Path.Combine(folder, "customers.json")), options);
    }
  }

  public static class Program {
    public static void Main(string[] args) {
      var builder = WebApplication.CreateBuilder(args);
      if (string.IsNullOrEmpty(builder.Configuration["urls"])) builder.WebHost.UseUrls("http://127.0.0.1:5099");
      // Scans can be large: no body limit for the uploads.
      builder.WebHost.ConfigureKestrel(o => o.Limits.MaxRequestBodySize = null);
      builder.Services.Configure<FormOptions>(o => o.MultipartBodyLengthLimit = long.MaxValue);
      var app = builder.Build();
      var dataFolder = Path.GetFullPath(app.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data"));
      Console.WriteLine("data folder: " + dataFolder);

      var orderSystem = new OrderSystem(dataFolder);
      app.MapPost("/api/UploadFile", (HttpRequest request) => UploadFile(request, dataFolder));
      app.MapPost("/{part}/{service}", (string part, string service, HttpRequest request) => orderSystem.Handle(part, service, request));
      app.MapGet("/{**path}", (string path, HttpRequest request) => UpdateFile(path, request, dataFolder));
      app.Run();
    }

    /// <summary>
    /// The upload function: multipart parts OrderId (text) and File (the file), header
    /// x-functions-key (any value is accepted, none is refused). Stores the file under
    /// uploads/&lt;OrderId&gt;/&lt;file name&gt;, replacing an earlier upload of the same name.
    /// </summary>
    private static async System.Threading.Tasks.Task<IResult> UploadFile(HttpRequest request, string dataFolder) {
      if (string.IsNullOrEmpty(request.Headers["x-functions-key"])) return Results.Text("missing x-functions-key", statusCode: 401);
      if (!request.HasFormContentType) return Results.BadRequest("multipart/form-data expected");
      var form = await request.ReadFormAsync();
      var orderId = form["OrderId"].ToString().Trim();
      var file = form.Files["File"];
      if (!IsPlainName(orderId)) return Results.BadRequest("OrderId missing or not a plain name");
      if (file is null || !IsPlainName(file.FileName)) return Results.BadRequest("File missing or without a plain file name");
      var folder = Path.Combine(dataFolder, "uploads", orderId);
      Directory.CreateDirectory(folder);
      var target = Path.Combine(folder, file.FileName);
      await using (var output = File.Create(target)) await file.CopyToAsync(output);
      Console.WriteLine($"upload: {target} ({file.Length} bytes)");
      return Results.Text($"stored {orderId}/{file.FileName} ({file.Length} bytes)");
    }

    private static bool IsPlainName(string name) =>
      !string.IsNullOrWhiteSpace(name) && name != "." && name != ".." && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && name.IndexOfAny(new[] { '/', '\\', ':' }) < 0;

    /// <summary>
    /// The update host: plain files from updates/ (e.g. full/active.txt, upload/active.txt and
    /// the zips they name). In .txt files "{Server}" becomes this server's base address, so an
    /// active.txt can name its zip by an absolute URI on whatever port the server runs. No
    /// credentials are asked for (the client sends its own only after a 401 challenge).
    /// </summary>
    private static IResult UpdateFile(string path, HttpRequest request, string dataFolder) {
      var root = Path.Combine(dataFolder, "updates") + Path.DirectorySeparatorChar;
      var full = Path.GetFullPath(Path.Combine(root, path ?? ""));
      if (!full.StartsWith(root, StringComparison.Ordinal) || !File.Exists(full)) return Results.NotFound();
      if (full.EndsWith(".txt", StringComparison.OrdinalIgnoreCase))
        return Results.Text(File.ReadAllText(full).Replace("{Server}", $"{request.Scheme}://{request.Host}"), "text/plain; charset=utf-8");
      var type = full.EndsWith(".zip", StringComparison.OrdinalIgnoreCase) ? "application/zip" : "application/octet-stream";
      return Results.Stream(File.OpenRead(full), type);
    }
  }
}
