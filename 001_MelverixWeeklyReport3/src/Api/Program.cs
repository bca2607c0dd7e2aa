/*
 * Starts the web API by building a generic host with default configuration and logging, handing
 * web setup to Startup, and blocking in Run until shutdown.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using Melverix.WeeklyReport3.Models;
using System.Net.NetworkInformation;

namespace Melverix.WeeklyReport3.Api
{
    public class Program
    {
        public static void Main(string[] args)
        {
            CreateHostBuilder(args).Build().Run();
        }

        public static IHostBuilder CreateHostBuilder(string[] args) =>
            Host.CreateDefaultBuilder(args)
                .ConfigureWebHostDefaults(webBuilder =>
                {
                    webBuilder.UseStartup<Startup>();
                });
    }
}
