// Stand-in for the Mobile API server: answers /api/Mobile/ from data.json, keeps the shelter logs
// it receives (once per MobileShelterLogId) and the check-in count per shelter, and prints each.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

public static class MobileApiServer
{
    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        var app = builder.Build();
        var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
        var logs = new Dictionary<string, JsonNode>();
        var checkedIn = new Dictionary<int, int>();
        var api = app.MapGroup("/api/Mobile");

        api.MapGet("/GetConfigByKey", (string configKey) =>
            data["configs"][configKey ?? ""] is JsonNode value
                ? Results.Ok(new { ConfigKey = configKey, ConfigValue = (string)value })
                : Results.NotFound());

        api.MapGet("/GetProfile", (string email) =>
            data["profiles"].AsArray().FirstOrDefault(p => string.Equals((string)p["Email"], email, StringComparison.OrdinalIgnoreCase)) is JsonNode profile
                ? Results.Ok(profile)
                : Results.NotFound());

        api.MapGet("/GetShelters", (int appGroupId) =>
            Results.Ok(data["shelters"].AsArray().Where(s => (int)s["AppGroupId"] == appGroupId)));

        api.MapPost("/CheckInOutToShelter", (int appGroupId, int shelterId, bool checkIn) =>
        {
            var shelter = data["shelters"].AsArray().FirstOrDefault(s => (int)s["ShelterId"] == shelterId && (int)s["AppGroupId"] == appGroupId);
            if (shelter == null)
                return Results.NotFound();
            lock (checkedIn)
            {
                checkedIn[shelterId] = Math.Max(0, checkedIn.GetValueOrDefault(shelterId) + (checkIn ? 1 : -1));
                Console.WriteLine($"{(checkIn ? "Check in" : "Check out")}: {shelter["ShelterName"]} (shelter {shelterId}), {checkedIn[shelterId]} checked in");
            }
            return Results.Ok();
        });

        api.MapPost("/SyncShelterLogs", (JsonArray shelterLogs) =>
        {
            lock (logs)
            {
                foreach (var log in shelterLogs)
                {
                    if (logs.TryAdd((string)log["MobileShelterLogId"], log))
                        Console.WriteLine("Shelter log: " + log.ToJsonString());
                }
            }
            return Results.Ok();
        });

        return app;
    }
}
