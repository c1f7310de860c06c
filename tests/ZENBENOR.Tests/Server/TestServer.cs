using System.Net.Http.Headers;
using System.Text;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Tests.Server
{
    /// <summary>The server on a database file of its own, and the ways the tests reach it.</summary>
    public static class TestServer
    {
        /// <summary>Its documents folder is the database file's name plus .docs; its blob container is its own too.</summary>
        public static WebApplicationFactory<Program> OnDatabase(string file) =>
            new WebApplicationFactory<Program>().WithWebHostBuilder(b => b.UseSetting("ConnectionStrings:ORADB", "Data Source=" + file)
                .UseSetting("EditableDocs", file + ".docs").UseSetting("Blob:Container", "test" + Guid.NewGuid().ToString("N")));

        /// <summary>Reads or changes the server's database in a scope of its own.</summary>
        public static T Db<T>(this WebApplicationFactory<Program> app, Func<ORADB, T> read)
        {
            using var scope = app.Services.CreateScope();
            return read(scope.ServiceProvider.GetRequiredService<ORADB>());
        }

        /// <summary>Posts the body as the client does, or gets without one, under the session given if any.</summary>
        public static async Task<T> Post<T>(this HttpClient http, string url, object body, string token = null)
        {
            var msg = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (body != null) msg.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            if (token != null) msg.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return JsonConvert.DeserializeObject<T>(await (await http.SendAsync(msg)).Content.ReadAsStringAsync());
        }
    }
}
