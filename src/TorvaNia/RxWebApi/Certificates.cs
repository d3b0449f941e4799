/*
 * Pins TLS server certificates against a fixed list of RSA modulus hex strings built once in the
 * static constructor. ServerCertificateValidationCallback is the entry point. It falls back to
 * ordinary chain validation when pinning is off or every listed entry has expired. Otherwise it
 * requires no policy errors, a subject containing the base URL domain, and a modulus match from
 * ValidatePublicKey. Requests to the Firebase storage host skip pinning and need only a clean
 * chain, and all three methods read the same static list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using TorvaNia.Configs;

namespace TorvaNia.RxWebApi
{
    public static class Certificates
    {
        /// <summary>
        /// Pinned entries, filled only by the static constructor; order does not matter because
        /// every lookup scans the whole list.
        /// </summary>
        static readonly List<Certificate> AllowedCertificates = new List<Certificate>();

        /// <summary>
        /// Each entry stores its RSA modulus as spaced hex text and must be cleaned before it is
        /// added, since comparisons use the compact form produced by ValidatePublicKey.
        /// </summary>
        static Certificates()
        {
            var newCertificateTorvaNia = new Certificate
            {
                PublicKey =
                    "C5 20 0C 56 CD FF A6 7D 6B C4 62 19 5A 81 72 CD AE 44 BF 26 23 4A B0 47 4B F9 FE 01 1B 70 4F 03 A4 E1 BA D0 2D 70 DE D3 F7 95 D0 D0 9A 85 80 8A 54 38 43 E6 7F CA FF 4D 5A 69 74 47 6C CA 14 61 BA 36 91 DD 27 56 A9 81 30 D5 FD AA DD 67 83 9F 2B 7E 97 A5 09 FE 1B AF 30 6D 82 0E 5D E3 21 3A F7 33 67 B5 63 F7 1A CA 9B DE 88 78 D3 B3 93 05 6D CA 11 CA 0A 13 E2 7E A6 3E D0 27 86 60 E9 40 B0 E5 F6 8B CE B5 41 F2 89 B8 7A EE 37 60 11 00 5A 95 A3 9E A4 92 D5 AF C9 80 F1 65 5F B0 66 93 C8 37 79 7B CC E9 53 0B F6 A7 97 CF 1F B7 10 6C 38 E3 C9 58 2D DF BA 18 BA 28 9D C3 62 1F 72 6F 3B 97 F3 4B A8 43 5C 0B 47 5E B3 78 4C CC 44 18 0C 6A 8E 3B C3 7E 15 15 5B FA 46 2D 69 EA 28 2C 71 C9 AC 85 23 5C 69 81 56 D1 B2 44 D2 28 3A 55 89 2F EC 3C D1 3F B7 B4 D0 4E 4D 34 FB 7B BF 0F",
                Issuer = "CN=Network Solutions OV Server CA 2, O=Network Solutions L.L.C., L=Herndon, S=VA, C=US",
                Subject = "CN=*.pharmacy-app.example, O=Sample Media, L=Springfield, S=State, C=US",
                Expiration = new DateTime(2023, 08, 18, 18, 59, 59, DateTimeKind.Utc)
            };
            newCertificateTorvaNia.Clean();
            AllowedCertificates.Add(newCertificateTorvaNia);

            var newCertificateTorvaNia2 = new Certificate
            {
                PublicKey =
                    "DC EA 16 1A 32 BD 25 35 CA C3 FC CF F1 6B B4 BF AD 80 21 FF F0 DA BD A2 8B 5A E9 C7 BC 97 5C DA B8 17 1A FE FB 83 AA 55 AB 40 2E DD 5B 36 AB 16 29 C9 01 CF 54 CF 7B 6D B2 D8 F3 9F BF 9F A3 97 28 B9 66 0A 3E 51 BC AB 19 A3 6F 93 79 99 18 08 26 0F 3B D7 2F 65 8E C0 C4 0C B6 93 95 C2 2D AD 96 4A BA 6D 74 DF BA D8 AA 0F A8 F1 B0 B5 18 E5 81 D7 1C C2 CE 98 C5 EA 24 2D 66 E2 8A D2 B0 96 F9 2C 6D 83 55 A1 8C 3E 36 4F 33 6B B2 D5 10 63 4D B0 42 5F A9 6E F1 42 F5 60 24 21 F3 6C F7 9D C9 55 E1 CD E0 75 99 E5 2C 74 C7 A9 3C F1 E5 CD 65 78 10 FD 80 70 01 A3 72 89 EC EA 7E 60 68 40 FE FB 99 12 49 8C B0 0A 6E 29 B6 EB 46 BF 34 5A DF B6 76 0B BF 43 38 D7 58 98 AC 3A 49 31 E1 EF 4E FA 0C 6D A9 CE F7 98 D1 2A 38 5E 05 A6 AC B3 EC 91 FB 07 79 80 A6 68 04 C5 BF 04 96 68 68 39",
                Issuer = "CN=Network Solutions OV Server CA 2, O=Network Solutions L.L.C., L=Herndon, S=VA, C=US",
                Subject = "CN=*.pharmacy-app.example, O=Sample Media, S=State, C=US",
                Expiration = new DateTime(2024, 09, 08, 18, 59, 59, DateTimeKind.Utc)
            };
            newCertificateTorvaNia2.Clean();
            AllowedCertificates.Add(newCertificateTorvaNia2);

            // This key text also contains line breaks and indentation spaces; Clean strips both,
            // so it ends up in the same contiguous hex form as the others.
            var newCertificate2023 = new Certificate
            {
                PublicKey =
                    "D1 4E 77 25 06 93 EA 8E 7E 06 3D 7F 8C 1A DD FA 76 7C C5 3A 4C 89 01 AE A9 1D B9 9F\n                18 0D 69 39 C5 C4 CF F0 33 38 0A D0 3C 72 E8 A6 A0 4F B7 95 21 06 79 91 04 22 6F B2 2A 2E AC CC F8 34 87 46 30 CA\n                F7 BC BE 02 09 A2 D8 EF BA 19 B8 6B 6A AB 45 AF AC CF 8E 85 00 4E 3D 7F 38 9C 54 ED C3 2F E7 9D C0 29 63 5E 82 DC\n                E7 FA AF 8D FD 97 8B C5 2F 46 76 36 28 62 47 03 A4 14 1B E2 21 EA EB 4B 5F 27 5B 01 06 F2 20 79 8B 37 2D 20 97 02\n                A9 21 29 5C 9F C3 66 07 98 7D D1 44 67 D1 4A A9 75 79 3A 0C 96 63 1A DD B5 BB FC 1A E7 FB 24 76 A9 54 E7 AB 82 0D\n                77 6D 0B B1 44 C3 59 D1 58 CB D0 E4 89 33 5D 99 8F 45 92 46 07 A8 78 29 72 6F 08 1F FC 94 2B 46 B5 BB EF 89 BD 31\n                F4 F4 3A A4 AF A0 AC 89 32 EA 2B 8E B0 9C C8 96 E2 0A 62 AF 74 BE 44 52 42 DD 91 E2 9E C5 A8 9D BE 0C 64 47 CD B7",
                Issuer = "CN=Go Daddy Secure Certificate Authority - G2, OU=http://certs.godaddy.com/repository/, O=\"GoDaddy.com, Inc.\", L=Scottsdale, S=Arizona, C=US",
                Subject = "CN=*.pharmacy-app.example",
                Expiration = new DateTime(2024, 4, 10, 10, 45, 18, DateTimeKind.Utc)
            };
            newCertificate2023.Clean();
            AllowedCertificates.Add(newCertificate2023);
        }


        /// <summary>
        /// Returns true when the certificate's RSA modulus, written as uppercase hex without
        /// separators, equals a listed key; parse failures and non-RSA keys return false.
        /// </summary>
        public static bool ValidatePublicKey(byte[] rawCertificate)
        {
            // When every entry has expired, pinning is abandoned and any certificate passes.
            if (CheckAllAllowedCertificatesExpired()) return true;

            try
            {
                X509Certificate2 certificate = new X509Certificate2(rawCertificate);

                // Only keys exposed as RSACryptoServiceProvider are compared; any other key type
                // skips the block and reaches the final false.
                if (certificate.PublicKey.Key is System.Security.Cryptography.RSACryptoServiceProvider key)
                {
                    System.Security.Cryptography.RSAParameters rsaParameters = key.ExportParameters(false);
                    // BitConverter yields "C5-20-0C-..." in uppercase, and removing the dashes
                    // gives "C5200C...", which must match a cleaned entry by exact, case-sensitive
                    // string equality.
                    string publicKey = BitConverter.ToString(rsaParameters.Modulus).Replace("-", "");

                    if (AllowedCertificates.Any(x => !x.IsExpired && x.PublicKey == publicKey))
                        return true;

                    // A match against an expired entry is still accepted; it differs from the
                    // previous check only by the log line naming the entry's issuer and subject.
                    if (AllowedCertificates.Any(x => x.IsExpired && x.PublicKey == publicKey))
                    {
                        var expiredCert = AllowedCertificates.FirstOrDefault(x => x.IsExpired && x.PublicKey == publicKey);
                        Console.WriteLine($"A certificate marked expired matches the public key. Issuer: {expiredCert.Issuer}; Subject: {expiredCert.Subject}");
                        return true;
                    }

                    // Logs the computed modulus before falling through to false.
                    Console.WriteLine($"Key not found: {publicKey}");
                }

            }
            catch (Exception ex)
            {
                // Parsing or key-export errors are logged and swallowed, so the method reports
                // false instead of throwing into the handshake.
                Console.WriteLine($"Exception: {ex.Message}");
            }

            return false;
        }

        /// <summary>
        /// Validation callback for server certificates; returning true accepts the connection.
        /// </summary>
        public static bool ServerCertificateValidationCallback(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // With pinning turned off in AppConfigs, or with every entry expired, the decision
            // rests on the platform's chain validation alone.
            if (!AppConfigs.EnablePublicKeyPinning ||
                CheckAllAllowedCertificatesExpired())
                return sslPolicyErrors == SslPolicyErrors.None;

            string strBaseUrlDomain = WebApi.GetBaseUrlDomain();

            // All four conditions must hold: a clean chain, a certificate present, a subject
            // containing the base URL domain as a substring, and a pinned modulus.
            if (sslPolicyErrors == SslPolicyErrors.None &&
                cert != null &&
                cert.Subject.Contains(strBaseUrlDomain) &&
                ValidatePublicKey(cert.GetRawCertData()))
                return true;

            // The sender is inspected only as an HttpWebRequest; for any other sender the URI is
            // empty and the exemption below cannot apply.
            var request = sender as HttpWebRequest;
            var requestUri = request != null ? request.RequestUri.AbsoluteUri : string.Empty;

            // Firebase storage requests skip pinning and need only a chain without policy errors.
            if (requestUri.Contains("firebasestorage.googleapis.com"))
                return sslPolicyErrors == SslPolicyErrors.None;

            Console.WriteLine("**Certificate Pinning Failed: " + requestUri);

            // Everything else that reaches this point is rejected, including certificates for the
            // base domain that have policy errors.
            return false;
        }

        /// <summary>
        /// Returns true only when every entry has expired; an empty list would also count as all
        /// expired.
        /// </summary>
        static bool CheckAllAllowedCertificatesExpired()
        {
            if (AllowedCertificates.All(x => x.IsExpired))
            {
                Console.WriteLine("All certificates are expired!");
                return true;
            }

            return false;
        }

        #region Private Classes

        /// <summary>
        /// Pinned key record; only PublicKey and IsExpired take part in matching, while Issuer and
        /// Subject are used only for logging.
        /// </summary>
        class Certificate
        {
            public string PublicKey { get; set; }
            public string Issuer { get; set; }
            public string Subject { get; set; }
            public DateTime Expiration { get; set; }
            /// <summary>
            /// Recomputed from DateTime.Now on every read, so an entry becomes expired mid-session
            /// without any reset.
            /// </summary>
            public bool IsExpired { get { return DateTime.Compare(DateTime.Now, Expiration) > 0; } }

            /// <summary>
            /// Must run once after PublicKey is set; until then the spaced text never equals a
            /// computed modulus.
            /// </summary>
            public void Clean()
            {
                PublicKey = CleanString(PublicKey);
            }

            string CleanString(string toClean)
            {
                // Removes only spaces and line feeds; tabs or carriage returns would remain in the
                // key.
                return toClean.Replace(" ", "").Replace("\n", "");
            }
        }

        #endregion
    }
}
