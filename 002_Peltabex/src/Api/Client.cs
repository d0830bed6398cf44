/*
 * Wraps HttpClient with helpers that build URIs under the base address and send GET, HEAD, POST,
 * PUT and DELETE requests. Each verb has three layers: a raw call that returns
 * HttpResponseMessage, a Data variant that parses the body as a JObject, and an Entity variant
 * that passes that JSON to Factory. Object overloads serialize first, string overloads wrap the
 * JSON in UTF-8 StringContent, and all of them funnel into the HttpContent overload. The
 * name-and-URI constructor builds the logging, retry and exception handler chain; the other
 * constructor uses whatever pipeline the given HttpClient already has.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using Peltabex.Data;
using Newtonsoft.Json.Linq;

namespace Peltabex.Api
{
	public class Client : IDisposable
	{
		public HttpClient HttpClient { get; private set; }

		public Client(string name, Uri uri)
		{
			// Redirects are not followed, so a 3xx reaches ExceptionHandler as a non-success
			// status and becomes an ApiException with reason UnknownError.
			var clientHandler = new HttpClientHandler
			{
				AllowAutoRedirect = false
			};

			// Handlers are nested outermost first: LoggingHandler wraps RetryHandler, which wraps
			// ExceptionHandler next to the network, so status codes are already turned into
			// ApiExceptions before the outer handlers see the result.
			var httpClient = new HttpClient(
				new LoggingHandler(name,
					new RetryHandler(
						new ExceptionHandler(clientHandler)
						)
					)
				)
			{
				BaseAddress = uri
			};

			HttpClient = httpClient;
		}

		/// <summary>
		/// Uses the given HttpClient and its handlers as they are; Dispose still disposes it.
		/// </summary>
		public Client(HttpClient http)
		{
			HttpClient = http;
		}

		/// <summary>
		/// Appends path to the base address path with a slash; for example, a base path of /api and
		/// the path "users" give /api/users. A null query leaves the query empty, otherwise
		/// QueryParams.ToString supplies the escaped pairs.
		/// </summary>
		public Uri BuildUri(string path, QueryParams query = null)
		{
			var builder = new UriBuilder(HttpClient.BaseAddress)
			{
				Path = HttpClient.BaseAddress.AbsolutePath + "/" + path,
				Query = query?.ToString()
			};

			return builder.Uri;
		}

		public async Task<HttpResponseMessage> GetAsync(Uri requestUri)
		{
			return await HttpClient.GetAsync(requestUri);
		}

		public async Task<JObject> GetDataAsync(Uri requestUri)
		{
			// With the first constructor's pipeline, a non-success status throws an ApiException
			// before any text reaches the parser.
			var result = await HttpClient.GetStringAsync(requestUri);
			return JObject.Parse(result);
		}

		public async Task<T> GetEntityAsync<T>(Uri requestUri) where T : IEntity
		{
			var data = await GetDataAsync(requestUri);
			return Factory.EntityFromData<T>(data);
		}

		public Task<HttpResponseMessage> HeadAsync(Uri requestUri)
		{
			return HeadAsync(requestUri, CancellationToken.None);
		}

		public async Task<HttpResponseMessage> HeadAsync(Uri requestUri, CancellationToken cancellationToken)
		{
			var request = new HttpRequestMessage(HttpMethod.Head, requestUri);
			// ResponseHeadersRead lets the call complete as soon as the headers arrive, which is
			// all a HEAD reply contains.
			return await HttpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
		}

		public async Task<HttpResponseMessage> PostAsync(Uri requestUri, object obj)
		{
			return await PostAsync(requestUri, Serializer.Serialize(obj));
		}

		public async Task<HttpResponseMessage> PostAsync(Uri requestUri, string json)
		{
			HttpContent content = new StringContent(json, Encoding.UTF8, "application/json");
			return await PostAsync(requestUri, content);
		}

		public async Task<HttpResponseMessage> PostAsync(Uri requestUri, HttpContent content)
		{
			return await HttpClient.PostAsync(requestUri, content);
		}

		public async Task<JObject> PostDataAsync(Uri requestUri, string json)
		{
			var result = await PostAsync(requestUri, json);
			// JObject.Parse needs the reply to be a single JSON object; an array or an empty body
			// throws here.
			return JObject.Parse(await result.Content.ReadAsStringAsync());
		}

		public async Task<JObject> PostDataAsync(Uri requestUri, object obj)
		{
			var result = await PostAsync(requestUri, obj);
			return JObject.Parse(await result.Content.ReadAsStringAsync());
		}

		public async Task<JObject> PostDataAsync(Uri requestUri, HttpContent content)
		{
			var result = await PostAsync(requestUri, content);
			return JObject.Parse(await result.Content.ReadAsStringAsync());
		}

		public async Task<T> PostEntityAsync<T>(Uri requestUri, string json) where T : IEntity
		{
			var data = await PostDataAsync(requestUri, json);
			return Factory.EntityFromData<T>(data);
		}

		public async Task<T> PostEntityAsync<T>(Uri requestUri, object obj) where T : IEntity
		{
			var data = await PostDataAsync(requestUri, obj);
			return Factory.EntityFromData<T>(data);
		}

		/// <summary>
		/// Because content defaults to null, a call of PostEntityAsync&lt;T&gt;(uri) resolves to
		/// this overload.
		/// </summary>
		public async Task<T> PostEntityAsync<T>(Uri requestUri, HttpContent content = null) where T : IEntity
		{
			var data = await PostDataAsync(requestUri, content);
			return Factory.EntityFromData<T>(data);
		}

		public async Task<HttpResponseMessage> PutAsync(Uri requestUri, object obj)
		{
			return await PutAsync(requestUri, Serializer.Serialize(obj));
		}

		public async Task<HttpResponseMessage> PutAsync(Uri requestUri, string json)
		{
			HttpContent content = new StringContent(json, Encoding.UTF8, "application/json");
			return await PutAsync(requestUri, content);
		}

		public async Task<HttpResponseMessage> PutAsync(Uri requestUri, HttpContent content)
		{
			return await HttpClient.PutAsync(requestUri, content);
		}

		public async Task<JObject> PutDataAsync(Uri requestUri, string json)
		{
			var result = await PutAsync(requestUri, json);
			return JObject.Parse(await result.Content.ReadAsStringAsync());
		}

		public async Task<JObject> PutDataAsync(Uri requestUri, object obj)
		{
			var result = await PutAsync(requestUri, obj);
			return JObject.Parse(await result.Content.ReadAsStringAsync());
		}

		public async Task<JObject> PutDataAsync(Uri requestUri, HttpContent content)
		{
			var result = await PutAsync(requestUri, content);
			return JObject.Parse(await result.Content.ReadAsStringAsync());
		}

		public async Task<T> PutEntityAsync<T>(Uri requestUri, string json) where T : IEntity
		{
			var data = await PutDataAsync(requestUri, json);
			return Factory.EntityFromData<T>(data);
		}

		public async Task<T> PutEntityAsync<T>(Uri requestUri, object obj) where T : IEntity
		{
			var data = await PutDataAsync(requestUri, obj);
			return Factory.EntityFromData<T>(data);
		}

		public async Task<T> PutEntityAsync<T>(Uri requestUri, HttpContent content = null) where T : IEntity
		{
			var data = await PutDataAsync(requestUri, content);
			return Factory.EntityFromData<T>(data);
		}

		public async Task<HttpResponseMessage> DeleteAsync(Uri requestUri)
		{
			return await HttpClient.DeleteAsync(requestUri);
		}

		/// <summary>
		/// Disposes the wrapped HttpClient even when it was passed in by the caller, so that
		/// instance must not be reused afterwards.
		/// </summary>
		public void Dispose()
		{
			HttpClient.Dispose();
		}
	}
}
