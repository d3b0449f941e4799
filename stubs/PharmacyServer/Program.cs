// Stands in for the pharmacy's API server (ASP.NET Core minimal API). Its state is kept in memory
// (PharmacyState) and seeded from seed.json beside it; nothing is stored on disk and nothing is
// really sent: the SMS and e-mails it would send are written to its output as "SMS to <phone>: ..."
// and "EMAIL to <addr>: ..." lines and kept in PharmacyState.Messages.
// Every endpoint answers HTTP 200 with an ApiResponse<T> JSON body (Newtonsoft.Json, the app's
// serializer): success = true with data (and any text in errorMessage, where the app reads it),
// or error = true with errorCode / errorMessage; a request
// naming an unknown or expired user token answers errorCode -122 ("Session expired").
// Run: dotnet run --project stubs/PharmacyServer   (listens on PHARMACY_SERVER_URL or
// http://127.0.0.1:5080; PHARMACY_SERVER_SEED names another seed file).
using System.Text;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Newtonsoft.Json;
using TorvaNia.RxWebApi;

namespace PharmacyStub
{
    public static class PharmacyServer
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        /// <summary>The state of the app last built (by Build or StartAsync). For tests that run
        /// several servers at once, use StateOf(app) instead.</summary>
        public static PharmacyState State { get; private set; }

        /// <summary>The state of one built app.</summary>
        public static PharmacyState StateOf(WebApplication app) => app.Services.GetRequiredService<PharmacyState>();

        public static string DefaultSeedPath()
        {
            var env = Environment.GetEnvironmentVariable("PHARMACY_SERVER_SEED");
            if (!string.IsNullOrWhiteSpace(env)) return env;
            return Path.Combine(AppContext.BaseDirectory, "seed.json");
        }

        public static async Task Main(string[] args)
        {
            var url = Environment.GetEnvironmentVariable("PHARMACY_SERVER_URL");
            if (string.IsNullOrWhiteSpace(url)) url = DefaultUrl;
            var (app, baseUrl) = await StartAsync(url);
            Console.WriteLine($"Pharmacy server listening on {baseUrl} (seed: {DefaultSeedPath()}). Ctrl+C stops it.");
            await app.WaitForShutdownAsync();
        }

        /// <summary>Starts a server on url ("http://127.0.0.1:0" picks a free port) and answers the
        /// address it really listens on, without a trailing slash.</summary>
        public static async Task<(WebApplication app, string baseUrl)> StartAsync(string url = "http://127.0.0.1:0", string seedPath = null)
        {
            var app = Build(url, seedPath);
            await app.StartAsync();
            var addresses = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()?.Addresses;
            var baseUrl = addresses?.FirstOrDefault() ?? url;
            return (app, baseUrl.TrimEnd('/'));
        }

        public static WebApplication Build(string url, string seedPath = null)
        {
            var state = PharmacyState.Load(seedPath ?? DefaultSeedPath());

            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = Array.Empty<string>(),
                ContentRootPath = AppContext.BaseDirectory
            });
            builder.Logging.ClearProviders();
            builder.Logging.AddSimpleConsole();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(url);
            builder.Services.AddSingleton(state);

            var app = builder.Build();
            MapEndpoints(app, state);
            State = state;
            return app;
        }

        static void MapEndpoints(WebApplication app, PharmacyState s)
        {
            // Company and stores
            app.MapGet("/api/company", () => Answer(s, s.GetCompany));
            app.MapGet("/api/stores", (string search = null) => Answer(s, () => s.SearchStores(search)));
            app.MapGet("/api/stores/{id}/pickup", (string id) => Answer(s, () => s.GetPickupTimes(id)));

            // Account
            app.MapPost("/api/account/login", (HttpRequest r) => Post<LoginRequest, UserAccount>(s, r, s.Login));
            app.MapPost("/api/account/create", (HttpRequest r) => Post<CreateAccountRequest, UserAccount>(s, r, s.CreateAccount));
            app.MapPost("/api/account/resetpassword", (HttpRequest r) => Post<PasswordResetRequest, bool>(s, r, s.ResetPassword));
            app.MapPost("/api/account/changepassword", (HttpRequest r) => Post<ChangePasswordRequest, bool>(s, r, s.ChangePassword));
            app.MapPost("/api/account/recoverusername", (HttpRequest r) => Post<RecoverRequest, bool>(s, r, s.RecoverUsername));
            app.MapPost("/api/account/recoverpassword", (HttpRequest r) => Post<RecoverRequest, bool>(s, r, s.RecoverPassword));
            app.MapPost("/api/account/delete", (HttpRequest r) => Post<DeleteAccountInfo, bool>(s, r, s.DeleteAccount));
            app.MapPost("/api/account/smslink", (HttpRequest r) => Post<SMSLinkInfo, int>(s, r, s.SetupSmsLink));
            app.MapGet("/api/account/patients", (string token = null) => Answer(s, () => s.GetPatients(token)));

            // Patients
            app.MapPost("/api/patients/add", (HttpRequest r) => Post<AddPatientRequest, AccountPatient>(s, r, s.AddPatient));
            app.MapPost("/api/patients/remove", (HttpRequest r) => Post<RemovePatientRequest, bool>(s, r, s.RemovePatient));
            app.MapPost("/api/patients/sendpin", (HttpRequest r) => Post<ValidateInfo, bool>(s, r, s.SendPin));
            app.MapPost("/api/patients/validate", (HttpRequest r) => Post<ValidateInfo, bool>(s, r, s.ValidatePin));
            app.MapGet("/api/patients/prescriptions", (string token = null, string patient = null) => Answer(s, () => s.GetPrescriptions(token, patient)));
            app.MapGet("/api/patients/vaccinations", (string token = null, string patient = null) => Answer(s, () => s.GetVaccinations(token, patient)));

            // Contacts, refills, transfers
            app.MapPost("/api/contacts", (HttpRequest r) => Post<ContactInfo, string>(s, r, s.AddContact));
            app.MapPut("/api/contacts/{id}", (string id, HttpRequest r) => Post<ContactInfo, string>(s, r, c => s.UpdateContact(id, c)));
            app.MapPost("/api/refills", (HttpRequest r) => Post<RefillRequest, int>(s, r, s.SubmitRefill));
            app.MapPost("/api/transfers", (HttpRequest r) => Post<ImageTransfer, int>(s, r, s.SubmitTransfer));
        }

        /// <summary>Reads a JSON body, runs the call, answers its ApiResponse; an unreadable body
        /// or a failure inside the call is an error answer too.</summary>
        static async Task<IResult> Post<TRequest, TData>(PharmacyState s, HttpRequest request, Func<TRequest, ApiResponse<TData>> call)
        {
            TRequest body;
            try
            {
                using var reader = new StreamReader(request.Body, Encoding.UTF8);
                body = JsonConvert.DeserializeObject<TRequest>(await reader.ReadToEndAsync());
            }
            catch (Exception)
            {
                body = default;
            }
            if (body == null)
                return Json(PharmacyState.Fail<TData>("The request could not be read"));
            return Answer(s, () => call(body));
        }

        static IResult Answer<TData>(PharmacyState s, Func<ApiResponse<TData>> call)
        {
            try
            {
                return Json(call());
            }
            catch (Exception ex)
            {
                s.Output("ERROR " + ex);
                return Json(PharmacyState.Fail<TData>("The server could not complete the request"));
            }
        }

        static IResult Json(object value) =>
            Results.Text(JsonConvert.SerializeObject(value), "application/json", Encoding.UTF8, StatusCodes.Status200OK);
    }
}
