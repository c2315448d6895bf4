// Stand-in for the app's REST server: the command-line entry point.
// Usage: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080 --seed stubs/Server/seed.json
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;

namespace Server
{
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            var url = "http://127.0.0.1:5080";
            var seed = Path.Combine(AppContext.BaseDirectory, "seed.json");

            for (var i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--urls")
                {
                    url = args[i + 1];
                }
                else if (args[i] == "--seed")
                {
                    seed = args[i + 1];
                }
            }

            var app = await ServerHost.StartAsync(seed, url);
            Console.WriteLine($"Server listening on {app.BaseAddress()} (seed {Path.GetFullPath(seed)})");
            await app.WaitForShutdownAsync();
            return 0;
        }
    }
}
