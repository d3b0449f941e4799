using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TorvaNia.Configs;

[assembly: Xamarin.Forms.Dependency(typeof(TorvaNia.RxWebApi.WebApi))]

namespace TorvaNia.RxWebApi
{
    /// <summary>
    /// The pharmacy server's client: JSON over HTTP to the base URL of AppConfigs for the current
    /// ApiProductionLevel. Every call answers an ApiResponse; a call that fails on the way (no
    /// connection, timeout, an answer that is not JSON) answers error = true with a short message
    /// instead of throwing.
    /// </summary>
    public partial class WebApi : IWebApi
    {
        /// <summary>errorCode of a call that never reached the server (no connection, timeout).</summary>
        public const int NoConnectionErrorCode = -1;
        /// <summary>errorCode of an answer the app could not read.</summary>
        public const int BadAnswerErrorCode = -2;

        static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(30);

        public static ApiProductionLevel ProductionLevel { get; set; } = AppConfigs.ProductionLevel;

        /// <summary>The base URL the last UpdateUrls chose (ends with "/"); null before the first.</summary>
        static string currentBaseUrl;

        HttpClient client;

        public IAccountApi Account { get; }
        public IContactApi Contact { get; }
        public ICompanyApi Company { get; }
        public IStoresApi Stores { get; }
        public IPatientsApi Patients { get; }
        public IRefillsApi Refills { get; }
        public ITransfersApi Transfers { get; }

        public WebApi()
        {
            Account = new AccountApi(this);
            Contact = new ContactApi(this);
            Company = new CompanyApi(this);
            Stores = new StoresApi(this);
            Patients = new PatientsApi(this);
            Refills = new RefillsApi(this);
            Transfers = new TransfersApi(this);
            UpdateUrls();
        }

        /// <summary>The base URL for ProductionLevel, ending with "/".</summary>
        public static string GetBaseUrl()
        {
            string url;
            switch (ProductionLevel)
            {
                case ApiProductionLevel.Staging: url = AppConfigs.StagingUrl; break;
                case ApiProductionLevel.Debug: url = AppConfigs.DebugUrl; break;
                default: url = AppConfigs.ProductionUrl; break;
            }
            url = (url ?? string.Empty).Trim();
            return url.EndsWith("/") ? url : url + "/";
        }

        /// <summary>The host of the current base URL (the one UpdateUrls chose, else ProductionLevel's).</summary>
        public static string GetBaseUrlDomain()
        {
            return Uri.TryCreate(currentBaseUrl ?? GetBaseUrl(), UriKind.Absolute, out Uri uri) ? uri.Host : string.Empty;
        }

        public void UpdateUrls()
        {
            string baseUrl = GetBaseUrl();
            var handler = new HttpClientHandler
            {
                ServerCertificateCustomValidationCallback = (request, cert, chain, errors) =>
                    Certificates.ServerCertificateValidationCallback(request, cert, chain, errors),
                UseProxy = TorvaNia.Base.Services.MiscUtils.GetAppBoolProperty("UseProxy")
            };
            var newClient = new HttpClient(handler) { Timeout = RequestTimeout };
            if (Uri.TryCreate(baseUrl, UriKind.Absolute, out Uri uri))
                newClient.BaseAddress = uri;

            currentBaseUrl = baseUrl;
            // Calls already running keep the client they started with.
            client = newClient;
        }

        /// <summary>
        /// Sends one request (body as JSON when given) to path, relative to the base URL, and reads
        /// the ApiResponse the server answers.
        /// </summary>
        private async Task<ApiResponse<T>> Send<T>(HttpMethod method, string path, object body = null)
        {
            HttpClient http = client;
            if (http?.BaseAddress == null)
                return Failure<T>(NoConnectionErrorCode, "The server address is not set.");

            string text;
            int status;
            try
            {
                using (var request = new HttpRequestMessage(method, path))
                {
                    if (body != null)
                        request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await http.SendAsync(request).ConfigureAwait(false))
                    {
                        status = (int)response.StatusCode;
                        text = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    }
                }
            }
            catch (TaskCanceledException)
            {
                return Failure<T>(NoConnectionErrorCode, "The server did not answer in time. Please try again.");
            }
            catch (HttpRequestException ex) when (ex.InnerException is System.Security.Authentication.AuthenticationException)
            {
                return Failure<T>(NoConnectionErrorCode, "A secure connection to the server could not be made.");
            }
            catch (Exception)
            {
                // Connection refused, name not found, connection reset, a bad address: all mean
                // the server was not reached.
                return Failure<T>(NoConnectionErrorCode, "The server could not be reached. Please check your connection and try again.");
            }

            ApiResponse<T> answer = null;
            try
            {
                if (!string.IsNullOrWhiteSpace(text))
                    answer = JsonConvert.DeserializeObject<ApiResponse<T>>(text);
            }
            catch (JsonException)
            {
                answer = null;
            }

            if (answer == null)
            {
                return status >= 200 && status < 300
                    ? Failure<T>(BadAnswerErrorCode, "The server sent an answer the app could not read.")
                    : Failure<T>(BadAnswerErrorCode, $"The server could not complete the request (HTTP {status}).");
            }
            if (!answer.error && !answer.success && (status < 200 || status >= 300))
                return Failure<T>(BadAnswerErrorCode, $"The server could not complete the request (HTTP {status}).");
            return answer;
        }

        static ApiResponse<T> Failure<T>(int errorCode, string message)
        {
            return new ApiResponse<T> { error = true, success = false, errorCode = errorCode, errorMessage = message };
        }
    }
}
