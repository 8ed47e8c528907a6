// Replacement for the Eltador feedback web service: accepts the report POSTed to /feedback, stores each one as a
// JSON file in a folder (setting FeedbackDirectory, else ./feedback-reports) and prints its subject.
using System.Text.Json;

var app = WebApplication.Create(args);
var directory = Directory.CreateDirectory(app.Configuration["FeedbackDirectory"] ?? "feedback-reports").FullName;

app.MapPost("/feedback", async (JsonElement report) =>
{
    var path = Path.Combine(directory, $"{DateTime.UtcNow:yyyyMMdd_HHmmss_fff}_{Guid.NewGuid():N}.json");
    await File.WriteAllTextAsync(path, report.GetRawText());
    var subject = report.TryGetProperty("subject", out var value) ? value.GetString() : null;
    Console.WriteLine($"Feedback received: {subject}");
    return Results.Ok();
});

app.Run();
