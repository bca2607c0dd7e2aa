/*
 * Wires up the API. ConfigureServices picks SQL Server or MySQL from configuration and registers
 * the EF context, log4net, caching, the managers and MVC with two global filters. Configure then
 * makes sure the database exists, serves files from a Resources folder, allows CORS from any
 * origin and maps controllers. The host runs ConfigureServices before Configure, so the static
 * database settings and all registrations exist before Configure resolves services or creates a
 * context.
 */
using AutoMapper;
using LicenseVerification;
using log4net;
using log4net.Config;
using log4net.Repository;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using ServiceLocation;
using Melverix.WeeklyReport3.Common;
using Melverix.WeeklyReport3.Core;
using Melverix.WeeklyReport3.Infrastructure;
using Melverix.WeeklyReport3.Models;
using System;
using System.IO;

namespace Melverix.WeeklyReport3.Api
{
    public class Startup
    {
        private readonly IConfiguration configuration;

        public Startup(IConfiguration configuration)
        {
            this.configuration = configuration;
        }

        public IConfiguration Configuration { get { return configuration; } }

        public void ConfigureServices(IServiceCollection services)
        {

            // The engine name is matched case-insensitively, so "SqlServer" and "SQLSERVER" both
            // select SQL Server; if the key is absent, Value is null and ToLower throws.
            string dbEngineName = Configuration.GetSection("DatabaseEngine").Value.ToLower();

            DbContextOptionsBuilder<Entities> dbbuilder;
            if (dbEngineName == "sqlserver")
            {
                DatabaseSettings.DatabaseEngine = DatabaseEngine.SqlServer;
                dbbuilder = new DbContextOptionsBuilder<Entities>().UseSqlServer(Configuration.GetConnectionString("Default"));
            }
            else if (dbEngineName == "mysql")
            {
                DatabaseSettings.DatabaseEngine = DatabaseEngine.MySql;
                // AutoDetect connects to the MySQL server to read its version, so the database
                // must be reachable while services are being registered.
                dbbuilder = new DbContextOptionsBuilder<Entities>().UseMySql(Configuration.GetConnectionString("Default"), ServerVersion.AutoDetect(Configuration.GetConnectionString("Default")));
            }
            else
            {
                // Any other engine name stops startup here.
                throw new Exception("数据库引擎设置不正确");
            }

            services.AddDbContext<Entities>(options => options = dbbuilder, ServiceLifetime.Scoped);
            // Because it is registered after AddDbContext, this transient entry wins when a single
            // Entities is resolved, giving a fresh context built from the chosen options each
            // time.
            services.AddTransient(p => new Entities(dbbuilder.Options));
            // Entities also keeps the engine and connection string as static values, assigned here
            // before Configure and ServerStatus call Entities.CreateContext.
            Entities.DatabaseEngine = DatabaseSettings.DatabaseEngine;
            Entities.ConnectionString = Configuration.GetConnectionString("Default");

            services.AddMemoryCache();
            services.AddCors();
            services.AddOptions();

            var settingSection = Configuration.GetSection("WeeklyReport");
            // Binds the WeeklyReport section to AppSettings, which is read later through
            // IOptions<AppSettings>.
            services.Configure<AppSettings>(settingSection);

            ILoggerRepository repository = LogManager.CreateRepository("NETCoreRepository");
            // The relative path resolves against the current working directory, so log4.config
            // must sit where the process starts.
            XmlConfigurator.Configure(repository, new FileInfo("log4.config"));
            services.AddSingleton(repository);
            services.AddSingleton<LicenseChecker>();
            services.AddAutoMapper(typeof(AutoMapperProfile));

            services.AddSingleton<LogService>();
            services.AddSingleton<GlobalCachingService>();
            services.AddSingleton<ServerStatus>();

            services.AddScoped<DictionaryManager>();
            services.AddScoped<UserContextManager>();
            services.AddScoped<UserManager>();
            services.AddScoped<OrganizationManager>();
            services.AddScoped<RoleManager>();
            services.AddScoped<WeeklyReportManager>();
            services.AddScoped<TaskManager>();
            services.AddScoped<ProjectManager>();
            services.AddScoped<DomainManager>();
            services.AddScoped<ReportManager>();

            services.AddControllers();
            services.AddMvc(options =>
            {
                options.ReturnHttpNotAcceptable = false;
                // The filter is added by type, so its LogService constructor argument comes from
                // the container.
                options.Filters.Add<HttpGlobalExceptionFilter>();
                options.Filters.Add<AuthenticationFilter>();
            })
            .AddNewtonsoftJson(options =>
            {
                // Every DateTime in a controller's JSON output is written in this fixed 24-hour
                // format with seconds.
                options.SerializerSettings.DateFormatString = "yyyy-MM-dd HH:mm:ss";
            });
        }

        public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
        {
            var services = app.ApplicationServices;
            ServiceHub.SetServiceProvider(services);
            LogService logService = services.GetRequiredService<LogService>();
            var status = services.GetRequiredService<ServerStatus>();
            AppSettings settings = services.GetRequiredService<IOptions<AppSettings>>().Value;
            // A new database gets its tables from the model.
            using (var entities = Entities.CreateContext())
            {
                // A database that already exists is left alone; EnsureCreated adds no tables or
                // columns to it.
                entities.Database.EnsureCreated();
            }

            string resourcePath = Path.Combine(Directory.GetCurrentDirectory(), "Resources");
            // PhysicalFileProvider needs its root folder to exist, so the folder is created first;
            // its files are then served under the /Resources URL path.
            if (!Directory.Exists(resourcePath))
            {
                Directory.CreateDirectory(resourcePath);
            }
            app.UseStaticFiles(new StaticFileOptions()
            {
                FileProvider = new PhysicalFileProvider(resourcePath),
                RequestPath = new PathString("/Resources")
            });

            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }

            app.UseCors(builder =>
            {
                builder.AllowAnyOrigin()
                .AllowAnyHeader()
                .AllowAnyMethod();
            });

            app.UseRouting();

            // Authorization must sit between UseRouting and UseEndpoints so it can see the
            // endpoint that was selected.
            app.UseAuthorization();

            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllers();
            });
            // This is logged only after the whole pipeline is configured.
            logService.Info("服务器启动完毕");
        }
    }
}
