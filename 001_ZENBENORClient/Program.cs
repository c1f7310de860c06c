using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using ZENBENOR.Client;
using ZENBENOR.Client.Functions;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");

// The API controllers call relative "api/..." paths on the host that serves the client.
builder.Services.AddScoped(_ => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });
builder.Services.AddScoped<ZENBENOR.Client.API.API>();
builder.Services.AddScoped<AuthStateProvider>();
builder.Services.AddScoped(_ => new ZENBENOR.Client.Functions.ZENBENOR { IsOnDev = builder.HostEnvironment.IsDevelopment() });

await builder.Build().RunAsync();
