/*
 * Holds the Entity Framework Core context for the weekly report models. CreateContext builds a new
 * context on each call. It picks the SQL Server or MySQL provider from the static DatabaseEngine
 * and ConnectionString. Those values are shared by the whole process, so they must be set before
 * the first call. OnModelCreating gives each configured entity a one-way link to its Domain with
 * restricted delete, so a domain cannot be deleted while rows of those entities point at it. It
 * also sets up the parent-child and owner links that need explicit foreign keys.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Debug;
using System;

namespace Melverix.WeeklyReport3.Models
{
    /// <summary>
    /// DbContext
    /// </summary>
    public class Entities : DbContext
    {
        /// <summary>
        /// 创建连接
        /// </summary>
        /// <returns></returns>
        public static Entities CreateContext()
        {
            // The engine is checked case by case. With DatabaseEngine set to MySql, this test
            // fails, the next one passes, and a MySQL-backed context is returned. Both branches
            // read the same static connection string, so switching engine also needs a string that
            // suits the new server.
            if (DatabaseEngine == DatabaseEngine.SqlServer)
            {
                // A fresh options builder on each call keeps each context's provider settings
                // separate; nothing is cached between calls.
                DbContextOptionsBuilder<Entities> dbContextOptionsBuilder = new DbContextOptionsBuilder<Entities>();

                // The connection string is passed through as it stands and is not validated here,
                // so an empty or wrong value only shows up as a provider error.
                dbContextOptionsBuilder = dbContextOptionsBuilder.UseSqlServer(connectionString: ConnectionString);

                // The built options go through the public constructor to the DbContext base, so
                // the caller owns the returned context and should dispose it.
                return new Entities(dbContextOptionsBuilder.Options);
            }

            else if (DatabaseEngine == DatabaseEngine.MySql)
            {
                DbContextOptionsBuilder<Entities> dbContextOptionsBuilder = new DbContextOptionsBuilder<Entities>();

                // ServerVersion.AutoDetect opens a connection with the same string to read the
                // server version. The MySQL server must therefore be reachable at the moment
                // CreateContext runs, not only at the first query.
                dbContextOptionsBuilder = dbContextOptionsBuilder.UseMySql(ConnectionString, ServerVersion.AutoDetect(ConnectionString));

                return new Entities(dbContextOptionsBuilder.Options);
            }

            // This is reached only when DatabaseEngine matches neither branch, and callers get a
            // general Exception rather than a provider error.
            throw new Exception("创建数据库上下文失败，数据库引擎无效。");
        }
        /// <summary>
        /// 日志
        /// </summary>
        public static readonly LoggerFactory MyLoggerFactory = new LoggerFactory(new[] { new DebugLoggerProvider() });
        /// <summary>
        /// 数据库引擎
        /// </summary>
        public static DatabaseEngine DatabaseEngine { get; set; }
        /// <summary>
        /// 数据库连接字符串
        /// </summary>
        public static string ConnectionString { get; set; }
        /// <summary>
        /// 字典
        /// </summary>
        public DbSet<Dictionary> Dictionary { get; set; }
        /// <summary>
        /// 字典项
        /// </summary>
        public DbSet<DictionaryItem> DictionaryItem { get; set; }
        /// <summary>
        /// 域
        /// </summary>
        public DbSet<Domain> Domain { get; set; }
        /// <summary>
        /// 设置
        /// </summary>
        public DbSet<Settings> Settings { get; set; }
        /// <summary>
        /// 机构
        /// </summary>
        public DbSet<Organization> Organization { get; set; }
        /// <summary>
        /// 角色
        /// </summary>
        public DbSet<Role> Role { get; set; }
        /// <summary>
        /// 角色授权
        /// </summary>
        public DbSet<RoleAuthorization> RoleAuthorization { get; set; }
        /// <summary>
        /// 角色用户
        /// </summary>
        public DbSet<RoleUser> RoleUser { get; set; }
        /// <summary>
        /// 用户
        /// </summary>
        public DbSet<User> User { get; set; }
        /// <summary>
        /// 任务
        /// </summary>
        public DbSet<Task> Task { get; set; }
        /// <summary>
        /// 周报
        /// </summary>
        public DbSet<WeeklyReport> WeeklyReport { get; set; }
        /// <summary>
        /// 周报项_任务
        /// </summary>
        public DbSet<WeeklyReportItem_Task> WeeklyReportItem_Task { get; set; }
        /// <summary>
        /// 周报项_项目
        /// </summary>
        public DbSet<WeeklyReportItem_Project> WeeklyReportItem_Project { get; set; }
        /// <summary>
        /// 项目
        /// </summary>
        public DbSet<Project> Project { get; set; }
        /// <summary>
        /// 项目任务
        /// </summary>
        public DbSet<ProjectTask> ProjectTask { get; set; }
        /// <summary>
        /// 项目类型
        /// </summary>
        public DbSet<ProjectType> ProjectType { get; set; }
        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="options"></param>
        public Entities(DbContextOptions<Entities> options) : base(options)
        {
        }
        /// <summary>
        /// 配置Model
        /// </summary>
        /// <param name="optionsBuilder"></param>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
        }
        /// <summary>
        /// 配置Model
        /// </summary>
        /// <param name="modelBuilder"></param>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            //字典
            modelBuilder
                .Entity<Dictionary>()
                .HasOne(d => d.Domain)
                .WithMany()
                .OnDelete(DeleteBehavior.Restrict);
            //字典项
            modelBuilder
                .Entity<DictionaryItem>()
                .HasOne(d => d.Domain)
                .WithMany()
                .OnDelete(DeleteBehavior.Restrict);
            //机构
            modelBuilder
                .Entity<Organization>()
                .HasOne(d => d.Domain)
                .WithMany()
                .OnDelete(DeleteBehavior.Restrict);
            // ParentId is a nullable Guid, so this self-reference is optional and root
            // organizations keep null there, with Children as the inverse side. No delete behavior
            // is set, so EF Core's default for an optional relationship applies instead of the
            // Restrict used elsewhere.
            modelBuilder
                .Entity<Organization>()
                .HasOne(o => o.Parent)
                .WithMany(o => o.Children)
                .HasForeignKey(o => o.ParentId);
            //用户
            //用户外键，所属机构，保留所属机构时，机构不能删除
            modelBuilder
                .Entity<User>()
                .HasOne(d => d.Domain)
                .WithMany()
                .OnDelete(DeleteBehavior.Restrict);
            // OrganizationId is a non-nullable Guid, so each user must reference an existing
            // organization. Restrict keeps a delete from spreading to the users, and the database
            // rejects the organization delete instead.
            modelBuilder
                .Entity<User>()
                .HasOne(d => d.Organization)
                .WithMany(d => d.User)
                .HasForeignKey(d => d.OrganizationId)
                .OnDelete(DeleteBehavior.Restrict);
            //项目
            modelBuilder
                .Entity<Project>()
                .HasOne(d => d.Domain)
                .WithMany()
                .OnDelete(DeleteBehavior.Restrict);
            //项目任务
            modelBuilder
                .Entity<ProjectTask>()
                .HasOne(d => d.Domain)
                .WithMany()
                .OnDelete(DeleteBehavior.Restrict);
            // Tasks hang off a project through ProjectId. With Restrict, a project that still has
            // ProjectTask rows cannot be deleted until those rows are removed.
            modelBuilder
                .Entity<ProjectTask>()
                .HasOne(d => d.Project)
                .WithMany(d => d.ProjectTask)
                .HasForeignKey(d => d.ProjectId)
                .OnDelete(DeleteBehavior.Restrict);
            //项目类型
            modelBuilder
                .Entity<ProjectType>()
                .HasOne(d => d.Domain)
                .WithMany()
                .OnDelete(DeleteBehavior.Restrict);
            //角色
            modelBuilder
                .Entity<Role>()
                .HasOne(d => d.Domain)
                .WithMany()
                .OnDelete(DeleteBehavior.Restrict);
            //角色授权
            modelBuilder
                .Entity<RoleAuthorization>()
                .HasOne(d => d.Domain)
                .WithMany()
                .OnDelete(DeleteBehavior.Restrict);
            //角色用户
            modelBuilder
                .Entity<RoleUser>()
                .HasOne(d => d.Domain)
                .WithMany()
                .OnDelete(DeleteBehavior.Restrict);
            //任务
            modelBuilder
                .Entity<Task>()
                .HasOne(d => d.Domain)
                .WithMany()
                .OnDelete(DeleteBehavior.Restrict);
            //周报
            modelBuilder
                .Entity<WeeklyReport>()
                .HasOne(d => d.Domain)
                .WithMany()
                .OnDelete(DeleteBehavior.Restrict);
            //周报项_项目
            modelBuilder
                .Entity<WeeklyReportItem_Project>()
                .HasOne(d => d.Domain)
                .WithMany()
                .OnDelete(DeleteBehavior.Restrict);
            // Report lines point at a project through ProjectId with Restrict, so a project
            // referenced by any weekly report line cannot be deleted. The ProjectTask and
            // ProjectStatus links on the same class are not configured here and follow EF Core
            // conventions.
            modelBuilder
                .Entity<WeeklyReportItem_Project>()
                .HasOne(d => d.Project)
                .WithMany(d => d.WeeklyReportItem_Project)
                .HasForeignKey(d => d.ProjectId)
                .OnDelete(DeleteBehavior.Restrict);
            //周报项_任务
            modelBuilder
                .Entity<WeeklyReportItem_Task>()
                .HasOne(d => d.Domain)
                .WithMany()
                .OnDelete(DeleteBehavior.Restrict);
            // The same rule holds for task lines: a Task cited by any WeeklyReportItem_Task row
            // cannot be deleted while that row exists.
            modelBuilder
                .Entity<WeeklyReportItem_Task>()
                .HasOne(d => d.Task)
                .WithMany(d => d.WeeklyReportItem_Task)
                .HasForeignKey(d => d.TaskId)
                .OnDelete(DeleteBehavior.Restrict);
        }
    }
}
