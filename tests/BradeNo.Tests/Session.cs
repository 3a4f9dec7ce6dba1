using BradeNo;
using Microsoft.AspNetCore.Builder;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

// App keeps its state in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BradeNo.Tests
{
    /// <summary>
    /// One phone on a fresh database file against the server stand-in on a free loopback port.
    /// </summary>
    public sealed class Session : IDisposable
    {
        public readonly WebApplication Server = MobileApiServer.Create(new[] { "--urls", "http://127.0.0.1:0" });
        public readonly string DbPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db3");
        public readonly StringWriter Output = new StringWriter();
        public readonly string ApiUrl;
        public Phone Phone;

        public Session()
        {
            Server.StartAsync().Wait();
            ApiUrl = Server.Urls.First() + "/api/Mobile/";
            Console.SetOut(Output);
        }

        /// <summary>Starts the app as a new process of the phone would, and returns its screen.</summary>
        public string Start()
        {
            Phone?.Dispose();
            App.isLoggingIn = App.isRegistering = false;
            Phone = new Phone(ApiUrl, DbPath);
            return Phone.Start();
        }

        /// <summary>Types the line that the sign-in stand-in reads, then taps.</summary>
        public string SignIn(string email)
        {
            Console.SetIn(new StringReader(email + "\n"));
            return Phone.Do("tap LOGIN");
        }

        public List<T> Rows<T>() where T : new()
        {
            using (var connection = new SQLiteConnection(DbPath))
                return connection.Table<T>().ToList();
        }

        public void Dispose()
        {
            Phone?.Dispose();
            Server.StopAsync().Wait();
        }
    }
}
