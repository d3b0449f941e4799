/*
 * Checks how Certificates decides a server certificate when every pinned key has expired. A fresh
 * self-signed certificate passes the key check and the validation callback when the TLS layer
 * reports no error, and fails as soon as a name or chain error is reported.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using TorvaNia.Configs;
using TorvaNia.RxWebApi;
using Xunit;

namespace TorvaNia.Tests
{
    public class CertificatesTests
    {
        static X509Certificate2 MakeCertificate(string subject)
        {
            using var rsa = RSA.Create(2048);
            var request = new CertificateRequest(subject, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            // Valid from one day ago to thirty days ahead, so its own dates never cause a
            // rejection.
            return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30));
        }

        [Fact]
        public void WithEveryPinnedKeyExpiredTheChainResultDecides()
        {
            var cert = MakeCertificate("CN=*.pharmacy-app.example");
            Assert.True(AppConfigs.EnablePublicKeyPinning);
            // Every pinned certificate expired in 2023 or 2024, so pinning steps aside.
            Assert.True(Certificates.ValidatePublicKey(cert.GetRawCertData()));
            // With pinning set aside, the callback's result follows the SslPolicyErrors alone:
            // None passes, and any error below fails.
            Assert.True(Certificates.ServerCertificateValidationCallback(null, cert, null, SslPolicyErrors.None));
            Assert.False(Certificates.ServerCertificateValidationCallback(null, cert, null, SslPolicyErrors.RemoteCertificateNameMismatch));
            Assert.False(Certificates.ServerCertificateValidationCallback(null, cert, null, SslPolicyErrors.RemoteCertificateChainErrors));
        }
    }
}
