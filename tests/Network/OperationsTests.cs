using System;
using System.Net;
using System.Net.Http;
using System.Text;
using Tests.Start;
using Xunit;

namespace Tests.Network
{
	// The battle server's operations API, as the matchmaker and the clients call it over HTTP on the game port + 2000.
	public class OperationsTests : IDisposable
	{
		// The test's client program ends with the test, as its server does.
		public void Dispose() { UnityEngine.Engine.Shutdown(); }

		/// <summary>
		/// Waits for the server to be ready first. A refusal does not throw: its status comes back
		/// with the raw body, and a JSON string body keeps its quotes.
		/// </summary>
		internal static (HttpStatusCode, string) Post(Server server, string endpoint, string body)
		{
			server.Ready();
			using (var http = new HttpClient())
			{
				HttpResponseMessage response = http.PostAsync("http://localhost:" + (server.Port + 2000) + "/" + endpoint,
					new StringContent(body, Encoding.UTF8, "application/json")).Result;
				return (response.StatusCode, response.Content.ReadAsStringAsync().Result);
			}
		}

		[Fact]
		public void N2_the_server_answers_its_status_the_matchmakers_calls_with_its_token_and_a_pre_connect_and_refuses_the_rest()
		{
			Client.NewDevice();
			using (var server = new Server("Training"))
			{
				// The body is a JSON string, quotes included.
				Assert.Equal((HttpStatusCode.OK, "\"OK\""), Post(server, "status", ""));
				Assert.Equal((HttpStatusCode.OK, "\"OK\""), Post(server, "incomming-player", "{\"Token\":\"test-token\",\"Player\":{\"PlayfabID\":\"0123456789ABCDEF\"}}"));
				Assert.Equal((HttpStatusCode.OK, "\"OK\""), Post(server, "add-ai", "{\"Token\":\"test-token\"}"));
				Assert.Equal((HttpStatusCode.OK, "\"Player was never in this game.\""), Post(server, "pre-connect", "{\"PlayfabID\":\"0123456789ABCDEF\"}"));

				Assert.Equal(HttpStatusCode.NotFound, Post(server, "players", "{}").Item1);
				Assert.Equal(HttpStatusCode.BadRequest, Post(server, "pre-connect", "{\"PlayfabID\":").Item1);
				Assert.Equal(HttpStatusCode.Unauthorized, Post(server, "add-ai", "{\"Token\":\"guess\"}").Item1);
				// A missing token is refused just like a wrong one.
				Assert.Equal(HttpStatusCode.Unauthorized, Post(server, "incomming-player", "{\"Player\":{\"PlayfabID\":\"0123456789ABCDEF\"}}").Item1);
				// A valid token without a Player gets past the check and fails inside the handler.
				Assert.Equal(HttpStatusCode.InternalServerError, Post(server, "incomming-player", "{\"Token\":\"test-token\"}").Item1);

				// The player the matchmaker announced is awaited; its AI joins with the first player to come.
				Assert.True(server.Logs("Player 0123456789ABCDEF is coming"), server.Log);
				Assert.True(server.Logs("The matchmaker asks for an AI opponent"), server.Log);
				// No player has connected yet, so no AI has joined.
				Assert.DoesNotContain("AI opponent with", server.Log);
			}
		}
	}
}
