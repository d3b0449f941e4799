// The pharmacy server's whole state, in memory: the company, its stores, the accounts with their
// patients, prescriptions and vaccinations, sessions, contacts, refills, transfers, and every SMS
// and e-mail the server "sent". Each endpoint of Program.cs is one method here, so a test can also
// call them directly. All methods lock one gate; the public lists are the live ones, meant to be
// read by tests between requests.
using Newtonsoft.Json;
using TorvaNia.RxWebApi;

namespace PharmacyStub
{
    /// <summary>
    /// Validates each request, updates the lists and wraps results with Ok, Fail (code -1) or
    /// Expired (-122). Token calls go through AccountOf, which drops a session whose account is
    /// gone or which sat idle past SessionLifetime by Clock, and otherwise renews it. The holder's
    /// own patient answers to the user token, and prescription and vaccination reads need
    /// iActivated, which ValidatePin sets once SendPin has stored a PIN. Rx numbers match with
    /// spaces and dashes removed, and NewPatientFromRx copies the phone and records of the first
    /// patient holding that Rx when last name and birth date agree. Digits drops a leading 1 from
    /// eleven-digit phones.
    /// </summary>
    public class PharmacyState
    {
        public const int SessionExpiredCode = -122;
        public const int FailureCode = -1;
        public const string SessionExpiredMessage = "Session expired";

        readonly object gate = new object();
        readonly Random random = new Random();
        int nextRefillNumber = 100001;
        int nextTransferNumber = 500001;

        public CompanyInfo Company { get; set; } = new CompanyInfo();
        public List<StoreRecord> Stores { get; } = new List<StoreRecord>();
        public List<AccountRecord> Accounts { get; } = new List<AccountRecord>();
        /// <summary>Patients the pharmacy knows who are on no account yet (found by their Rx numbers).</summary>
        public List<PatientRecord> PharmacyPatients { get; } = new List<PatientRecord>();
        public Dictionary<Guid, SessionRecord> Sessions { get; } = new Dictionary<Guid, SessionRecord>();
        public Dictionary<string, ContactInfo> Contacts { get; } = new Dictionary<string, ContactInfo>();
        public List<RefillRecord> Refills { get; } = new List<RefillRecord>();
        public List<TransferRecord> Transfers { get; } = new List<TransferRecord>();
        /// <summary>Every SMS and e-mail sent, oldest first.</summary>
        public List<SentMessage> Messages { get; } = new List<SentMessage>();

        /// <summary>A session ends when it has not been used for this long.</summary>
        public TimeSpan SessionLifetime { get; set; } = TimeSpan.FromMinutes(30);
        /// <summary>The server's clock (local time); tests may fix it.</summary>
        public Func<DateTime> Clock { get; set; } = () => DateTime.Now;
        /// <summary>Where the "SMS to ..." / "EMAIL to ..." lines go.</summary>
        public Action<string> Output { get; set; } = Console.WriteLine;

        // ------------------------------------------------------------------ loading

        public static PharmacyState Load(string seedPath)
        {
            var seed = JsonConvert.DeserializeObject<SeedData>(File.ReadAllText(seedPath));
            var state = new PharmacyState();
            state.Company = seed.Company ?? new CompanyInfo();
            state.Stores.AddRange(seed.Stores ?? new List<StoreRecord>());
            state.Accounts.AddRange(seed.Accounts ?? new List<AccountRecord>());
            state.PharmacyPatients.AddRange(seed.PharmacyPatients ?? new List<PatientRecord>());
            foreach (var account in state.Accounts)
            {
                account.Settings ??= new Dictionary<string, object>();
                account.Patients ??= new List<PatientRecord>();
                account.Patients.ForEach(Normalise);
            }
            state.PharmacyPatients.ForEach(Normalise);
            return state;
        }

        static void Normalise(PatientRecord patient)
        {
            if (patient.idPatientToken == Guid.Empty) patient.idPatientToken = Guid.NewGuid();
            patient.Prescriptions ??= new List<PatientProfile>();
            patient.Vaccinations ??= new List<VaccinePatientProfile>();
        }

        // ------------------------------------------------------------------ helpers for tests

        public AccountRecord FindAccount(string username)
        {
            lock (gate)
                return Accounts.FirstOrDefault(a => string.Equals(a.vcUsername, username, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The text of the last message sent to this phone number (any format) or e-mail address, or null.</summary>
        public string LastMessageTo(string to)
        {
            lock (gate)
            {
                var digits = Digits(to);
                return Messages.LastOrDefault(m =>
                    string.Equals(m.To, to, StringComparison.OrdinalIgnoreCase) ||
                    (m.Kind == "SMS" && digits.Length > 0 && m.To == digits))?.Text;
            }
        }

        /// <summary>Ends every session, so the next call naming a token answers -122.</summary>
        public void ExpireAllSessions()
        {
            lock (gate) Sessions.Clear();
        }

        // ------------------------------------------------------------------ company and stores

        public ApiResponse<CompanyInfo> GetCompany()
        {
            lock (gate) return Ok(Clone(Company));
        }

        public ApiResponse<List<CompanyStore>> SearchStores(string search)
        {
            lock (gate)
            {
                var text = (search ?? "").Trim();
                if (text.Length == 0)
                    return Fail<List<CompanyStore>>("Please enter a city, zip code or store name");

                bool Has(string field) => field != null && field.Contains(text, StringComparison.OrdinalIgnoreCase);
                var found = Stores.Where(s => Has(s.nvcStoreName) || Has(s.nvcCity) || Has(s.vcZip) || Has(s.nvcAddress))
                                  .Select(s => s.ToCompanyStore())
                                  .ToList();
                return Ok(found, found.Count == 0 ? "No stores match \"" + text + "\"" : null);
            }
        }

        /// <summary>The next six whole hours at which the store is open (opening hour inclusive, closing hour exclusive).</summary>
        public ApiResponse<StorePickupInfo> GetPickupTimes(string storeId)
        {
            lock (gate)
            {
                var store = FindStore(storeId);
                if (store == null) return Fail<StorePickupInfo>("Store not found");

                var now = Clock();
                var info = new StorePickupInfo { vcCompanyStoreID = store.vcCompanyStoreID, nvcStoreName = store.nvcStoreName };
                // Wall-clock times of the store (Kind Unspecified), so they travel without a UTC offset.
                var t = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0, DateTimeKind.Unspecified).AddHours(1);
                var end = now.AddDays(8);
                while (info.PickupTimes.Count < 6 && t < end)
                {
                    if (t.Hour >= store.iOpenHour && t.Hour < store.iCloseHour)
                        info.PickupTimes.Add(t);
                    t = t.AddHours(1);
                }
                return Ok(info);
            }
        }

        // ------------------------------------------------------------------ account

        public ApiResponse<UserAccount> Login(LoginRequest request)
        {
            lock (gate)
            {
                if (string.IsNullOrWhiteSpace(request.vcUsername) || string.IsNullOrEmpty(request.vcPassword))
                    return Fail<UserAccount>("Please enter your username and password");

                var account = FindAccountLocked(request.vcUsername.Trim());
                if (account == null || account.vcPassword != request.vcPassword)
                    return Fail<UserAccount>("Invalid username or password");

                return Ok(ToUserAccount(account, NewSession(account)));
            }
        }

        /// <summary>
        /// Needs first and last name, birth date, Rx number, e-mail, username and password. The Rx
        /// number must have 6 to 12 digits; when the pharmacy knows it, the last name and birth
        /// date must be its patient's, and the new patient gets that patient's phone, prescriptions
        /// and vaccinations.
        /// </summary>
        public ApiResponse<UserAccount> CreateAccount(CreateAccountRequest request)
        {
            lock (gate)
            {
                if (string.IsNullOrWhiteSpace(request.nvcFirstName) || string.IsNullOrWhiteSpace(request.nvcLastName) ||
                    request.dtDOB == default || string.IsNullOrWhiteSpace(request.vcRxNumber) ||
                    string.IsNullOrWhiteSpace(request.vcEmail) || string.IsNullOrWhiteSpace(request.vcUsername) ||
                    string.IsNullOrEmpty(request.vcPassword))
                    return Fail<UserAccount>("Please fill in all required fields");

                var email = request.vcEmail.Trim();
                if (!IsEmail(email)) return Fail<UserAccount>("Please enter a valid e-mail address");
                var username = request.vcUsername.Trim();
                if (FindAccountLocked(username) != null) return Fail<UserAccount>("That username is already taken");
                if (Accounts.Any(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase)))
                    return Fail<UserAccount>("An account with this e-mail address already exists");
                if (!IsValidPassword(request.vcPassword)) return Fail<UserAccount>(PasswordRules);
                if (!string.IsNullOrWhiteSpace(request.vcCompanyStoreID) && FindStore(request.vcCompanyStoreID) == null)
                    return Fail<UserAccount>("Store not found");

                var patient = NewPatientFromRx(request.nvcFirstName, request.nvcLastName, request.dtDOB, request.vcRxNumber, out var rxError);
                if (patient == null) return Fail<UserAccount>(rxError);

                var phone = Digits(request.vcPhone);
                patient.bOwn = true;
                patient.iActivated = true;
                patient.vcCompanyStoreID = request.vcCompanyStoreID;
                if (phone.Length > 0) { patient.primaryPhone = phone; patient.isMobile = true; }

                var account = new AccountRecord
                {
                    vcUsername = username,
                    vcPassword = request.vcPassword,
                    nvcFirstName = request.nvcFirstName.Trim(),
                    nvcLastName = request.nvcLastName.Trim(),
                    Email = email,
                    Phone = phone.Length > 0 ? phone : patient.primaryPhone,
                    vcZip = request.vcZip?.Trim(),
                    vcCompanyStoreID = request.vcCompanyStoreID,
                    Settings = new Dictionary<string, object> { ["smsenabled"] = 0, ["smsconfirmed"] = 0 },
                    Patients = new List<PatientRecord> { patient }
                };
                Accounts.Add(account);
                return Ok(ToUserAccount(account, NewSession(account)), "Your account was created");
            }
        }

        public ApiResponse<bool> ResetPassword(PasswordResetRequest request)
        {
            lock (gate)
            {
                if (string.IsNullOrWhiteSpace(request.vcUsername) || string.IsNullOrWhiteSpace(request.nvcLastName) ||
                    string.IsNullOrWhiteSpace(request.vcEmail) || string.IsNullOrWhiteSpace(request.vcPhone) ||
                    string.IsNullOrWhiteSpace(request.vcZip) || string.IsNullOrEmpty(request.vcNewPassword))
                    return Fail<bool>("Please fill in all required fields");

                var account = FindAccountLocked(request.vcUsername.Trim());
                if (account == null ||
                    !string.Equals(account.nvcLastName, request.nvcLastName.Trim(), StringComparison.OrdinalIgnoreCase) ||
                    !string.Equals(account.Email, request.vcEmail.Trim(), StringComparison.OrdinalIgnoreCase) ||
                    Digits(account.Phone) != Digits(request.vcPhone) ||
                    (account.vcZip ?? "").Trim() != request.vcZip.Trim())
                    return Fail<bool>("The information you entered does not match our records");
                if (!IsValidPassword(request.vcNewPassword)) return Fail<bool>(PasswordRules);

                account.vcPassword = request.vcNewPassword;
                EndSessions(account);
                return Ok(true, "Your password was reset");
            }
        }

        public ApiResponse<bool> ChangePassword(ChangePasswordRequest request)
        {
            lock (gate)
            {
                var account = AccountOf(request.idUserToken);
                if (account == null) return Expired<bool>();
                if (string.IsNullOrEmpty(request.vcOldPassword) || string.IsNullOrEmpty(request.vcNewPassword))
                    return Fail<bool>("Please fill in all required fields");
                if (account.vcPassword != request.vcOldPassword) return Fail<bool>("The current password is not correct");
                if (!IsValidPassword(request.vcNewPassword)) return Fail<bool>(PasswordRules);

                account.vcPassword = request.vcNewPassword;
                return Ok(true, "Your password was changed");
            }
        }

        public ApiResponse<bool> RecoverUsername(RecoverRequest request)
        {
            lock (gate)
            {
                var account = FindByEmail(request?.vcEmail);
                if (account == null) return Fail<bool>("No account was found for that e-mail address");
                Send("EMAIL", account.Email, $"Your {CompanyName} username is {account.vcUsername}");
                return Ok(true, "Your username was sent to " + account.Email);
            }
        }

        /// <summary>Sets a temporary password and e-mails it.</summary>
        public ApiResponse<bool> RecoverPassword(RecoverRequest request)
        {
            lock (gate)
            {
                var account = FindByEmail(request?.vcEmail);
                if (account == null) return Fail<bool>("No account was found for that e-mail address");
                account.vcPassword = "Temp" + random.Next(100000, 1000000);
                EndSessions(account);
                Send("EMAIL", account.Email, $"Your temporary {CompanyName} password is {account.vcPassword}. Please change it after you sign in.");
                return Ok(true, "A temporary password was sent to " + account.Email);
            }
        }

        public ApiResponse<bool> DeleteAccount(DeleteAccountInfo info)
        {
            lock (gate)
            {
                var account = AccountOf(info.idUserToken);
                if (account == null) return Expired<bool>();
                Accounts.Remove(account);
                EndSessions(account);
                return Ok(true, "Your account was deleted");
            }
        }

        /// <summary>Stores smsenabled / smsconfirmed (reset to 0) / smsnumber; enabling texts a confirmation request.</summary>
        public ApiResponse<int> SetupSmsLink(SMSLinkInfo info)
        {
            lock (gate)
            {
                var account = AccountOf(info.idUserToken);
                if (account == null) return Expired<int>();

                var phone = Digits(info.vcMobileNumber);
                if (info.IsEnabled)
                {
                    if (phone.Length != 10) return Fail<int>("Please enter a valid mobile phone number");
                    account.Settings["smsenabled"] = 1;
                    account.Settings["smsconfirmed"] = 0;
                    account.Settings["smsnumber"] = phone;
                    Send("SMS", phone, $"{CompanyName}: reply YES to confirm text messages for {account.vcUsername}. Reply STOP to cancel.");
                    return Ok(1, "A confirmation text was sent to " + FormatPhone(phone));
                }

                account.Settings["smsenabled"] = 0;
                account.Settings["smsconfirmed"] = 0;
                return Ok(1, "Text messages are turned off");
            }
        }

        // ------------------------------------------------------------------ patients

        public ApiResponse<List<AccountPatient>> GetPatients(string token)
        {
            lock (gate)
            {
                var account = AccountOf(ParseGuid(token));
                if (account == null) return Expired<List<AccountPatient>>();
                var tokenGuid = ParseGuid(token);
                return Ok(account.Patients.OrderByDescending(p => p.bOwn).Select(p => ToAccountPatient(p, tokenGuid)).ToList());
            }
        }

        /// <summary>Adds an unactivated patient; the Rx number rules are CreateAccount's.</summary>
        public ApiResponse<AccountPatient> AddPatient(AddPatientRequest request)
        {
            lock (gate)
            {
                var account = AccountOf(request.idUserToken);
                if (account == null) return Expired<AccountPatient>();
                if (string.IsNullOrWhiteSpace(request.nvcFirstName) || string.IsNullOrWhiteSpace(request.nvcLastName) ||
                    request.dtDOB == default || string.IsNullOrWhiteSpace(request.vcRxNumber))
                    return Fail<AccountPatient>("Please fill in all required fields");
                if (!string.IsNullOrEmpty(request.vcPassword) && request.vcPassword != account.vcPassword)
                    return Fail<AccountPatient>("The account password is not correct");
                if (Company.bOnePatientPerAccount)
                    return Fail<AccountPatient>("Only one patient is allowed per account");
                if (!string.IsNullOrWhiteSpace(request.vcCompanyStoreID) && FindStore(request.vcCompanyStoreID) == null)
                    return Fail<AccountPatient>("Store not found");
                if (account.Patients.Any(p =>
                        string.Equals(p.nvcFirstName, request.nvcFirstName.Trim(), StringComparison.OrdinalIgnoreCase) &&
                        string.Equals(p.nvcLastName, request.nvcLastName.Trim(), StringComparison.OrdinalIgnoreCase) &&
                        p.dtDOB.Date == request.dtDOB.Date))
                    return Fail<AccountPatient>("This patient is already on your account");

                var patient = NewPatientFromRx(request.nvcFirstName, request.nvcLastName, request.dtDOB, request.vcRxNumber, out var rxError);
                if (patient == null) return Fail<AccountPatient>(rxError);
                patient.vcCompanyStoreID = request.vcCompanyStoreID;
                if (string.IsNullOrEmpty(patient.primaryPhone))
                {
                    patient.primaryPhone = Digits(account.Phone);
                    patient.isMobile = patient.primaryPhone.Length > 0;
                }
                account.Patients.Add(patient);
                return Ok(ToAccountPatient(patient, request.idUserToken), "The patient was added");
            }
        }

        public ApiResponse<bool> RemovePatient(RemovePatientRequest request)
        {
            lock (gate)
            {
                var account = AccountOf(request.idUserToken);
                if (account == null) return Expired<bool>();
                var patient = FindPatient(account, request.idUserToken, request.idPatientToken);
                if (patient == null) return Fail<bool>("Patient not found");
                if (patient.bOwn) return Fail<bool>("The account holder cannot be removed");
                account.Patients.Remove(patient);
                return Ok(true, "The patient was removed");
            }
        }

        /// <summary>Makes a new 6-digit PIN for the patient and texts it to the patient's phone.</summary>
        public ApiResponse<bool> SendPin(ValidateInfo info)
        {
            lock (gate)
            {
                var account = AccountOf(info.idUserToken);
                if (account == null) return Expired<bool>();
                var patient = FindPatient(account, info.idUserToken, info.idPatientToken);
                if (patient == null) return Fail<bool>("Patient not found");
                var phone = Digits(patient.primaryPhone);
                if (phone.Length == 0) return Fail<bool>("There is no phone number on file for this patient. Please call the pharmacy.");

                patient.vcPIN = random.Next(100000, 1000000).ToString();
                patient.isSMS |= info.optInToSMS;
                Send("SMS", phone, $"Your {CompanyName} PIN for {patient.nvcFirstName} is {patient.vcPIN}");
                return Ok(true, "A PIN was sent to the phone ending in " + phone.Substring(Math.Max(0, phone.Length - 4)));
            }
        }

        public ApiResponse<bool> ValidatePin(ValidateInfo info)
        {
            lock (gate)
            {
                var account = AccountOf(info.idUserToken);
                if (account == null) return Expired<bool>();
                var patient = FindPatient(account, info.idUserToken, info.idPatientToken);
                if (patient == null) return Fail<bool>("Patient not found");
                if (string.IsNullOrEmpty(patient.vcPIN) || (info.vcPIN ?? "").Trim() != patient.vcPIN)
                    return Fail<bool>("The PIN you entered is not correct");

                patient.iActivated = true;
                patient.vcPIN = null;
                patient.isSMS |= info.optInToSMS;
                return Ok(true, "The patient was verified");
            }
        }

        public ApiResponse<List<PatientProfile>> GetPrescriptions(string token, string patientToken)
        {
            lock (gate)
            {
                var patient = ActivatedPatient(token, patientToken, out ApiResponse<List<PatientProfile>> failure);
                if (patient == null) return failure;
                return Ok(Clone(patient.Prescriptions));
            }
        }

        public ApiResponse<List<VaccinePatientProfile>> GetVaccinations(string token, string patientToken)
        {
            lock (gate)
            {
                var patient = ActivatedPatient(token, patientToken, out ApiResponse<List<VaccinePatientProfile>> failure);
                if (patient == null) return failure;
                var list = Clone(patient.Vaccinations);
                foreach (var v in list)
                {
                    v.nvcFirstName = patient.nvcFirstName;
                    v.nvcLastName = patient.nvcLastName;
                    v.dtDOB = patient.dtDOB;
                }
                return Ok(list.OrderByDescending(v => v.dtSold).ToList());
            }
        }

        // ------------------------------------------------------------------ contacts, refills, transfers

        public ApiResponse<string> AddContact(ContactInfo contact)
        {
            lock (gate)
            {
                var error = CheckContact(contact);
                if (error != null) return Fail<string>(error);
                var id = Guid.NewGuid().ToString();
                Contacts[id] = CleanContact(contact);
                return Ok(id);
            }
        }

        public ApiResponse<string> UpdateContact(string id, ContactInfo contact)
        {
            lock (gate)
            {
                var key = Guid.TryParse(id, out var g) ? g.ToString() : id ?? "";
                if (!Contacts.ContainsKey(key)) return Fail<string>("Contact not found");
                var error = CheckContact(contact);
                if (error != null) return Fail<string>(error);
                Contacts[key] = CleanContact(contact);
                return Ok(key);
            }
        }

        /// <summary>
        /// Needs Rx numbers (6-12 digits each; a known one must still be refillable), a known store,
        /// and who asks: a known contact id or a signed-in token. A known Rx marked for autofill gets
        /// isAutofill = 1. Answers the refill number.
        /// </summary>
        public ApiResponse<int> SubmitRefill(RefillRequest request)
        {
            lock (gate)
            {
                AccountRecord account = null;
                if (request.idUserToken != Guid.Empty)
                {
                    account = AccountOf(request.idUserToken);
                    if (account == null) return Expired<int>();
                }
                if (!string.IsNullOrWhiteSpace(request.idContact) && !Contacts.ContainsKey(NormaliseId(request.idContact)))
                    return Fail<int>("Contact not found");
                if (account == null && string.IsNullOrWhiteSpace(request.idContact))
                    return Fail<int>("Please enter your contact information");
                if (request.RxNumbers == null || request.RxNumbers.Count == 0 || request.RxNumbers.Any(r => r == null))
                    return Fail<int>("Please enter at least one Rx number");
                var store = FindStore(request.vcCompanyStoreID);
                if (store == null) return Fail<int>("Please choose a store");
                if (request.dtPickupTime.HasValue && request.dtPickupTime.Value < Clock())
                    return Fail<int>("Please choose a pickup time in the future");

                foreach (var rx in request.RxNumbers)
                {
                    var number = CleanRx(rx.vcRxNumber);
                    if (!IsRxNumber(number)) return Fail<int>($"\"{rx.vcRxNumber}\" is not a valid Rx number");
                    var known = FindPrescription(number);
                    if (known != null && (!known.bRefillable || known.iRefillsRemaining <= 0))
                        return Fail<int>($"Rx {number} has no refills left. Please call the pharmacy.");
                }
                foreach (var rx in request.RxNumbers)
                {
                    var known = FindPrescription(CleanRx(rx.vcRxNumber));
                    if (known != null && rx.bAutofill) known.isAutofill = 1;
                }

                var record = new RefillRecord
                {
                    iRefillNumber = nextRefillNumber++,
                    vcUsername = account?.vcUsername,
                    dtReceived = Clock(),
                    Request = Clone(request)
                };
                Refills.Add(record);
                Output($"REFILL {record.iRefillNumber}: Rx {string.Join(", ", request.RxNumbers.Select(r => CleanRx(r.vcRxNumber) + (r.bAutofill ? " (auto-refill)" : "")))} at {store.nvcStoreName}" +
                       (request.dtPickupTime.HasValue ? ", pickup " + request.dtPickupTime.Value.ToString("ddd MMM d h:mm tt") : ""));
                return Ok(record.iRefillNumber, "Your refill request was received");
            }
        }

        /// <summary>Needs a known store, the old pharmacy's phone (10 digits), a photo or an Rx number, and a known contact id.</summary>
        public ApiResponse<int> SubmitTransfer(ImageTransfer transfer)
        {
            lock (gate)
            {
                if (string.IsNullOrWhiteSpace(transfer.idContact) || !Contacts.ContainsKey(NormaliseId(transfer.idContact)))
                    return Fail<int>("Contact not found");
                var store = FindStore(transfer.vcCompanyStoreID);
                if (store == null) return Fail<int>("Please choose a store");
                if (Digits(transfer.vcStorePhone).Length != 10)
                    return Fail<int>("Please enter the phone number of your current pharmacy");
                if (!transfer.HasTransferImage && string.IsNullOrWhiteSpace(transfer.vcOriginatingRxNumber))
                    return Fail<int>("Please take a photo of the label or enter the Rx number");

                var record = new TransferRecord { iTransferNumber = nextTransferNumber++, dtReceived = Clock(), Transfer = transfer };
                Transfers.Add(record);
                var contact = Contacts[NormaliseId(transfer.idContact)];
                Output($"TRANSFER {record.iTransferNumber}: {contact.nvcFirstName} {contact.nvcLastName} from {FormatPhone(Digits(transfer.vcStorePhone))} to {store.nvcStoreName}" +
                       $", Rx {transfer.vcOriginatingRxNumber}, photo {(transfer.bTransferImage?.Length ?? 0)} bytes");
                return Ok(record.iTransferNumber, "Your transfer request was received");
            }
        }

        // ------------------------------------------------------------------ internals (called under the gate)

        string CompanyName => string.IsNullOrEmpty(Company.nvcCompanyName) ? "Pharmacy" : Company.nvcCompanyName;

        string PasswordRules => string.IsNullOrEmpty(Company.passwordRequirements)
            ? "Passwords must be at least 8 characters long and contain a letter and a number."
            : Company.passwordRequirements;

        static bool IsValidPassword(string password) =>
            password != null && password.Length >= 8 && password.Any(char.IsLetter) && password.Any(char.IsDigit);

        static bool IsEmail(string email)
        {
            var at = email.IndexOf('@');
            return at > 0 && email.IndexOf('.', at) > at + 1 && !email.EndsWith(".") && !email.Contains(' ');
        }

        AccountRecord FindAccountLocked(string username) =>
            Accounts.FirstOrDefault(a => string.Equals(a.vcUsername, username, StringComparison.OrdinalIgnoreCase));

        AccountRecord FindByEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email)) return null;
            return Accounts.FirstOrDefault(a => string.Equals(a.Email, email.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        StoreRecord FindStore(string id) =>
            string.IsNullOrWhiteSpace(id) ? null : Stores.FirstOrDefault(s => string.Equals(s.vcCompanyStoreID, id.Trim(), StringComparison.OrdinalIgnoreCase));

        Guid NewSession(AccountRecord account)
        {
            var token = Guid.NewGuid();
            Sessions[token] = new SessionRecord { idUserToken = token, vcUsername = account.vcUsername, dtLastUsed = Clock() };
            return token;
        }

        void EndSessions(AccountRecord account)
        {
            foreach (var token in Sessions.Where(s => s.Value.vcUsername == account.vcUsername).Select(s => s.Key).ToList())
                Sessions.Remove(token);
        }

        /// <summary>The account of a live session (and the session is renewed), or null: unknown, expired or deleted.</summary>
        AccountRecord AccountOf(Guid token)
        {
            if (token == Guid.Empty || !Sessions.TryGetValue(token, out var session)) return null;
            var now = Clock();
            var account = FindAccountLocked(session.vcUsername);
            if (account == null || now - session.dtLastUsed > SessionLifetime)
            {
                Sessions.Remove(token);
                return null;
            }
            session.dtLastUsed = now;
            return account;
        }

        PatientRecord ActivatedPatient<T>(string token, string patientToken, out ApiResponse<T> failure)
        {
            failure = null;
            var account = AccountOf(ParseGuid(token));
            if (account == null) { failure = Expired<T>(); return null; }
            var patient = FindPatient(account, ParseGuid(token), ParseGuid(patientToken));
            if (patient == null) { failure = Fail<T>("Patient not found"); return null; }
            if (!patient.iActivated) { failure = Fail<T>("This patient has not been verified yet. Please enter the PIN we send by text message."); return null; }
            return patient;
        }

        /// <summary>The app knows the account's own patient by a patient token equal to the user token.</summary>
        static PatientRecord FindPatient(AccountRecord account, Guid userToken, Guid patientToken) =>
            account.Patients.FirstOrDefault(p => p.idPatientToken == patientToken || (p.bOwn && patientToken == userToken));

        IEnumerable<PatientRecord> AllPatients() => Accounts.SelectMany(a => a.Patients).Concat(PharmacyPatients);

        PatientProfile FindPrescription(string rx) =>
            AllPatients().SelectMany(p => p.Prescriptions).FirstOrDefault(p => CleanRx(p.vcRxNumber) == rx);

        /// <summary>A new, unactivated patient; null with an error when the Rx number is not acceptable.</summary>
        PatientRecord NewPatientFromRx(string firstName, string lastName, DateTime dob, string rxNumber, out string error)
        {
            error = null;
            var rx = CleanRx(rxNumber);
            if (!IsRxNumber(rx))
            {
                error = "Please enter a valid Rx number (6 to 12 digits)";
                return null;
            }

            var patient = new PatientRecord
            {
                idPatientToken = Guid.NewGuid(),
                nvcFirstName = firstName.Trim(),
                nvcLastName = lastName.Trim(),
                dtDOB = dob.Date,
                Prescriptions = new List<PatientProfile>(),
                Vaccinations = new List<VaccinePatientProfile>()
            };

            var record = AllPatients().FirstOrDefault(p => p.Prescriptions.Any(x => CleanRx(x.vcRxNumber) == rx));
            if (record != null)
            {
                if (!string.Equals(record.nvcLastName, patient.nvcLastName, StringComparison.OrdinalIgnoreCase) || record.dtDOB.Date != patient.dtDOB)
                {
                    error = "The Rx number does not match the last name and date of birth";
                    return null;
                }
                patient.primaryPhone = record.primaryPhone;
                patient.isMobile = record.isMobile;
                patient.Prescriptions = Clone(record.Prescriptions);
                patient.Vaccinations = Clone(record.Vaccinations);
            }
            return patient;
        }

        static string CheckContact(ContactInfo contact)
        {
            if (contact == null || string.IsNullOrWhiteSpace(contact.nvcLastName))
                return "Please enter the last name";
            if (Digits(contact.vcPhone).Length != 10)
                return "Please enter a valid phone number";
            return null;
        }

        static ContactInfo CleanContact(ContactInfo contact) => new ContactInfo
        {
            nvcFirstName = contact.nvcFirstName?.Trim(),
            nvcLastName = contact.nvcLastName.Trim(),
            vcPhone = Digits(contact.vcPhone),
            dtDOB = contact.dtDOB
        };

        void Send(string kind, string to, string text)
        {
            var message = new SentMessage { Kind = kind, To = to, Text = text, dtSent = Clock() };
            Messages.Add(message);
            Output(message.ToString());
        }

        UserAccount ToUserAccount(AccountRecord account, Guid token) => new UserAccount
        {
            idUserToken = token,
            vcUsername = account.vcUsername,
            nvcFirstName = account.nvcFirstName,
            nvcLastName = account.nvcLastName,
            Email = account.Email,
            Phone = account.Phone,
            Settings = new Dictionary<string, object>(account.Settings)
        };

        static AccountPatient ToAccountPatient(PatientRecord p, Guid userToken) => new AccountPatient
        {
            idUserToken = userToken,
            idPatientToken = p.bOwn ? userToken : p.idPatientToken,
            nvcFirstName = p.nvcFirstName,
            nvcLastName = p.nvcLastName,
            dtDOB = p.dtDOB,
            primaryPhone = p.primaryPhone,
            iActivated = p.iActivated,
            isMobile = p.isMobile,
            isSMS = p.isSMS
        };

        // ------------------------------------------------------------------ small static helpers

        public static string Digits(string text)
        {
            var digits = new string((text ?? "").Where(char.IsDigit).ToArray());
            return digits.Length == 11 && digits[0] == '1' ? digits.Substring(1) : digits;
        }

        static string FormatPhone(string digits) =>
            digits.Length == 10 ? $"({digits.Substring(0, 3)}) {digits.Substring(3, 3)}-{digits.Substring(6)}" : digits;

        static string CleanRx(string rx) => (rx ?? "").Replace(" ", "").Replace("-", "").Trim();

        static bool IsRxNumber(string rx) => rx.Length >= 6 && rx.Length <= 12 && rx.All(char.IsDigit);

        static Guid ParseGuid(string text) => Guid.TryParse(text, out var g) ? g : Guid.Empty;

        static string NormaliseId(string id) => Guid.TryParse(id, out var g) ? g.ToString() : id.Trim();

        static T Clone<T>(T value) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));

        public static ApiResponse<T> Ok<T>(T data, string message = null) =>
            new ApiResponse<T> { data = data, success = true, errorMessage = message };

        public static ApiResponse<T> Fail<T>(string errorMessage, int errorCode = FailureCode) =>
            new ApiResponse<T> { error = true, errorCode = errorCode, errorMessage = errorMessage };

        public static ApiResponse<T> Expired<T>() => Fail<T>(SessionExpiredMessage, SessionExpiredCode);
    }

    // ---------------------------------------------------------------------- records

    /// <summary>The shape of seed.json.</summary>
    public class SeedData
    {
        public CompanyInfo Company { get; set; }
        public List<StoreRecord> Stores { get; set; }
        public List<AccountRecord> Accounts { get; set; }
        public List<PatientRecord> PharmacyPatients { get; set; }
    }

    /// <summary>A store with its opening hours as whole hours of the day, for pickup times.</summary>
    public class StoreRecord : CompanyStore
    {
        public int iOpenHour { get; set; } = 9;
        public int iCloseHour { get; set; } = 21;

        public CompanyStore ToCompanyStore() => new CompanyStore
        {
            vcCompanyStoreID = vcCompanyStoreID,
            nvcStoreName = nvcStoreName,
            nvcAddress = nvcAddress,
            nvcCity = nvcCity,
            vcState = vcState,
            vcZip = vcZip,
            vcPharmacyPhone = vcPharmacyPhone,
            nvcHours = nvcHours
        };
    }

    public class AccountRecord
    {
        public string vcUsername { get; set; }
        public string vcPassword { get; set; }
        public string nvcFirstName { get; set; }
        public string nvcLastName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string vcZip { get; set; }
        public string vcCompanyStoreID { get; set; }
        /// <summary>smsenabled and smsconfirmed (0/1) and smsnumber, as the app reads them.</summary>
        public Dictionary<string, object> Settings { get; set; }
        /// <summary>The account holder's own patient (bOwn) and family members.</summary>
        public List<PatientRecord> Patients { get; set; }
    }

    public class PatientRecord
    {
        public Guid idPatientToken { get; set; }
        public string nvcFirstName { get; set; }
        public string nvcLastName { get; set; }
        public DateTime dtDOB { get; set; }
        public string primaryPhone { get; set; }
        public bool isMobile { get; set; }
        public bool isSMS { get; set; }
        public bool iActivated { get; set; }
        public bool bOwn { get; set; }
        public string vcCompanyStoreID { get; set; }
        /// <summary>The PIN last sent and not yet used, or null.</summary>
        public string vcPIN { get; set; }
        public List<PatientProfile> Prescriptions { get; set; }
        /// <summary>Name and birth date are filled in from the patient when answered.</summary>
        public List<VaccinePatientProfile> Vaccinations { get; set; }
    }

    public class SessionRecord
    {
        public Guid idUserToken { get; set; }
        public string vcUsername { get; set; }
        public DateTime dtLastUsed { get; set; }
    }

    public class SentMessage
    {
        /// <summary>"SMS" or "EMAIL".</summary>
        public string Kind { get; set; }
        /// <summary>Phone digits or e-mail address.</summary>
        public string To { get; set; }
        public string Text { get; set; }
        public DateTime dtSent { get; set; }

        public override string ToString() => $"{Kind} to {To}: {Text}";
    }

    public class RefillRecord
    {
        public int iRefillNumber { get; set; }
        public string vcUsername { get; set; }
        public DateTime dtReceived { get; set; }
        public RefillRequest Request { get; set; }
    }

    public class TransferRecord
    {
        public int iTransferNumber { get; set; }
        public DateTime dtReceived { get; set; }
        /// <summary>As received, with the photo bytes.</summary>
        public ImageTransfer Transfer { get; set; }
    }
}
