// Stand-in for the outside servers that TelleLia calls, for runs on this machine:
// the GST taxpayer search API (answers from taxpayers.json beside it, 404 for a GSTIN it does not hold)
// and the SMS gateway (prints each message on this program's console).
// Start: dotnet run --project stubs/OutsideServers --urls http://127.0.0.1:5100
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public class OutsideServers
{
    public static void Main(string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        var taxpayers = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "taxpayers.json"))).AsArray();

        app.MapGet("/gstapi/search", (string action, string gstin) =>
        {
            if (action != "TP")
            {
                return Results.BadRequest(new { error = "unknown action" });
            }
            var taxpayer = taxpayers.FirstOrDefault(t => string.Equals((string)t["gstin"], gstin?.Trim(), StringComparison.OrdinalIgnoreCase));
            return taxpayer == null ? Results.NotFound(new { error = "GSTIN not found" }) : Results.Content(taxpayer.ToJsonString(), "application/json");
        });

        app.MapGet("/sms/send", (string mobile, string message) =>
        {
            Console.WriteLine($"SMS to {mobile}: {message}");
            return Results.Ok(new { status = "sent" });
        });

        app.Run();
    }
}
