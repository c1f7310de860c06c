using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using ZENBENOR.Client;
using ZENBENOR.Client.Functions;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");

// The API controllers call relative "api/..." paths on the host that serves the client.
builder.Services.AddSingleton(_ => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });
builder.Services.AddSingleton<ZENBENOR.Client.API.API>();
builder.Services.AddSingleton<AuthStateProvider>();
builder.Services.AddSingleton(_ => new ZENBENOR.Client.Functions.ZENBENOR { IsOnDev = builder.HostEnvironment.IsDevelopment() });

// The signed-in login is looked up before the first render, so MainLayout places the page once
// instead of starting it again when the login arrives.
var host = builder.Build();
var services = host.Services;
var api = services.GetRequiredService<ZENBENOR.Client.API.API>();
await api.Init(services.GetRequiredService<HttpClient>(), services.GetRequiredService<NavigationManager>(), services.GetRequiredService<AuthStateProvider>());
services.GetRequiredService<ZENBENOR.Client.Functions.ZENBENOR>().Init(services.GetRequiredService<NavigationManager>(), api, services.GetRequiredService<IJSRuntime>());
await host.RunAsync();
