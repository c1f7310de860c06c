// Stands in for the product's API server, which is not in the repository: the api/<area> calls
// of the client, its booking hub, and the ORADB database on SQLite, seeded from seed.json.
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using ZENBENOR.Server;
using ZENBENOR.Shared.Models;

var builder = WebApplication.CreateBuilder(args);
// The client's files are served from the build output in every environment.
builder.WebHost.UseStaticWebAssets();

// A relative database file is kept in the server's folder.
builder.Services.AddDbContext<ORADB>((sp, o) =>
{
    var cs = new SqliteConnectionStringBuilder(sp.GetRequiredService<IConfiguration>().GetConnectionString("ORADB"));
    cs.DataSource = Path.Combine(builder.Environment.ContentRootPath, cs.DataSource);
    o.UseSqlite(cs.ToString());
});
builder.Services.AddScoped<SmsSender>();
builder.Services.AddScoped<Mailer>();
builder.Services.AddScoped<Files>();
builder.Services.AddSingleton<OpayoStandIn.Gateway>();
builder.Services.AddControllers().AddNewtonsoftJson(o =>
{
    o.SerializerSettings.ContractResolver = new DefaultContractResolver();
    o.SerializerSettings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
});
builder.Services.AddSignalR();

var app = builder.Build();

using (var scope = app.Services.CreateScope())
{
    Seed.Fill(scope.ServiceProvider.GetRequiredService<ORADB>(), Path.Combine(app.Environment.ContentRootPath, "seed.json"));
}

// Serves the client and, for any other address, its index.html.
app.UseBlazorFrameworkFiles();
app.UseRouting();
app.MapStaticAssets();
app.MapControllers();
app.MapHub<BookingHub>("/bookingHub");
app.MapFallbackToFile("index.html");

app.Run();

public partial class Program { }
